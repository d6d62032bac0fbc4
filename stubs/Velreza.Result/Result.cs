// Stand-in for the maker's Velreza.Result package, which no registry serves: only what Velreza.Graph calls.
using Velreza.Result.Errors;

namespace Velreza.Result;

/// <summary>The outcome of an operation: success, or the error that stopped it.</summary>
public class Result
{
    private readonly SimpleError? _error;

    protected Result(SimpleError? error) => _error = error;

    public static Result Success() => new(null);

    public static Result Error(SimpleError error) => new(error);

    public static Result<T> Success<T>(T value) => new(value, null);

    public static Result<T> Error<T>(SimpleError error) => new(default!, error);

    public bool IsSuccess() => _error is null;

    public bool IsError(out SimpleError error)
    {
        error = _error!;
        return _error is not null;
    }
}

/// <summary>The outcome of an operation that yields a value on success.</summary>
public sealed class Result<T> : Result
{
    private readonly T _value;

    internal Result(T value, SimpleError? error) : base(error) => _value = value;

    public bool IsSuccess(out T value, out SimpleError error)
    {
        value = _value;
        return !IsError(out error);
    }
}
