// Stand-in for the maker's Velreza.Result package, which no registry serves: only what Velreza.Graph calls.
namespace Velreza.Result.Errors;

/// <summary>An error with a readable message and a code that tells errors apart.</summary>
public sealed record SimpleError(string Message, string Code);
