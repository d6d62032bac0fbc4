namespace Velreza.Graph;

/// <summary>
/// A CAPTURED snapshot of a vertex: its id and the names of the labels it carries.
/// </summary>
public sealed record GraphVertex(ulong VertexId, IReadOnlyList<string> Labels);
