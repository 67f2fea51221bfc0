/*
 * Exercises the Production backend's camera and face compare against the face server the fixture
 * runs. Most tests write both pictures into the session folder first and call the compare route
 * naming both, so no camera is needed; the camera test checks only the hardware error. The token
 * test reads the backend's memory cache directly and counts the logins the face server has
 * recorded, and the last test swaps the face client's HTTP handler for one that refuses every
 * request.
 */
using System.Net;
using System.Net.Http.Json;
using MelriNex.Kiosk.Backend.Models;
using MelriNex.Kiosk.Hw.Findface.Client;
using MelriNex.Kiosk.Hw.Models;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;

namespace MelriNex.Kiosk.Backend.Tests;

/// <summary>
/// The production camera, which this machine lacks, and the compare through the FindFace stand-in.
/// </summary>
[Collection("kiosk")]
public class LiveTests(KioskFixture kiosk)
{
    private readonly HttpClient _client = kiosk.Production.CreateClient();

    /// <summary>
    /// Writing the pictures first lets the route read both from SaveFilesPath/sessionId; repeated
    /// calls with the same names overwrite them.
    /// </summary>
    private async Task<LiveCompareResult> Compare(string sessionId, string documentFile, byte[] document, string liveFile, byte[] live)
    {
        var folder = Directory.CreateDirectory(Path.Combine(kiosk.SaveFilesPath, sessionId)).FullName;
        File.WriteAllBytes(Path.Combine(folder, documentFile), document);
        File.WriteAllBytes(Path.Combine(folder, liveFile), live);
        var response = await _client.PostAsync($"/live/compare/{sessionId}/{documentFile}/{liveFile}", null);
        return (await response.Content.ReadFromJsonAsync<LiveCompareResult>())!;
    }

    /// <summary>
    /// The token test relies on this count of files growing by one for each login the face server
    /// receives.
    /// </summary>
    private int Logins() => Directory.GetFiles(Path.Combine(kiosk.Received, "findface", "logins")).Length;

    [Fact]
    public async Task Live_photo_without_a_camera_fails_with_camera_not_ready()
    {
        // The test server hands the request's exception to the caller.
        var error = await Assert.ThrowsAsync<HardwareException>(() => _client.PostAsync("/live/no-camera", null));

        Assert.Equal("Camera not ready", error.Message);
    }

    [Fact]
    public async Task Compare_of_two_saved_pictures_answers_the_face_servers_confidence()
    {
        var same = await Compare("compare", "doc.jpg", KioskFixture.Sample("portrait.jpg"), "same.jpg", KioskFixture.Sample("portrait.jpg"));
        var other = await Compare("compare", "doc.jpg", KioskFixture.Sample("portrait.jpg"), "other.jpg", KioskFixture.Sample("selfie.jpg"));

        Assert.Equal(("compare", "doc.jpg", "same.jpg", 1.0), (same.SessionId, same.DocumentPortriantFileName, same.LivePortriantFileName, same.Confidence));
        Assert.Equal(0.0, other.Confidence);
        // The last line of the face server's record must end with the zero score of the compare
        // just made.
        var verifications = File.ReadAllLines(Path.Combine(kiosk.Received, "findface", "verifications.txt"));
        Assert.EndsWith(" 0", verifications[^1]);
    }

    [Fact]
    public async Task Compare_where_a_picture_has_no_face_answers_minus_1()
    {
        // An empty live picture has no face, so the compare answers -1 rather than a score.
        var result = await Compare("no-face", "doc.jpg", KioskFixture.Sample("portrait.jpg"), "empty.jpg", []);

        Assert.Equal(-1, result.Confidence);
    }

    [Fact]
    public async Task The_face_server_token_is_reused_and_a_refused_one_is_replaced_by_a_fresh_login()
    {
        var picture = KioskFixture.Sample("portrait.jpg");
        await Compare("token", "a.jpg", picture, "b.jpg", picture);
        var logins = Logins();
        var cache = kiosk.Production.Services.GetRequiredService<IMemoryCache>();
        // The token is cached under the key token; the second compare must reuse it without a new
        // login.
        var token = cache.Get<string>("token");

        await Compare("token", "a.jpg", picture, "b.jpg", picture);
        Assert.Equal((logins, token), (Logins(), cache.Get<string>("token")));

        // Planting a value the face server refuses forces the retry: the compare still scores 1.0
        // after exactly one more login, and the cache then holds the new token.
        cache.Set("token", "refused");
        var retried = await Compare("token", "a.jpg", picture, "b.jpg", picture);

        Assert.Equal(1.0, retried.Confidence);
        Assert.Equal(logins + 1, Logins());
        Assert.NotEqual("refused", cache.Get<string>("token"));
    }

    [Fact]
    public async Task A_face_server_that_refuses_the_fresh_token_too_is_asked_once_more_and_the_compare_answers_minus_1()
    {
        var refusing = new RefusingFaceServer();
        var backend = kiosk.Production.WithWebHostBuilder(builder => builder.ConfigureTestServices(services =>
            services.AddHttpClient(nameof(FFaceHttpClient)).ConfigurePrimaryHttpMessageHandler(() => refusing)));
        var folder = Directory.CreateDirectory(Path.Combine(kiosk.SaveFilesPath, "refused")).FullName;
        File.WriteAllBytes(Path.Combine(folder, "a.jpg"), KioskFixture.Sample("portrait.jpg"));

        // The 30-second limit fails the test instead of hanging it if the refusals led to an
        // endless retry.
        var response = await backend.CreateClient().PostAsync("/live/compare/refused/a.jpg/a.jpg", null).WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Equal(-1, (await response.Content.ReadFromJsonAsync<LiveCompareResult>())!.Confidence);
        // Two requests in all pin the retry to one further attempt after the first refusal.
        Assert.Equal(2, refusing.Requests);
    }

    private sealed class RefusingFaceServer : HttpMessageHandler
    {
        public int Requests;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Counted with Interlocked because the handler may be called from more than one
            // thread.
            Interlocked.Increment(ref Requests);
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.Unauthorized));
        }
    }
}
