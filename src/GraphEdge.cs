namespace Velreza.Graph;

/// <summary>A snapshot of an edge. <paramref name="EdgeTypeName"/> is the edge type's declared name.</summary>
public sealed record GraphEdge(ulong SourceVertexId, ulong TargetVertexId, string EdgeTypeName);
