// A short tour of Velreza.Graph: every call's result is printed as it comes back.
using Velreza.Graph;
using Velreza.Result;

// Value throws on any error, so a failing setup call ends the tour instead of printing.
var store = new InMemoryGraphStore();
var graph = Value(store.Create("social", ["person", "city"], ["knows"]));
Console.WriteLine("Created graph 'social' with labels person, city and edge type knows");
Console.WriteLine($"RegisterLabel(company): {graph.RegisterLabel("company").IsSuccess()}");
Console.WriteLine($"RegisterEdgeType(livesIn): {graph.RegisterEdgeType("livesIn").IsSuccess()}");

// Each successful write returns a transaction number that is one higher than the previous write's.
Console.WriteLine($"UpsertVertex(1, person) -> txn {Show(graph.UpsertVertex(1, ["person"]))}");
Console.WriteLine($"UpsertVertex(2, person) -> txn {Show(graph.UpsertVertex(2, ["person"]))}");
Console.WriteLine($"UpsertVertex(3, person+company) -> txn {Show(graph.UpsertVertex(3, ["person", "company"]))}");
Console.WriteLine($"UpsertVertex(4, city) -> txn {Show(graph.UpsertVertex(4, ["city"]))}");
Console.WriteLine($"UpsertEdge(1->2, knows) -> txn {Show(graph.UpsertEdge(1, 2, "knows"))}");
Console.WriteLine($"UpsertEdge(2->3, knows) -> txn {Show(graph.UpsertEdge(2, 3, "knows"))}");
Console.WriteLine($"UpsertEdge(1->4, livesIn) -> txn {Show(graph.UpsertEdge(1, 4, "livesIn"))}");
Console.WriteLine($"UpsertEdge(3->4, livesIn) -> txn {Show(graph.UpsertEdge(3, 4, "livesIn"))}");
var vertex = Value(graph.GetVertex(3));
Console.WriteLine($"GetVertex(3): {vertex.VertexId} [{string.Join(", ", vertex.Labels)}]");
Console.WriteLine($"GetEdge(1->2, knows): {Show(graph.GetEdge(1, 2, "knows"))}");

// Only outgoing edges are followed. From 1 that gives 1 at 0, 2 at 1, 4 at 1 and 3 at 2; maxDepth
// 1 drops 3, and knows alone drops 4.
PrintNeighborhood("GetNeighborhood(1)", graph.GetNeighborhood(1));
PrintNeighborhood("GetNeighborhood(1, maxDepth: 1)", graph.GetNeighborhood(1, maxDepth: 1));
PrintNeighborhood("GetNeighborhood(1, edgeTypeName: knows)", graph.GetNeighborhood(1, edgeTypeName: "knows"));

// There are three person vertices (1, 2, 3), so skip 2 with limit 2 returns one item, and both
// pages report a total of 3.
foreach (var skip in new[] { 0, 2 })
{
    var page = Value(graph.ListVerticesByLabel("person", skip, 2));
    var ids = string.Join(", ", page.Items.Select(v => v.VertexId));
    Console.WriteLine($"ListVerticesByLabel(person, skip {page.Skip}, limit {page.Limit}): [{ids}] of {page.TotalCount}");
}

// Deleting vertex 4 also deletes its incoming livesIn edges, so both lookups below print NotFound.
Console.WriteLine($"DeleteVertex(4) -> txn {Show(graph.DeleteVertex(4))}");
Console.WriteLine($"GetEdge(1->4, livesIn): {Show(graph.GetEdge(1, 4, "livesIn"))}");
Console.WriteLine($"GetEdge(3->4, livesIn): {Show(graph.GetEdge(3, 4, "livesIn"))}");

Console.WriteLine($"Open(social) is the same session: {ReferenceEquals(graph, Value(store.Open("social")))}");
Console.WriteLine($"OpenOrCreate(social) is the same session: {ReferenceEquals(graph, Value(store.OpenOrCreate("social")))}");

// Labels must be registered before use, so this call prints an InvalidArgument error.
Console.WriteLine($"UpsertVertex(5, robot), a label never registered: {Show(graph.UpsertVertex(5, ["robot"]))}");

static string Show<T>(Result<T> result)
    => result.IsSuccess(out var value, out var error) ? $"{value}" : $"error {error.Code}: {error.Message}";

static T Value<T>(Result<T> result)
    => result.IsSuccess(out var value, out var error) ? value : throw new InvalidOperationException(error.Message);

static void PrintNeighborhood(string call, Result<GraphNeighborhood> result)
{
    var hood = Value(result);
    var visits = hood.VisitOrder.Select(id => $"{id} at {hood.DistanceByVertex[id]}");
    Console.WriteLine($"{call}: {string.Join(", ", visits)}");
}
