// Stand-in for the kiosk upload server: takes a session's files as multipart form data and keeps them
// under upload/<sessionId>/; a request without an api key is refused.
namespace KioskServers;

public class KioskUploadServer(ReceivedFolder received)
{
    public void Map(WebApplication app)
    {
        app.MapPost("/upload/file", async (HttpRequest request) =>
        {
            if (!request.HasFormContentType) return Results.BadRequest();
            var form = await request.ReadFormAsync();
            if (string.IsNullOrEmpty(form["apiKey"])) return Results.Unauthorized();
            var sessionId = Path.GetFileName(form["sessionId"].ToString());
            if (string.IsNullOrEmpty(sessionId)) return Results.BadRequest("sessionId is missing");

            foreach (var file in form.Files)
            {
                received.Save(Path.Combine("upload", sessionId), file.FileName, await ReceivedFolder.ReadAsync(file));
            }
            return Results.Ok();
        });
    }
}
