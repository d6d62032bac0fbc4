using Velreza.Result.Errors;

namespace Velreza.Graph;

/// <summary>Graph error-code constants and factories for the errors that carry them.</summary>
public static class GraphErrors
{
    /// <summary>
    /// Codes go into SimpleError; the parameterless overload always uses this general code, while
    /// the NotFound and InvalidArgument codes are passed explicitly.
    /// </summary>
    public const string Code = "GR_GRAPH";
    public const string NotFound = "GR_NOT_FOUND";
    public const string InvalidArgument = "GR_INVALID_ARGUMENT";

    public static SimpleError Error(string message)
        => new(message, Code);

    public static SimpleError Error(string message, string code)
        => new(message, code);
}
