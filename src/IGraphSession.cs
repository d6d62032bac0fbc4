namespace Velreza.Graph;

using Velreza.Result;

/// <summary>
/// Represents one graph storage session over a caller-specified database file path.
/// </summary>
public interface IGraphSession : IDisposable
{
    /// <summary>
    /// Registers or reuses one graph label.
    /// </summary>
    Result RegisterLabel(string labelName);

    /// <summary>
    /// Registers or reuses one graph edge type.
    /// </summary>
    Result RegisterEdgeType(string edgeTypeName);

    /// <summary>
    /// Creates or replaces one graph vertex and its declared labels.
    /// </summary>
    Result<ulong> UpsertVertex(ulong vertexId, IReadOnlyList<string> labelNames);

    /// <summary>
    /// Deletes one graph vertex and its incident edges.
    /// </summary>
    Result<ulong> DeleteVertex(ulong vertexId);

    /// <summary>
    /// Loads one graph vertex by id.
    /// </summary>
    Result<GraphVertex> GetVertex(ulong vertexId);

    /// <summary>
    /// Creates or replaces one graph edge.
    /// </summary>
    Result<ulong> UpsertEdge(ulong sourceVertexId, ulong targetVertexId, string edgeTypeName);

    /// <summary>
    /// Deletes one graph edge.
    /// </summary>
    Result<ulong> DeleteEdge(ulong sourceVertexId, ulong targetVertexId, string edgeTypeName);

    /// <summary>
    /// Loads one graph edge.
    /// </summary>
    Result<GraphEdge> GetEdge(ulong sourceVertexId, ulong targetVertexId, string edgeTypeName);

    /// <summary>
    /// Loads the reachable outgoing neighborhood from the supplied start vertex.
    /// </summary>
    Result<GraphNeighborhood> GetNeighborhood(
        ulong startVertexId,
        int? maxDepth = null,
        string? edgeTypeName = null);

    /// <summary>
    /// Lists vertices that currently carry a label.
    /// </summary>
    Result<GraphVertexPage> ListVerticesByLabel(
        string labelName,
        int skip = 0,
        int limit = GraphPaging.DefaultLimit);
}
