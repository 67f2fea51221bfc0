/*
 * Drives the production kiosk over HTTP and checks, through the Telegram calls the fixture
 * records, that a text alert and a picture alert each send exactly one call with the expected
 * method, chat, format and content, and that a missing picture gives 404 and sends nothing. The
 * tests share the kiosk collection, which xUnit runs one at a time, so each test takes the call
 * count first and inspects only the calls made after it.
 */
using System.Net;

namespace MelriNex.Kiosk.Backend.Tests;

[Collection("kiosk")]
public class AlertTests(KioskFixture kiosk)
{
    private readonly HttpClient _client = kiosk.Production.CreateClient();

    [Fact]
    public async Task Text_to_staff_sends_the_formatted_message_to_the_staff_chat()
    {
        var before = kiosk.TelegramCalls().Length;

        var response = await _client.PostAsync("/Text2Staff?message=guest+needs+help", null);

        response.EnsureSuccessStatusCode();
        var sent = Assert.Single(kiosk.TelegramCalls()[before..]);
        Assert.Equal(("sendMessage", -1001L, "Markdown", false), ((string)sent["method"]!, (long)sent["chat_id"]!, (string)sent["parse_mode"]!, (bool)sent["disable_notification"]!));
        Assert.Equal("*Smart check-in kiosk alert* (1.1)\n\nguest needs help", (string)sent["text"]!);
    }

    [Fact]
    public async Task Picture_to_staff_sends_the_saved_picture_silently_with_the_message()
    {
        Directory.CreateDirectory(Path.Combine(kiosk.SaveFilesPath, "pic"));
        // The request names session pic and file doc.jpg, so the sample is written to
        // SaveFilesPath/pic/doc.jpg for it to find.
        File.WriteAllBytes(Path.Combine(kiosk.SaveFilesPath, "pic", "doc.jpg"), KioskFixture.Sample("portrait.jpg"));
        var before = kiosk.TelegramCalls().Length;

        var response = await _client.PostAsync("/Pic2Staff?sessionId=pic&fileName=doc.jpg&message=check+this", null);

        response.EnsureSuccessStatusCode();
        var sent = Assert.Single(kiosk.TelegramCalls()[before..]);
        Assert.Equal(("sendPhoto", -1001L, "check this", true), ((string)sent["method"]!, (long)sent["chat_id"]!, (string)sent["caption"]!, (bool)sent["disable_notification"]!));
        Assert.Equal(KioskFixture.Sample("portrait.jpg"), File.ReadAllBytes(Path.Combine(kiosk.Received, "telegram", (string)sent["photo"]!)));
    }

    [Fact]
    public async Task A_missing_file_answers_404_and_nothing_is_sent()
    {
        var before = kiosk.TelegramCalls().Length;

        var picture = await _client.PostAsync("/Pic2Staff?sessionId=missing&fileName=none.jpg&message=x", null);
        // The same missing file is also asked for through /files, which must answer 404 as well.
        var file = await _client.GetAsync("/files/missing/none.jpg");

        Assert.Equal((HttpStatusCode.NotFound, HttpStatusCode.NotFound), (picture.StatusCode, file.StatusCode));
        Assert.Equal(before, kiosk.TelegramCalls().Length);
    }
}
