// Stand-in for the Telegram Bot API: sendMessage and sendPhoto, as JSON or multipart, answered with the
// Message that Telegram.Bot reads. Each call is kept as telegram/<arrival>-<method>.json, with the photo
// beside it.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace KioskServers;

public class TelegramServer(ReceivedFolder received)
{
    private int _messageId;

    public void Map(WebApplication app)
    {
        // Any token is accepted here; the Telegram Bot API answers 401 Unauthorized for a token it
        // does not know.
        app.MapPost("/bot{token}/sendMessage", (HttpRequest request, string token) => Send(request, token, "sendMessage"));
        app.MapPost("/bot{token}/sendPhoto", (HttpRequest request, string token) => Send(request, token, "sendPhoto"));
    }

    private async Task<IResult> Send(HttpRequest request, string token, string method)
    {
        var parameters = new Dictionary<string, string?>();
        IFormFileCollection files = new FormFileCollection();
        if (request.HasFormContentType)
        {
            var form = await request.ReadFormAsync();
            foreach (var field in form) parameters[field.Key] = field.Value.ToString();
            files = form.Files;
        }
        else if (await JsonNode.ParseAsync(request.Body) is JsonObject json)
        {
            foreach (var field in json) parameters[field.Key] = field.Value?.ToString();
        }

        // Only a numeric chat_id is taken here, so an @channelusername gives chat not found, which
        // the Bot API accepts as a target.
        if (!long.TryParse(parameters.GetValueOrDefault("chat_id"), out var chatId))
        {
            return Error("Bad Request: chat not found");
        }

        var name = received.NextName();
        var record = new JsonObject
        {
            ["token"] = token,
            ["method"] = method,
            ["chat_id"] = chatId,
            ["parse_mode"] = parameters.GetValueOrDefault("parse_mode"),
            ["disable_notification"] = bool.TryParse(parameters.GetValueOrDefault("disable_notification"), out var silent) && silent
        };
        // The chat type comes from the sign of the id alone; Telegram reports the chat's real
        // type, which can also be supergroup or channel.
        var message = new JsonObject
        {
            ["message_id"] = Interlocked.Increment(ref _messageId),
            ["date"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            ["chat"] = new JsonObject { ["id"] = chatId, ["type"] = chatId < 0 ? "group" : "private" }
        };

        if (method == "sendMessage")
        {
            var text = parameters.GetValueOrDefault("text");
            if (string.IsNullOrEmpty(text)) return Error("Bad Request: message text is empty");
            record["text"] = text;
            message["text"] = text;
        }
        else
        {
            // A multipart upload names its file part in the photo field as attach://<part>.
            var photoField = parameters.GetValueOrDefault("photo") ?? "";
            // Only an uploaded file is taken here; the Bot API also accepts a file_id or an HTTP
            // URL in the photo field, which this gives as no photo in the request.
            var photo = files[photoField.StartsWith("attach://") ? photoField["attach://".Length..] : "photo"];
            if (photo == null) return Error("Bad Request: there is no photo in the request");
            var picture = await ReceivedFolder.ReadAsync(photo);
            var (width, height) = ReceivedFolder.PictureSize(picture);
            record["photo"] = Path.GetFileName(received.Save("telegram", name + "-photo.jpg", picture));
            record["caption"] = parameters.GetValueOrDefault("caption");
            message["caption"] = parameters.GetValueOrDefault("caption");
            message["photo"] = new JsonArray(new JsonObject { ["file_id"] = name, ["file_unique_id"] = name, ["width"] = width, ["height"] = height, ["file_size"] = picture.Length });
        }

        received.Save("telegram", $"{name}-{method}.json", JsonSerializer.SerializeToUtf8Bytes(record, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        return Results.Json(new JsonObject { ["ok"] = true, ["result"] = message });
    }

    private static IResult Error(string description) =>
        Results.Json(new { ok = false, error_code = 400, description }, statusCode: 400);
}
