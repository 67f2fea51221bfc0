/*
 * Drives the backend built in the Development environment over HTTP and checks that its scanner,
 * camera, face compare and staff alert answer with configured values and the sample pictures.
 * Every test shares one KioskFixture through the kiosk collection, so saved files and recorded
 * chat calls pile up across tests, and checks count from a starting point rather than from zero.
 * Saved pictures are read back from Root/files-dev and compared byte for byte with the samples
 * folder.
 */
using System.Net.Http.Json;
using MelriNex.Kiosk.Backend.Models;
using MelriNex.Kiosk.Hw.Models;

namespace MelriNex.Kiosk.Backend.Tests;

/// <summary>
/// The development scanner and camera, which download the stand-in servers' sample pictures.
/// </summary>
[Collection("kiosk")]
public class DevelopmentTests(KioskFixture kiosk)
{
    private readonly HttpClient _client = kiosk.Development.CreateClient();

    [Fact]
    public async Task Development_scanner_answers_its_option_on_connect_and_Disconnected_on_disconnect()
    {
        var connected = await _client.PostAsync("/connect", null);
        var disconnected = await _client.PostAsync("/disconnect", null);

        // The raw JSON text is compared, so the lower-case property name and the absence of spaces
        // are part of what is checked.
        Assert.Equal("""{"status":"Connected"}""", await connected.Content.ReadAsStringAsync());
        Assert.Equal("""{"status":"Disconnected"}""", await disconnected.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Development_scan_returns_the_configured_document_with_each_sample_page()
    {
        var response = await _client.PostAsync("/scan/dev-scan", null);

        var document = (await response.Content.ReadFromJsonAsync<ScanerDocument>())!.Document;
        Assert.Equal("ПЕТРОВА", document.Surname);
        // Each tuple pairs a returned picture with the sample it must equal byte for byte; a
        // missing picture makes the null-forgiving access throw and fails the test.
        foreach (var (picture, sample) in new[] { (document.DocumentFacePhoto, "portrait.jpg"), (document.ScanPageIR, "ir.jpg"), (document.ScanPageWite, "white.jpg"), (document.ScanPageUV, "uv.jpg") })
        {
            Assert.Equal(KioskFixture.Sample(sample), File.ReadAllBytes(picture!.LocalPath));
        }
    }

    /// <summary>
    /// Option Other is added with status Crashed, so selecting it answers Crashed, while an empty
    /// or unknown selection answers Connected, the status of the option used in its place.
    /// </summary>
    [Theory]
    [InlineData("Other", "Crashed")]
    [InlineData("", "Connected")]
    [InlineData("Unknown", "Connected")]
    public async Task The_development_option_is_the_selected_one_else_the_first(string selectOption, string status)
    {
        // A separate backend with its own save folder, so these settings and its files do not
        // touch the shared Development backend.
        var backend = kiosk.Backend("Development", Path.Combine(kiosk.Root, "files-option"),
            ("RegulaDevelopmentConfiguration:Options:Other:Status", "Crashed"),
            ("RegulaDevelopmentConfiguration:SelectOption", selectOption));

        var response = await backend.CreateClient().PostAsync("/connect", null);

        Assert.Equal(status, (await response.Content.ReadFromJsonAsync<ScannerStatusResult>())!.Status);
    }

    [Fact]
    public async Task Development_live_photo_saves_the_sample_selfie()
    {
        var response = await _client.PostAsync("/live/dev-live", null);

        var photo = (await response.Content.ReadFromJsonAsync<CreateFileResult>())!;
        Assert.Equal("dev-live", photo.SessionId);
        Assert.Equal(KioskFixture.Sample("selfie.jpg"), File.ReadAllBytes(photo.LocalPath));
    }

    [Fact]
    public async Task A_session_id_that_leaves_the_save_folder_is_refused_with_nothing_written()
    {
        // A client would send the path normalised, so the request is made as the server receives it.
        var context = await kiosk.Development.Server.SendAsync(request =>
        {
            request.Request.Method = "POST";
            request.Request.Path = "/live/..";
        });

        Assert.Equal(500, context.Response.StatusCode);
        // The save folder is Root/files-dev, so /live/.. would resolve to Root itself, which
        // otherwise holds only folders; no file there means nothing was written outside.
        Assert.Empty(Directory.GetFiles(kiosk.Root));
    }

    [Fact]
    public async Task Compare_with_a_new_live_photo_answers_the_configured_confidence()
    {
        // Naming only the document picture makes the backend take a new live photo to compare
        // against.
        var response = await _client.PostAsync("/live/compare/dev-compare/doc.jpg", null);

        var result = (await response.Content.ReadFromJsonAsync<LiveCompareResult>())!;
        Assert.Equal(("dev-compare", "doc.jpg", 0.9), (result.SessionId, result.DocumentPortriantFileName, result.Confidence));
        Assert.Equal(KioskFixture.Sample("selfie.jpg"), File.ReadAllBytes(Path.Combine(kiosk.Root, "files-dev", "dev-compare", result.LivePortriantFileName)));
    }

    [Fact]
    public async Task Live_photo_to_staff_sends_a_new_live_photo_with_the_formatted_message()
    {
        // Calls recorded by earlier tests stay, so only those after this count are examined.
        var before = kiosk.TelegramCalls().Length;

        // The plus signs decode to spaces, which gives the text at the door in the caption.
        var response = await _client.PostAsync("/Live2Staff?sessionId=dev-alert&message=at+the+door", null);

        response.EnsureSuccessStatusCode();
        var sent = Assert.Single(kiosk.TelegramCalls()[before..]);
        Assert.Equal(("sendPhoto", -1001L, "*Smart check-in kiosk alert* (1.1)\n\nat the door"), ((string)sent["method"]!, (long)sent["chat_id"]!, (string)sent["caption"]!));
        // The recorded call's photo field is a file name inside received/telegram, read back to
        // compare with the sample selfie.
        Assert.Equal(KioskFixture.Sample("selfie.jpg"), File.ReadAllBytes(Path.Combine(kiosk.Received, "telegram", (string)sent["photo"]!)));
    }
}
