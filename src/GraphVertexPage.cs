namespace Velreza.Graph;

/// <summary>One bounded page of vertices carrying a label. <c>TotalCount</c> is the unpaged count of all vertices with that label.</summary>
public sealed record GraphVertexPage(
    string LabelName,
    int TotalCount,
    int Skip,
    int Limit,
    IReadOnlyList<GraphVertex> Items);
