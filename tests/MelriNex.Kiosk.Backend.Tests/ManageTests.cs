/*
 * Checks the Production backend's file download, diagnostic, check-in and its refusal of paths
 * outside the save folder. Results are read back from the folders where the fixture's servers
 * record what reached them, such as received/upload, received/minicpl and the chat calls. Tests
 * that need other settings build their own backend with a separate save folder, and the path test
 * sends requests straight to the test server so that .. segments arrive unchanged.
 */
using System.Net.Http.Json;
using System.Text.Json;
using MelriNex.Kiosk.Backend.Models;
using MelriNex.Kiosk.MiniCpl.Client;
using Microsoft.AspNetCore.Http;

namespace MelriNex.Kiosk.Backend.Tests;

[Collection("kiosk")]
public class ManageTests(KioskFixture kiosk)
{
    [Fact]
    public async Task Fetch_a_file_returns_the_saved_file()
    {
        Directory.CreateDirectory(Path.Combine(kiosk.SaveFilesPath, "fetch"));
        File.WriteAllBytes(Path.Combine(kiosk.SaveFilesPath, "fetch", "page.jpg"), KioskFixture.Sample("white.jpg"));

        var response = await kiosk.Production.CreateClient().GetAsync("/files/fetch/page.jpg");

        Assert.Equal(KioskFixture.Sample("white.jpg"), await response.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task Diagnostic_that_fails_sends_only_the_days_error_lines_to_the_tech_chat()
    {
        var before = kiosk.TelegramCalls().Length;

        // With no camera on this machine the Production diagnostic fails, and the Camera not ready
        // error is among the lines it reports.
        var response = await kiosk.Production.CreateClient().GetAsync("/diagnostic");

        Assert.False(await response.Content.ReadFromJsonAsync<bool>());
        var sent = Assert.Single(kiosk.TelegramCalls()[before..]);
        Assert.Equal(-1002L, (long)sent["chat_id"]!);
        var text = (string)sent["text"]!;
        Assert.StartsWith("**Сбой в работе киоска!!!**\nHotel id: 1, Kiosk id: 1\n```", text);
        // Splitting on the code fences takes the text between the first pair; blank lines are
        // dropped before every remaining line is checked for an error or fatal level tag.
        var logLines = text.Split("```")[1].Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Contains(logLines, line => line.Contains("Camera not ready"));
        Assert.All(logLines, line => Assert.True(line.Contains("[ERR]") || line.Contains("[FTL]"), line));
    }

    [Fact]
    public async Task Diagnostic_when_all_is_well_answers_true_each_time_and_sends_nothing()
    {
        // The document is laid out again because other tests change the reader's folder, and the
        // camera is set to development so every check can pass.
        kiosk.ResetDocument();
        var client = kiosk.Backend("Production", Path.Combine(kiosk.Root, "files-diagnostic"),
            ("FaceCameraDevelopmentConfiguration:IsDevelopment", "true")).CreateClient();
        var before = kiosk.TelegramCalls().Length;

        var first = await client.GetFromJsonAsync<bool>("/diagnostic");
        var second = await client.GetFromJsonAsync<bool>("/diagnostic");

        Assert.True(first && second);
        // An unchanged count of calls shows that a passing diagnostic sends no message.
        Assert.Equal(before, kiosk.TelegramCalls().Length);
    }

    [Fact]
    public async Task Check_in_uploads_the_sessions_files_and_posts_the_session()
    {
        var folder = Directory.CreateDirectory(Path.Combine(kiosk.SaveFilesPath, "checkin")).FullName;
        var files = new Dictionary<string, byte[]> { ["selfie.jpg"] = KioskFixture.Sample("selfie.jpg"), ["doc.jpg"] = KioskFixture.Sample("portrait.jpg"), ["white.jpg"] = KioskFixture.Sample("white.jpg") };
        foreach (var (name, content) in files) File.WriteAllBytes(Path.Combine(folder, name), content);
        // The null entry in DocumentScans checks that a missing scan does not stop the check-in.
        var session = new GuestCheckInSession { SessionId = "checkin", LiveFacePhoto = "selfie.jpg", DocumentDocumentFacePhoto = "doc.jpg", DocumentScans = ["white.jpg", null] };

        var response = await kiosk.Production.CreateClient().PostAsJsonAsync("/checkin", session);

        response.EnsureSuccessStatusCode();
        foreach (var (name, content) in files)
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(kiosk.Received, "upload", "checkin", name)));
        // The Web options match property names case-insensitively, so the stored JSON's casing
        // does not matter.
        var posted = System.Text.Json.JsonSerializer.Deserialize<GuestCheckInSession>(File.ReadAllText(Path.Combine(kiosk.Received, "minicpl", "checkin.json")), System.Text.Json.JsonSerializerOptions.Web)!;
        Assert.Equal(("selfie.jpg", "doc.jpg", "white.jpg"), (posted.LiveFacePhoto, posted.DocumentDocumentFacePhoto, posted.DocumentScans[0]));
        // The sent session sets no TimeStamp, so a value within the last minute shows the backend
        // stamped it.
        Assert.True(DateTime.UtcNow - posted.TimeStamp < TimeSpan.FromMinutes(1));
    }

    [Fact]
    public async Task Files_outside_the_save_folder_are_neither_read_nor_written()
    {
        // The save folder is files-outside/files, so ".." leads to the picture beside it.
        var outside = Directory.CreateDirectory(Path.Combine(kiosk.Root, "files-outside")).FullName;
        File.WriteAllBytes(Path.Combine(outside, "outside.jpg"), KioskFixture.Sample("portrait.jpg"));
        var backend = kiosk.Backend("Production", Path.Combine(outside, "files"));
        var received = Directory.GetFiles(kiosk.Received, "*", SearchOption.AllDirectories).Length;
        // A client would send these paths normalised, so they are made as the server receives them.
        Task<HttpContext> Send(string method, string path) => backend.Server.SendAsync(context => (context.Request.Method, context.Request.Path) = (method, path));

        await Assert.ThrowsAsync<ArgumentException>(() => Send("GET", "/files/../outside.jpg"));
        await Assert.ThrowsAsync<ArgumentException>(() => backend.CreateClient().PostAsync("/Pic2Staff?sessionId=..&fileName=outside.jpg&message=x", null));
        await Assert.ThrowsAsync<ArgumentException>(() => backend.CreateClient().PostAsJsonAsync("/checkin", new GuestCheckInSession { SessionId = "..", LiveFacePhoto = "outside.jpg", DocumentDocumentFacePhoto = "outside.jpg", DocumentScans = [] }));
        // Connecting first makes the scan reach its path check instead of failing because the
        // reader is disconnected.
        await Send("POST", "/connect");
        await Assert.ThrowsAsync<ArgumentException>(() => Send("POST", "/scan/.."));
        await Assert.ThrowsAsync<ArgumentException>(() => Send("POST", "/live/.."));
        // The compare route does not throw for this path; it answers with a result whose
        // confidence is checked below.
        var compare = await Send("POST", "/live/compare/../outside.jpg/outside.jpg");

        Assert.Equal(300, (await JsonSerializer.DeserializeAsync<LiveCompareResult>(compare.Response.Body, JsonSerializerOptions.Web))!.Confidence);
        // The same count of received files shows that no upload, chat message or check-in reached
        // the servers.
        Assert.Equal(received, Directory.GetFiles(kiosk.Received, "*", SearchOption.AllDirectories).Length);
        // Only outside.jpg remains beside the save folder, so nothing was written there.
        Assert.Single(Directory.GetFiles(outside));
    }
}
