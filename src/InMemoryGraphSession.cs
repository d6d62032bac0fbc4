/*
 * Keeps a whole graph in memory behind IGraphSession: registered label and edge-type names,
 * vertices mapped to their label arrays, and edges keyed by (source, target, type). Names are
 * checked and trimmed by RequireName before _gate is entered, and every lookup or change then runs
 * inside the lock, so operations on one session never interleave. Labels and edge types must be
 * registered before vertices or edges may use them, and an edge needs both endpoints to exist.
 * UpsertVertex, DeleteVertex, UpsertEdge and DeleteEdge each increment _txn on success and return
 * the new value; registrations, reads and failures leave it unchanged.
 */
using System.Collections.Immutable;
using Velreza.Result;
using Velreza.Result.Errors;

namespace Velreza.Graph;

using Result = Velreza.Result.Result;

/// <summary>
/// The in-memory backend behind <see cref="IGraphSession"/>. Thread-safe via a per-session lock.
/// Vertices are referenced by <c>ulong</c> ids; each mutation returns the next transaction number.
/// </summary>
internal sealed class InMemoryGraphSession : IGraphSession
{
    private readonly Lock _gate = new();
    /// <summary>
    /// Ordinal comparison makes names case-sensitive, so "Person" and "person" are two different
    /// labels.
    /// </summary>
    private readonly HashSet<string> _labels = new(StringComparer.Ordinal);
    private readonly HashSet<string> _edgeTypes = new(StringComparer.Ordinal);
    private readonly Dictionary<ulong, ImmutableArray<string>> _vertices = [];
    /// <summary>
    /// Used as a set: the byte value is never read. Because the type is part of the key, the same
    /// source and target pair can be joined by several edges of different types.
    /// </summary>
    private readonly Dictionary<(ulong Source, ulong Target, string Type), byte> _edges = [];
    /// <summary>
    /// Starts at 0, so the first successful mutation returns 1.
    /// </summary>
    private ulong _txn;

    internal InMemoryGraphSession(string key) => Key = key;

    internal string Key { get; }

    /// <summary>
    /// Registering a name that is already known still succeeds and changes nothing.
    /// </summary>
    public Result RegisterLabel(string labelName)
    {
        var named = RequireName(labelName, "label");
        if (!named.IsSuccess(out var name, out var error)) return Result.Error(error);
        using (_gate.EnterScope())
        {
            _labels.Add(name);
        }

        return Result.Success();
    }

    public Result RegisterEdgeType(string edgeTypeName)
    {
        var named = RequireName(edgeTypeName, "edge type");
        if (!named.IsSuccess(out var name, out var error)) return Result.Error(error);
        using (_gate.EnterScope())
        {
            _edgeTypes.Add(name);
        }

        return Result.Success();
    }

    /// <summary>
    /// Replaces the vertex's whole label list rather than merging. Every name is checked before
    /// anything is written, so one unknown label leaves an existing vertex untouched.
    /// </summary>
    public Result<ulong> UpsertVertex(ulong vertexId, IReadOnlyList<string> labelNames)
    {
        if (labelNames is null || labelNames.Count == 0)
            return Result.Error<ulong>(GraphErrors.Error("At least one label name is required.", GraphErrors.InvalidArgument));

        using (_gate.EnterScope())
        {
            var names = new string[labelNames.Count];
            for (var i = 0; i < labelNames.Count; i++)
            {
                var named = RequireName(labelNames[i], "label");
                if (!named.IsSuccess(out var name, out var error)) return Result.Error<ulong>(error);
                if (!_labels.Contains(name))
                    return Result.Error<ulong>(GraphErrors.Error($"Unknown label '{name}' — register it first.", GraphErrors.InvalidArgument));
                names[i] = name;
            }

            // Duplicate names in the input are stored as given. Edges keyed on this id are kept
            // when an existing vertex is replaced.
            _vertices[vertexId] = [.. names];
            return Result.Success(++_txn);
        }
    }

    public Result<ulong> DeleteVertex(ulong vertexId)
    {
        using (_gate.EnterScope())
        {
            if (!_vertices.Remove(vertexId))
                return Result.Error<ulong>(GraphErrors.Error($"Vertex {vertexId} was not found.", GraphErrors.NotFound));

            // Cascade: remove every edge touching this vertex.
            var doomed = new List<(ulong Source, ulong Target, string Type)>();
            // Keys are gathered first and removed afterwards because removing from the dictionary
            // while enumerating its Keys would throw.
            foreach (var key in _edges.Keys)
                if (key.Source == vertexId || key.Target == vertexId)
                    doomed.Add(key);
            foreach (var key in doomed)
                _edges.Remove(key);

            return Result.Success(++_txn);
        }
    }

    public Result<GraphVertex> GetVertex(ulong vertexId)
    {
        using (_gate.EnterScope())
        {
            return _vertices.TryGetValue(vertexId, out var labels)
                ? Result.Success(new GraphVertex(vertexId, labels))
                : Result.Error<GraphVertex>(GraphErrors.Error($"Vertex {vertexId} was not found.", GraphErrors.NotFound));
        }
    }

    public Result<ulong> UpsertEdge(ulong sourceVertexId, ulong targetVertexId, string edgeTypeName)
    {
        var named = RequireName(edgeTypeName, "edge type");
        if (!named.IsSuccess(out var type, out var error)) return Result.Error<ulong>(error);

        using (_gate.EnterScope())
        {
            if (!_edgeTypes.Contains(type))
                return Result.Error<ulong>(GraphErrors.Error($"Unknown edge type '{type}' — register it first.", GraphErrors.InvalidArgument));
            // Source and target may be the same id, which gives a self-loop.
            if (!_vertices.ContainsKey(sourceVertexId) || !_vertices.ContainsKey(targetVertexId))
                return Result.Error<ulong>(GraphErrors.Error("Both edge endpoints must exist.", GraphErrors.InvalidArgument));

            _edges[(sourceVertexId, targetVertexId, type)] = 0; // idempotent on existing (source, target, type)
            return Result.Success(++_txn);
        }
    }

