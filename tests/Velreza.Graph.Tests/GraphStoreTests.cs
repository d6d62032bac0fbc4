/*
 * Runs each graph operation through its Result and checks either the value or the error code,
 * using the Ok and Code helpers to unwrap. Each test builds its own store or graph, so no state is
 * shared between tests. Transaction numbers are compared only with each other, such as first + 1,
 * and never with fixed values. Together the tests fix the rules for trimming, case-sensitivity,
 * validation, BFS distances and paging.
 */
using Velreza.Result;

namespace Velreza.Graph.Tests;

public class GraphStoreTests
{
    /// <summary>
    /// Passes error?.Message as the assertion text so a failure shows the library's reason; on
    /// success the error is null, hence the null-conditional.
    /// </summary>
    private static T Ok<T>(Result<T> result)
    {
        Assert.True(result.IsSuccess(out var value, out var error), error?.Message);
        return value;
    }

    /// <summary>
    /// Assert.False throws on success, so error.Code is reached only when an error exists.
    /// </summary>
    private static string Code<T>(Result<T> result)
    {
        Assert.False(result.IsSuccess(out _, out var error));
        return error.Code;
    }

    /// <summary>A graph with labels person and city, edge types knows and livesIn.</summary>
    private static IGraphSession NewGraph()
        => Ok(new InMemoryGraphStore().Create("g", ["person", "city"], ["knows", "livesIn"]));

    [Fact]
    public void CreateOpenAndOpenOrCreateShareOneSessionPerPath()
    {
        var store = new InMemoryGraphStore();
        var created = Ok(store.Create("people", ["person"], ["knows"]));
        Assert.True(created.UpsertVertex(1, ["person"]).IsSuccess());

        // Paths are trimmed but case-sensitive: " people " finds the session, while "People" below
        // is NotFound.
        Assert.Same(created, Ok(store.Open(" people ")));
        Assert.Same(created, Ok(store.OpenOrCreate("people")));
        // OpenOrCreate creates a new session for an unknown path, which Open then returns.
        var fresh = Ok(store.OpenOrCreate("places"));
        Assert.NotSame(created, fresh);
        Assert.Same(fresh, Ok(store.Open("places")));
        Assert.Equal(GraphErrors.NotFound, Code(store.Open("People")));
    }

