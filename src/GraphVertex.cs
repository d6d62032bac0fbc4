namespace Velreza.Graph;

/// <summary>
/// A snapshot of a vertex: its id and the names of the labels it carries.
/// </summary>
public sealed record GraphVertex(ulong VertexId, IReadOnlyList<string> Labels);
