// Stand-in for the hotel's MiniCpl check-in server: takes a kiosk's guest check-in session, keeps it as
// minicpl/<sessionId>.json and answers the session it took.
using System.Text.Json.Nodes;

namespace KioskServers;

public class MiniCplServer(ReceivedFolder received)
{
    public void Map(WebApplication app)
    {
        app.MapPost("/minicpl/kiosk", async (HttpRequest request) =>
        {
            var session = await JsonNode.ParseAsync(request.Body) as JsonObject;
            var sessionId = session?["sessionId"]?.ToString();
            if (string.IsNullOrEmpty(sessionId)) return Results.BadRequest("sessionId is missing");

            received.Save("minicpl", sessionId + ".json", System.Text.Encoding.UTF8.GetBytes(session!.ToJsonString()));
            return Results.Json(session);
        });
    }
}