    [Fact]
    public void RegisteredNamesBecomeUsableTrimmed()
    {
        // Created with no labels, so "tag" is rejected until it is registered.
        var graph = Ok(new InMemoryGraphStore().Create("g"));
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.UpsertVertex(1, ["tag"])));

        Assert.True(graph.RegisterLabel(" tag ").IsSuccess());
        // Registering a name that already exists, even after trimming, still succeeds.
        Assert.True(graph.RegisterLabel("tag").IsSuccess());
        Assert.True(graph.RegisterEdgeType("linked").IsSuccess());
        Ok(graph.UpsertVertex(1, ["tag"]));
        // " tag" is trimmed on use, and the stored label reads "tag".
        Ok(graph.UpsertVertex(2, [" tag"]));
        Ok(graph.UpsertEdge(1, 2, "linked "));
        Assert.Equal(new[] { "tag" }, Ok(graph.GetVertex(2)).Labels);
    }

    [Fact]
    public void VertexUpsertReplacesLabelsAndDeleteTakesItsEdges()
    {
        var graph = NewGraph();
        var first = Ok(graph.UpsertVertex(1, ["person", "city"]));
        // Upserting an existing vertex replaces its label set instead of merging it, and takes the
        // next transaction number.
        Assert.Equal(first + 1, Ok(graph.UpsertVertex(1, ["city"])));
        Assert.Equal(new[] { "city" }, Ok(graph.GetVertex(1)).Labels);

        Ok(graph.UpsertVertex(2, ["person"]));
        Ok(graph.UpsertVertex(3, ["person"]));
        Ok(graph.UpsertEdge(1, 2, "knows"));
        Ok(graph.UpsertEdge(2, 1, "livesIn"));
        Ok(graph.UpsertEdge(2, 3, "knows"));
        // Vertex 1 has one outgoing and one incoming edge, and deleting it removes both while 2->3
        // survives.
        var deleted = Ok(graph.DeleteVertex(1));

        // A delete consumes a transaction number too, so the next write is deleted + 1.
        Assert.Equal(deleted + 1, Ok(graph.UpsertVertex(4, ["city"])));
        Assert.Equal(GraphErrors.NotFound, Code(graph.GetVertex(1)));
        Assert.Equal(GraphErrors.NotFound, Code(graph.GetEdge(1, 2, "knows")));
        Assert.Equal(GraphErrors.NotFound, Code(graph.GetEdge(2, 1, "livesIn")));
        Ok(graph.GetEdge(2, 3, "knows"));
        Assert.Equal(GraphErrors.NotFound, Code(graph.DeleteVertex(1)));
    }

    [Fact]
    public void EdgesAreKeyedBySourceTargetAndType()
    {
        var graph = NewGraph();
        Ok(graph.UpsertVertex(1, ["person"]));
        Ok(graph.UpsertVertex(2, ["person"]));
        var txn = Ok(graph.UpsertEdge(1, 2, "knows"));
        // Repeating an identical edge upsert is not rejected as a duplicate; it just takes a new
        // number.
        Assert.Equal(txn + 1, Ok(graph.UpsertEdge(1, 2, "knows")));

        Assert.Equal(new GraphEdge(1, 2, "knows"), Ok(graph.GetEdge(1, 2, "knows")));
        // Direction and type are both part of the edge key.
        Assert.Equal(GraphErrors.NotFound, Code(graph.GetEdge(2, 1, "knows")));
        Assert.Equal(GraphErrors.NotFound, Code(graph.GetEdge(1, 2, "livesIn")));

        Assert.Equal(txn + 2, Ok(graph.DeleteEdge(1, 2, "knows")));
        Assert.Equal(GraphErrors.NotFound, Code(graph.GetEdge(1, 2, "knows")));
        Assert.Equal(GraphErrors.NotFound, Code(graph.DeleteEdge(1, 2, "knows")));
        // An unregistered type on delete gives NotFound, whereas UpsertEdge with an unknown type
        // gives InvalidArgument.
        Assert.Equal(GraphErrors.NotFound, Code(graph.DeleteEdge(1, 2, "unregistered")));
    }

    [Fact]
    public void NeighborhoodIsBreadthFirstWithCapAndFilter()
    {
        // 1 -knows-> 2 -knows-> 3, 1 -livesIn-> 3, 3 -knows-> 4, 5 -knows-> 1 (incoming only)
        var graph = NewGraph();
        foreach (ulong id in new ulong[] { 1, 2, 3, 4, 5 })
            Ok(graph.UpsertVertex(id, ["person"]));
        Ok(graph.UpsertEdge(1, 2, "knows"));
        Ok(graph.UpsertEdge(2, 3, "knows"));
        Ok(graph.UpsertEdge(1, 3, "livesIn"));
        Ok(graph.UpsertEdge(3, 4, "knows"));
        Ok(graph.UpsertEdge(5, 1, "knows"));

        // Traversal follows outgoing edges only, so 5 is never reached; 3 sits at 1 through the
        // direct livesIn edge and 4 at 2. Sorting makes the test independent of same-depth order,
        // and only the first and last positions are pinned.
        var all = Ok(graph.GetNeighborhood(1));
        Assert.Equal(1ul, all.StartVertexId);
        Assert.Equal(new ulong[] { 1, 2, 3, 4 }, all.VisitOrder.Order());
        Assert.Equal(1ul, all.VisitOrder[0]);
        Assert.Equal(new Dictionary<ulong, int> { [1] = 0, [2] = 1, [3] = 1, [4] = 2 }, all.DistanceByVertex);
        Assert.Equal(4ul, all.VisitOrder[^1]);

        Assert.Equal(new ulong[] { 1, 2, 3 }, Ok(graph.GetNeighborhood(1, maxDepth: 1)).VisitOrder.Order());
        // A maxDepth of 0 yields the start alone, and a negative maxDepth means no cap.
        Assert.Equal(new ulong[] { 1 }, Ok(graph.GetNeighborhood(1, maxDepth: 0)).VisitOrder);
        Assert.Equal(4, Ok(graph.GetNeighborhood(1, maxDepth: -1)).VisitOrder.Count);

        // With only knows edges, 3 is reached through 2 at distance 2 and 4 at 3; the filter name
        // is trimmed.
        var knows = Ok(graph.GetNeighborhood(1, edgeTypeName: " knows "));
        Assert.Equal(new Dictionary<ulong, int> { [1] = 0, [2] = 1, [3] = 2, [4] = 3 }, knows.DistanceByVertex);
        // An unregistered filter type is not an error and yields only the start.
        Assert.Equal(new ulong[] { 1 }, Ok(graph.GetNeighborhood(1, edgeTypeName: "unregistered")).VisitOrder);
        Assert.Equal(GraphErrors.NotFound, Code(graph.GetNeighborhood(9)));
    }

    [Fact]
    public void ListingByLabelPagesWithTheTotalCount()
    {
        var graph = NewGraph();
        for (ulong id = 1; id <= 5; id++)
            Ok(graph.UpsertVertex(id, ["person"]));
        Ok(graph.UpsertVertex(6, ["city"]));

        // Five person vertices in pages of two at skips 0, 2 and 4 cover each one once, leaving
        // the last page with one. The city vertex is excluded.
        var first = Ok(graph.ListVerticesByLabel("person", 0, 2));
        var second = Ok(graph.ListVerticesByLabel("person", 2, 2));
        var last = Ok(graph.ListVerticesByLabel("person", 4, 2));
        Assert.Equal(("person", 5, 2, 2), (second.LabelName, second.TotalCount, second.Skip, second.Limit));
        var ids = first.Items.Concat(second.Items).Concat(last.Items).Select(v => v.VertexId).Order();
        Assert.Equal(new ulong[] { 1, 2, 3, 4, 5 }, ids);
        Assert.Single(last.Items);
        Assert.All(first.Items, v => Assert.Equal(new[] { "person" }, v.Labels));

        // A skip past the end returns no items but still reports the full count.
        var past = Ok(graph.ListVerticesByLabel("person", 10, 2));
        Assert.Equal(5, past.TotalCount);
        Assert.Empty(past.Items);
    }

    [Fact]
    public void PagingBoundsFallBackToSafeValues()
    {
        // A negative skip becomes 0, and a limit of 0 or above MaxLimit falls back to DefaultLimit
        // rather than being clamped to MaxLimit; MaxLimit itself is kept.
        Assert.Equal((0, GraphPaging.DefaultLimit), GraphPaging.Normalize(-5, 0));
        Assert.Equal((10, GraphPaging.DefaultLimit), GraphPaging.Normalize(10, GraphPaging.MaxLimit + 1));
        Assert.Equal((3, GraphPaging.MaxLimit), GraphPaging.Normalize(3, GraphPaging.MaxLimit));

        var graph = NewGraph();
        Ok(graph.UpsertVertex(1, ["person"]));
        // The page echoes the normalized skip and limit, not the ones passed in.
        var page = Ok(graph.ListVerticesByLabel("person", -1, 0));
        Assert.Equal((0, GraphPaging.DefaultLimit, 1), (page.Skip, page.Limit, page.Items.Count));
    }

    [Fact]
    public void BlankNamesAndPathsAreInvalidArguments()
    {
        var store = new InMemoryGraphStore();
        Assert.Equal(GraphErrors.InvalidArgument, Code(store.Create(" ")));
        Assert.Equal(GraphErrors.InvalidArgument, Code(store.Open("")));
        Assert.Equal(GraphErrors.InvalidArgument, Code(store.OpenOrCreate(null!)));

        var graph = NewGraph();
        // RegisterLabel returns a plain Result, so the error is read through IsError.
        Assert.True(graph.RegisterLabel(" ").IsError(out var labelError));
        Assert.Equal(GraphErrors.InvalidArgument, labelError.Code);
        Assert.True(graph.RegisterEdgeType("").IsError(out var typeError));
        Assert.Equal(GraphErrors.InvalidArgument, typeError.Code);
        // An empty label list fails, and so does one blank entry among valid labels.
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.UpsertVertex(1, [])));
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.UpsertVertex(1, ["person", " "])));
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.GetEdge(1, 2, " ")));
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.ListVerticesByLabel("")));
    }

    [Fact]
    public void UnknownNamesMissingEndpointsAndDuplicatesAreRejected()
    {
        var store = new InMemoryGraphStore();
        var graph = Ok(store.Create("g", ["person"], ["knows"]));
        Ok(graph.UpsertVertex(1, ["person"]));

        // Labels are case-sensitive, so "Person" is unknown, and the whole upsert is rejected with
        // the vertex keeping its old labels.
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.UpsertVertex(1, ["person", "Person"])));
        Assert.Equal(new[] { "person" }, Ok(graph.GetVertex(1)).Labels);
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.UpsertEdge(1, 1, "likes")));
        // A missing endpoint on either side is InvalidArgument, not NotFound.
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.UpsertEdge(1, 2, "knows")));
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.UpsertEdge(2, 1, "knows")));
        Assert.Equal(GraphErrors.InvalidArgument, Code(graph.ListVerticesByLabel("city")));

        // " g " trims to the existing path, so Create rejects it as taken.
        Assert.Equal(GraphErrors.InvalidArgument, Code(store.Create(" g ")));
        Assert.Equal(GraphErrors.InvalidArgument, Code(store.Create("bad", ["person", " "])));
        Assert.Equal(GraphErrors.InvalidArgument, Code(store.Create("bad", null, [""])));
        // The failed Create calls above left no graph behind under "bad".
        Assert.Equal(GraphErrors.NotFound, Code(store.Open("bad")));
    }
}
