using System.Net;
using System.Net.Http.Json;
using MelriNex.Kiosk.Hw.Models;

namespace MelriNex.Kiosk.Backend.Tests;

[Collection("kiosk")]
public class ScannerTests(KioskFixture kiosk)
{
    private readonly HttpClient _client = kiosk.Production.CreateClient();

    [Fact]
    public async Task Scan_after_connect_returns_the_document_and_saves_its_pictures()
    {
        await _client.PostAsync("/connect", null);

        var response = await _client.PostAsync("/scan/scan1", null);

        var scan = await response.Content.ReadFromJsonAsync<ScanerDocument>();
        Assert.Equal("Russian domestic passport", scan!.DocumentType);
        Assert.True(scan.DullPaperCheckResult);
        var document = scan.Document;
        Assert.Equal(("4509", "123456", "ИВАНОВ", "ИВАН"), (document.DocumentSeries, document.DocumentNumber, document.Surname, document.GivenNames));
        Assert.Equal(new DateOnly(1990, 2, 1), document.DateOfBirth);
        Assert.Equal(new DateOnly(2015, 3, 15), document.DateOfIssue);
        var sessionFolder = Path.Combine(kiosk.SaveFilesPath, "scan1");
        foreach (var (picture, sample) in new[] { (document.DocumentFacePhoto, "field_1.jpg"), (document.ScanPageIR, "page_0.jpg"), (document.ScanPageWite, "page_1.jpg"), (document.ScanPageUV, "page_2.jpg") })
        {
            Assert.Equal(File.ReadAllBytes(Path.Combine(kiosk.DocumentFolder, sample)), File.ReadAllBytes(Path.Combine(sessionFolder, picture!.FileName)));
        }
        Assert.True(File.Exists(Path.Combine(sessionFolder, "face.jpg")));
    }

    [Fact]
    public async Task Scan_before_connect_answers_500()
    {
        await _client.PostAsync("/disconnect", null);

        var response = await _client.PostAsync("/scan/scan2", null);

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
    }
}
