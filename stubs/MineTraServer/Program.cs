// Stand-in for the kitchen server that the clients in Clients.MineTra talk to, worked out from
// their calls. Each point is known by the token in the Authorization header and kept in memory:
// its pause and boost, its menu, its orders and its last ping. One line per request on standard
// output. Start it with: dotnet run --project stubs/MineTraServer -- --urls http://127.0.0.1:5080
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();
var points = new ConcurrentDictionary<string, Point>();

const string Restaurant = "api/v1/plugins/restaurant/";

app.MapMethods(Restaurant + "pause", ["PATCH"], (HttpContext context) => Handle(context, (point, body) =>
{
    var minutes = (int)body!["pause_minutes"]!;
    point.PausedUntil = DateTime.UtcNow.AddMinutes(minutes);
    return Results.NoContent().With($"paused for {minutes} min");
}));

app.MapMethods(Restaurant + "resume", ["PATCH"], (HttpContext context) => Handle(context, (point, _) =>
{
    point.PausedUntil = DateTime.MinValue;
    return Results.NoContent().With("pause cleared");
}));

app.MapMethods(Restaurant + "boost", ["PATCH"], (HttpContext context) => Handle(context, (point, body) =>
{
    var minutes = (int)body!["boost_minutes"]!;
    point.BoostedUntil = DateTime.UtcNow.AddMinutes(minutes);
    return Results.NoContent().With($"boosted for {minutes} min");
}));

app.MapMethods(Restaurant + "unboost", ["PATCH"], (HttpContext context) => Handle(context, (point, _) =>
{
    point.BoostedUntil = DateTime.MinValue;
    return Results.NoContent().With("boost cleared");
}));

app.MapGet(Restaurant + "status", (HttpContext context) => Handle(context, (point, _) =>
{
    var (paused, boosted) = (Point.MinutesLeft(point.PausedUntil), Point.MinutesLeft(point.BoostedUntil));
    return Results.Ok(new { id = point.Token, paused_for = paused, boosted_for = boosted })
                  .With($"paused for {paused} min, boosted for {boosted} min");
}));

app.MapPut("api/v1/plugins/menu/categories", (HttpContext context) => Handle(context, (point, body) =>
{
    point.Categories = body!["categories"]!.AsArray();
    return Results.NoContent().With($"{point.Categories.Count} categories");
}));

app.MapPut("api/v1/plugins/menu/items", (HttpContext context) => Handle(context, (point, body) =>
{
    point.Items = body!["items"]!.AsArray();
    return Results.NoContent().With($"{point.Items.Count} items");
}));

app.MapPut("api/v1/plugins/orders/delivery/upsert_batch", (HttpContext context) => Handle(context, (point, body) =>
{
    var orders = body!["orders"]!.AsArray().Select(order => order!).ToList();

    foreach (var order in orders)
    {
        var id = (string)order["id"]!;
        if (!point.Orders.TryGetValue(id, out var known) || (int)known["version_id"]! <= (int)order["version_id"]!)
            point.Orders[id] = order.DeepClone();
    }

    return Results.NoContent().With($"{orders.Count} orders: " +
                                    string.Join(", ", orders.Select(order => $"{order["id"]} v{order["version_id"]}")));
}));

app.MapMethods("api/v1/plugins/ping", ["PATCH"], (HttpContext context) => Handle(context, (point, _) =>
{
    point.LastPing = DateTime.UtcNow;
    return Results.NoContent().With($"ping at {point.LastPing:HH:mm:ss}");
}));

app.MapGet("api/v1/plugins/settings", (HttpContext context) => Handle(context, (point, _) =>
    Results.Ok(new { id = point.Token, update_menu_enabled = point.UpdateMenuEnabled })
           .With($"update_menu_enabled {point.UpdateMenuEnabled}")));

app.Run();

// Answers 401 without a token and 400 for a body that can't be read; otherwise the change is
// made on the token's point, under its lock.
async Task Handle(HttpContext context, Func<Point, JsonNode?, (IResult Result, string Change)> change)
{
    var request = context.Request;
    string token = request.Headers.Authorization.ToString();
    (IResult Result, string Change) answer;

    if (string.IsNullOrEmpty(token))
    {
        answer = Results.Unauthorized().With("no token");
    }
    else
    {
        var text = await new StreamReader(request.Body).ReadToEndAsync();
        var point = points.GetOrAdd(token, key => new Point(key));

        try
        {
            var body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);

            lock (point)
            {
                answer = change(point, body);
            }
        }
        catch (Exception ex) when (ex is System.Text.Json.JsonException or NullReferenceException
                                       or InvalidOperationException or FormatException)
        {
            answer = Results.BadRequest().With($"unreadable body: {ex.Message}");
        }
    }

    Console.WriteLine($"{request.Method} {request.Path} token={token} {answer.Change}");
    await answer.Result.ExecuteAsync(context);
}

internal sealed class Point(string token)
{
    public string Token { get; } = token;

    public DateTime PausedUntil { get; set; }

    public DateTime BoostedUntil { get; set; }

    public DateTime LastPing { get; set; }

    public bool UpdateMenuEnabled { get; } = true;

    public JsonArray? Categories { get; set; }

    public JsonArray? Items { get; set; }

    public Dictionary<string, JsonNode> Orders { get; } = new();

    /// <summary>
    /// Whole minutes from now until the time, 0 when it has passed.
    /// </summary>
    public static int MinutesLeft(DateTime until) => Math.Max(0, (int)Math.Ceiling((until - DateTime.UtcNow).TotalMinutes));
}

internal static class ResultExtensions
{
    public static (IResult Result, string Change) With(this IResult result, string change) => (result, change);
}
