/*
 * Keeps in-memory graph sessions in a dictionary keyed by the trimmed path. Create validates the
 * path, seeds labels and then edge types, and publishes the session only if every step succeeds.
 * Open hands back the stored instance, and OpenOrCreate tries Open before falling back to Create.
 */
using System.Collections.Concurrent;

namespace Velreza.Graph;

using Velreza.Result;

/// <summary>
/// Provides a process-local graph store for tests and simple consumers.
/// </summary>
public sealed class InMemoryGraphStore : IGraphStore
{
    /// <summary>
    /// Keys compare ordinally, so "Graph" and "graph" are separate graphs.
    /// </summary>
    private readonly ConcurrentDictionary<string, InMemoryGraphSession> _sessions = new(StringComparer.Ordinal);

    /// <summary>
    /// Creates a new in-memory graph session at the provided logical path and seeds schema rows when provided.
    /// </summary>
    public Result<IGraphSession> Create(
        string databaseFilePath,
        IReadOnlyList<string>? initialLabels = null,
        IReadOnlyList<string>? initialEdgeTypes = null)
    {
        var normalized = RequirePath(databaseFilePath);
        if (!normalized.IsSuccess(out var path, out var error))
            return Result.Error<IGraphSession>(error);

        // This early check avoids seeding a session that cannot be stored, but the TryAdd below is
        // still needed for concurrent creators.
        if (_sessions.ContainsKey(path))
            return Result.Error<IGraphSession>(GraphErrors.Error($"Graph '{path}' already exists.", GraphErrors.InvalidArgument));

        var created = new InMemoryGraphSession(path);
        // The finally block disposes the new session on every path where ownership was not handed
        // to the caller.
        try
        {
            // A null seed list counts as empty, and the first failing name aborts Create with that
            // error.
            foreach (var label in initialLabels ?? Array.Empty<string>())
            {
                var registerLabel = created.RegisterLabel(label);
                if (!registerLabel.IsSuccess())
                {
                    registerLabel.IsError(out var labelError);
                    return Result.Error<IGraphSession>(labelError);
                }
            }

            foreach (var edgeType in initialEdgeTypes ?? Array.Empty<string>())
            {
                var registerEdgeType = created.RegisterEdgeType(edgeType);
                if (!registerEdgeType.IsSuccess())
                {
                    registerEdgeType.IsError(out var edgeTypeError);
                    return Result.Error<IGraphSession>(edgeTypeError);
                }
            }

            // Another caller may have added the same path after the earlier check, so losing this
            // race reports "already exists".
            if (!_sessions.TryAdd(path, created))
                return Result.Error<IGraphSession>(GraphErrors.Error($"Graph '{path}' already exists.", GraphErrors.InvalidArgument));

            var result = created;
            // Clearing the local stops the finally block from disposing the session being
            // returned.
            created = null;
            return Result.Success<IGraphSession>(result);
        }
        finally
        {
            created?.Dispose();
        }
    }

    /// <inheritdoc />
    public Result<IGraphSession> Open(string databaseFilePath)
    {
        var normalized = RequirePath(databaseFilePath);
        if (!normalized.IsSuccess(out var path, out var error))
            return Result.Error<IGraphSession>(error);

        // The stored instance is returned as is, so every Open of one path shares the same
        // session.
        if (!_sessions.TryGetValue(path, out var session))
            return Result.Error<IGraphSession>(GraphErrors.Error($"Graph '{path}' was not found.", GraphErrors.NotFound));

        return Result.Success<IGraphSession>(session);
    }

    /// <inheritdoc />
    public Result<IGraphSession> OpenOrCreate(string databaseFilePath)
    {
        var existing = Open(databaseFilePath);
        // The fallback passes no seed lists; for a blank path, Create returns the same validation
        // error again.
        return existing.IsSuccess() ? existing : Create(databaseFilePath);
    }

    private static Result<string> RequirePath(string databaseFilePath)
    {
        if (string.IsNullOrWhiteSpace(databaseFilePath))
            return Result.Error<string>(GraphErrors.Error("Database path is required.", GraphErrors.InvalidArgument));

        // Trimming maps " a " and "a" to the same key.
        return Result.Success(databaseFilePath.Trim());
    }
}
