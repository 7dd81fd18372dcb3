/*
 * Stand-in for Elasticsearch, which can't be had here. It answers what Serilog's Elasticsearch sink
 * sends: the root request with a version the sink accepts, the index template, and _bulk, whose
 * documents it keeps in memory by index. GET /{index}/_search gives an index's documents back, so
 * one can see which index each event went to.
 */
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var indices = new ConcurrentDictionary<string, ConcurrentQueue<JsonNode>>();

app.Use((context, next) =>
{
    context.Response.Headers["X-Elastic-Product"] = "Elasticsearch";
    return next(context);
});

app.MapGet("/", () => Results.Json(new
{
    name = "stand-in",
    cluster_name = "stand-in",
    version = new { number = "7.17.0", build_flavor = "default" },
    tagline = "You Know, for Search"
}));

app.MapMethods("/_template/{name}", new[] { "GET", "HEAD", "PUT" }, () => Results.Json(new { acknowledged = true }));

app.MapPost("/_bulk", async (HttpRequest request) =>
{
    var lines = (await new StreamReader(request.Body).ReadToEndAsync())
        .Split('\n', StringSplitOptions.RemoveEmptyEntries);
    var items = new JsonArray();
    for (var i = 0; i + 1 < lines.Length; i += 2)
    {
        // Each action line names its index, and the next line is the document.
        var action = JsonNode.Parse(lines[i])!.AsObject().First();
        var index = action.Value!["_index"]!.GetValue<string>();
        indices.GetOrAdd(index, _ => new ConcurrentQueue<JsonNode>()).Enqueue(JsonNode.Parse(lines[i + 1])!);
        items.Add(new JsonObject { [action.Key] = new JsonObject { ["_index"] = index, ["status"] = 201 } });
    }
    return Results.Json(new JsonObject { ["took"] = 0, ["errors"] = false, ["items"] = items });
});

app.MapGet("/{index}/_search", (string index) =>
{
    var documents = indices.TryGetValue(index, out var queue) ? queue.ToArray() : Array.Empty<JsonNode>();
    return Results.Json(new
    {
        hits = new
        {
            total = new { value = documents.Length },
            hits = documents.Select(document => new { _index = index, _source = document })
        }
    });
});

app.Run();
