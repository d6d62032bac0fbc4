namespace Velreza.Graph;

/// <summary>
/// The result of a bounded breadth-first traversal. Always includes the start vertex (at distance <c>0</c>); other vertices appear
/// in BFS (shortest-hop) order. A vertex reachable via several paths is included once, at its shortest distance.
/// </summary>
public sealed record GraphNeighborhood(
    ulong StartVertexId,
    IReadOnlyList<ulong> VisitOrder,
    IReadOnlyDictionary<ulong, int> DistanceByVertex);
