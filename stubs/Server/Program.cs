// Stand-in for the platform's server: the few endpoints zalrenia calls, the socket it listens on, and
// POST /push, which does what the platform's print button does: it sends a print message to every
// connected client. It prints one line for each request it serves.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
app.UseWebSockets();
var sockets = new ConcurrentDictionary<WebSocket, bool>();

void Log(HttpContext context, string more = "") =>
    Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} {more}".TrimEnd());

app.MapGet("/api/wh/today", (HttpContext context) =>
{
    Log(context);
    return Results.Json(new { time_stamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
});

app.MapGet("/api/u/api_info", (HttpContext context) =>
{
    Log(context);
    context.Response.Cookies.Append("csrftoken", Guid.NewGuid().ToString("N"));
    return Results.Json(new { code = 0 });
});

app.MapGet("/api/t/winform/print/2", (HttpContext context, string? order_id) =>
{
    Log(context);
    if (string.IsNullOrEmpty(order_id))
    {
        return Results.Json(new { code = 1, msg = "order_id is empty" });
    }
    string page = string.Join(" ", context.Request.Query.Select(q => $"{q.Key}={q.Value}"));
    return Results.Content($"<html><body><p>{System.Net.WebUtility.HtmlEncode(page)}</p></body></html>", "text/html");
});

app.MapPost("/api/t/print/winform_state", async (HttpContext context) =>
{
    string form = await new StreamReader(context.Request.Body).ReadToEndAsync();
    if (context.Request.Headers["X-CSRFToken"] != context.Request.Cookies["csrftoken"])
    {
        Log(context, "403 " + form);
        return Results.StatusCode(403);
    }
    Log(context, form);
    return Results.Json(new { code = 0 });
});

app.MapPost("/push", async (HttpContext context) =>
{
    string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
    Log(context, body);
    foreach (WebSocket socket in sockets.Keys)
    {
        await socket.SendAsync(Encoding.UTF8.GetBytes(body), WebSocketMessageType.Text, true, CancellationToken.None);
    }
    return Results.Text($"sent to {sockets.Count} client(s)\n");
});

app.Map("/ws/", async (HttpContext context) =>
{
    Log(context);
    if (!context.WebSockets.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        return;
    }
    using WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
    sockets[socket] = true;
    var buffer = new byte[65536];
    try
    {
        while (true)
        {
            WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                break;
            }
            Console.WriteLine("ws: " + Encoding.UTF8.GetString(buffer, 0, result.Count));
        }
    }
    catch (WebSocketException)
    {
    }
    sockets.TryRemove(socket, out _);
});

app.Run();
