// Stand-in for the FindFace face recognition server: Basic login for a token, face detection on the
// pictures it receives, and verification of two detections. No served package recognises faces, so a
// non-empty picture holds one face over the whole picture, and two detections match (confidence 1)
// only when their pictures are the same bytes.
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Text;

namespace KioskServers;

public class FindFaceServer(IConfiguration settings, ReceivedFolder received)
{
    private readonly ConcurrentDictionary<string, bool> _tokens = new();
    private readonly ConcurrentDictionary<string, byte[]> _detections = new();
    private int _verifications;

    public void Map(WebApplication app)
    {
        app.MapPost("/auth/login/", Login);
        app.MapPost("/detect", Detect);
        app.MapGet("/verify/", Verify);
        app.MapGet("/stats", Stats);
    }

    private async Task<IResult> Login(HttpRequest request)
    {
        var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{settings["User"]}:{settings["Password"]}"));
        if (!AuthenticationHeaderValue.TryParse(request.Headers.Authorization, out var header)
            || header.Scheme != "Basic" || header.Parameter != credentials)
        {
            return Results.Unauthorized();
        }

        using var body = new MemoryStream();
        await request.Body.CopyToAsync(body);
        received.Save("findface/logins", received.NextName() + ".json", body.ToArray());

        var token = Guid.NewGuid().ToString("N");
        _tokens[token] = true;
        return Results.Json(new { token });
    }

    private bool Authorized(HttpRequest request) =>
        AuthenticationHeaderValue.TryParse(request.Headers.Authorization, out var header)
        && header.Scheme == "Token" && header.Parameter != null && _tokens.ContainsKey(header.Parameter);

    private async Task<IResult> Detect(HttpRequest request)
    {
        if (!Authorized(request)) return Results.Unauthorized();
        if (!request.HasFormContentType) return Results.BadRequest();
        var photo = (await request.ReadFormAsync()).Files["photo"];
        if (photo == null) return Results.BadRequest();

        var picture = await ReceivedFolder.ReadAsync(photo);
        var id = Guid.NewGuid().ToString("N");
        received.Save("findface/detections", id + ".jpg", picture);
        if (picture.Length == 0)
        {
            return Results.Json(new { orientation = 1, objects = new { face = Array.Empty<object>() } });
        }

        _detections[id] = picture;
        var (width, height) = ReceivedFolder.PictureSize(picture);
        var face = new { id, bbox = new { left = 0, top = 0, right = width, bottom = height }, detection_score = 1.0 };
        return Results.Json(new { orientation = 1, objects = new { face = new[] { face } } });
    }

    private IResult Verify(HttpRequest request, string? object1, string? object2)
    {
        if (!Authorized(request)) return Results.Unauthorized();
        if (!TryGetDetection(object1, out var first) || !TryGetDetection(object2, out var second))
        {
            return Results.NotFound();
        }

        double confidence = first.AsSpan().SequenceEqual(second) ? 1.0 : 0.0;
        Interlocked.Increment(ref _verifications);
        received.Append("findface", "verifications.txt", $"{object1} {object2} {confidence}\n");
        return Results.Json(new { confidence });
    }

    private bool TryGetDetection(string? reference, out byte[] picture)
    {
        picture = [];
        const string prefix = "detection:";
        return reference != null && reference.StartsWith(prefix) && _detections.TryGetValue(reference[prefix.Length..], out picture!);
    }

    private IResult Stats(HttpRequest request)
    {
        if (!Authorized(request)) return Results.Unauthorized();
        // Body, car, episode, card and camera counts are fixed zeros here; a real FindFace server
        // reports its own counts for these.
        var none = new { total = 0, matched = 0 };
        var noCards = new { total = 0, active = 0 };
        return Results.Json(new
        {
            face_events = new { total = _detections.Count, matched = _verifications },
            body_events = none,
            car_events = none,
            episodes = new { human = none, car = none },
            cards = new { human = noCards, car = noCards },
            cameras = new { total = 0, active = 0, disabled = 0, failed = 0 }
        });
    }
}
