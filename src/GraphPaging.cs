namespace Velreza.Graph;

/// <summary>
/// Shared skip/limit paging bounds for vertex-label enumeration. A negative skip becomes <c>0</c>; a limit outside
/// <c>1..MaxLimit</c> falls back to <see cref="DefaultLimit"/> so a page stays bounded.
/// </summary>
public static class GraphPaging
{
    /// <summary>Default page size when none is specified.</summary>
    public const int DefaultLimit = 25;

    /// <summary>Hard page-size ceiling.</summary>
    public const int MaxLimit = 500;

    /// <summary>Normalize a skip/limit pair to safe bounds.</summary>
    public static (int Skip, int Limit) Normalize(int skip, int limit)
    {
        // Example: Normalize(-5, 0) yields (0, 25), and Normalize(10, 501) yields (10, 25).
        var safeSkip = skip < 0 ? 0 : skip;
        // An out-of-range limit is replaced by the default rather than clamped, so 1000 becomes
        // 25, not 500.
        var safeLimit = limit is < 1 or > MaxLimit ? DefaultLimit : limit;
        return (safeSkip, safeLimit);
    }
}