    public Result<ulong> DeleteEdge(ulong sourceVertexId, ulong targetVertexId, string edgeTypeName)
    {
        var named = RequireName(edgeTypeName, "edge type");
        if (!named.IsSuccess(out var type, out var error)) return Result.Error<ulong>(error);

        using (_gate.EnterScope())
        {
            // The lookup uses the trimmed type name, so " knows " finds an edge stored as "knows".
            return _edges.Remove((sourceVertexId, targetVertexId, type))
                ? Result.Success(++_txn)
                : Result.Error<ulong>(GraphErrors.Error("Edge was not found.", GraphErrors.NotFound));
        }
    }

    public Result<GraphEdge> GetEdge(ulong sourceVertexId, ulong targetVertexId, string edgeTypeName)
    {
        var named = RequireName(edgeTypeName, "edge type");
        if (!named.IsSuccess(out var type, out var error)) return Result.Error<GraphEdge>(error);

        using (_gate.EnterScope())
        {
            return _edges.ContainsKey((sourceVertexId, targetVertexId, type))
                ? Result.Success(new GraphEdge(sourceVertexId, targetVertexId, type))
                : Result.Error<GraphEdge>(GraphErrors.Error("Edge was not found.", GraphErrors.NotFound));
        }
    }

    /// <summary>
    /// Follows outgoing edges only. Example: with edges A-&gt;B and B-&gt;C and maxDepth 1, A is at
    /// 0 and B at 1; B reaches the depth check with 1 &gt;= 1, so C is never added.
    /// </summary>
    public Result<GraphNeighborhood> GetNeighborhood(ulong startVertexId, int? maxDepth = null, string? edgeTypeName = null)
    {
        // A null or negative depth means no bound, and 0 returns only the start vertex.
        var cap = maxDepth is null or < 0 ? int.MaxValue : maxDepth.Value;
        // An unregistered filter type is not an error; it simply matches no edge.
        var filter = string.IsNullOrWhiteSpace(edgeTypeName) ? null : edgeTypeName.Trim();

        using (_gate.EnterScope())
        {
            if (!_vertices.ContainsKey(startVertexId))
                return Result.Error<GraphNeighborhood>(GraphErrors.Error($"Vertex {startVertexId} was not found.", GraphErrors.NotFound));

            var order = new List<ulong>();
            var distance = new Dictionary<ulong, int> { [startVertexId] = 0 };
            var queue = new Queue<ulong>();
            queue.Enqueue(startVertexId);
            order.Add(startVertexId);

            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                var currentDist = distance[current];
                if (currentDist >= cap)
                    continue; // Don't expand past the depth bound — the vertex is in order but contributes no children.

                // Each dequeued vertex scans every edge, so a traversal costs about visited
                // vertices times total edges. Vertices at the same distance appear in the
                // dictionary's enumeration order.
                foreach (var key in _edges.Keys)
                {
                    if (key.Source != current)
                        continue;
                    if (filter is not null && !string.Equals(key.Type, filter, StringComparison.Ordinal))
                        continue;
                    // The first discovery fixes a vertex's distance; breadth-first order
                    // guarantees that it is the shortest hop count.
                    if (distance.ContainsKey(key.Target))
                        continue;

                    distance[key.Target] = currentDist + 1;
                    order.Add(key.Target);
                    queue.Enqueue(key.Target);
                }
            }

            return Result.Success(new GraphNeighborhood(startVertexId, order, distance));
        }
    }

    public Result<GraphVertexPage> ListVerticesByLabel(string labelName, int skip = 0, int limit = GraphPaging.DefaultLimit)
    {
        var named = RequireName(labelName, "label");
        if (!named.IsSuccess(out var label, out var error)) return Result.Error<GraphVertexPage>(error);

        // Example: skip -3 and limit 0 become (0, 25), and limit 600 also becomes 25.
        var (safeSkip, safeLimit) = GraphPaging.Normalize(skip, limit);
        using (_gate.EnterScope())
        {
            if (!_labels.Contains(label))
                return Result.Error<GraphVertexPage>(GraphErrors.Error($"Unknown label '{label}'.", GraphErrors.InvalidArgument));

            var matches = new List<GraphVertex>();
            // Scans every vertex; pages follow the dictionary's enumeration order, not id order.
            foreach (var (id, labels) in _vertices)
                if (labels.Contains(label, StringComparer.Ordinal))
                    matches.Add(new GraphVertex(id, labels));

            // A skip past the end yields an empty Items while TotalCount still reports every
            // match.
            var items = matches.Skip(safeSkip).Take(safeLimit).ToArray();
            return Result.Success(new GraphVertexPage(label, matches.Count, safeSkip, safeLimit, items));
        }
    }

    /// <summary>
    /// Holds no unmanaged resources, so there is nothing to release.
    /// </summary>
    public void Dispose()
    { }

    /// <summary>
    /// The kind word opens the message, as in "label name is required.", and success carries the
    /// trimmed value.
    /// </summary>
    private static Result<string> RequireName(string value, string kind)
        => string.IsNullOrWhiteSpace(value)
            ? Result.Error<string>(GraphErrors.Error($"{kind} name is required.", GraphErrors.InvalidArgument))
            : Result.Success(value.Trim());
}
