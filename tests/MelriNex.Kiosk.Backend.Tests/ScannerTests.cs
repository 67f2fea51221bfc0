/*
 * Drives the Production scanner endpoints against the reader's document folder and checks the
 * parsed document, its type, fields, dull paper check and saved pictures. xUnit builds a new
 * instance per test, and the constructor lays the sample document out again, so files a test adds
 * or deletes do not reach the next test. Tests add extra result files with WriteResult, Scan then
 * connects and scans, and assertions compare saved pictures byte for byte with the folder's files.
 */
using System.Net;
using System.Net.Http.Json;
using MelriNex.Kiosk.Hw.Models;
using Microsoft.Extensions.DependencyInjection;
using READERDEMO;

namespace MelriNex.Kiosk.Backend.Tests;

[Collection("kiosk")]
public class ScannerTests
{
    private readonly KioskFixture _kiosk;
    private readonly HttpClient _client;

    public ScannerTests(KioskFixture kiosk)
    {
        _kiosk = kiosk;
        _kiosk.ResetDocument();
        _client = kiosk.Production.CreateClient();
    }

    /// <summary>
    /// Resolved from the Production backend's services; the Connected assertions rely on it being
    /// the instance the endpoints use.
    /// </summary>
    private RegulaReader Reader => _kiosk.Production.Services.GetRequiredService<RegulaReader>();

    private void WriteResult(string fileName, string json) => File.WriteAllText(Path.Combine(_kiosk.DocumentFolder, fileName), json);

    private async Task<ScanerDocument> Scan(string sessionId)
    {
        // Connect comes first because a scan on a disconnected reader answers 500.
        await _client.PostAsync("/connect", null);
        var response = await _client.PostAsync($"/scan/{sessionId}", null);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<ScanerDocument>())!;
    }

    [Fact]
    public async Task Connect_connects_the_reader()
    {
        await _client.PostAsync("/disconnect", null);

        var response = await _client.PostAsync("/connect", null);

        Assert.Equal("""{"status":"Connected"}""", await response.Content.ReadAsStringAsync());
        Assert.True(Reader.Connected);
    }

    [Fact]
    public async Task Disconnect_disconnects_the_reader()
    {
        await _client.PostAsync("/connect", null);

        var response = await _client.PostAsync("/disconnect", null);

        Assert.Equal("""{"status":"Disconnected"}""", await response.Content.ReadAsStringAsync());
        Assert.False(Reader.Connected);
    }

    [Fact]
    public async Task Scan_after_connect_returns_the_document_and_saves_its_pictures()
    {
        var scan = await Scan("scan1");

        Assert.Equal("Russian domestic passport", scan.DocumentType);
        Assert.True(scan.DullPaperCheckResult);
        var document = scan.Document;
        Assert.Equal(("4509", "123456", "ИВАНОВ", "ИВАН"), (document.DocumentSeries, document.DocumentNumber, document.Surname, document.GivenNames));
        Assert.Equal(new DateOnly(1990, 2, 1), document.DateOfBirth);
        Assert.Equal(new DateOnly(2015, 3, 15), document.DateOfIssue);
        var sessionFolder = Path.Combine(_kiosk.SaveFilesPath, "scan1");
        // The folder's field_1 becomes the face photo, and page_0, page_1 and page_2 become the
        // IR, white and UV pages, each saved under the session folder.
        foreach (var (picture, sample) in new[] { (document.DocumentFacePhoto, "field_1.jpg"), (document.ScanPageIR, "page_0.jpg"), (document.ScanPageWite, "page_1.jpg"), (document.ScanPageUV, "page_2.jpg") })
        {
            Assert.Equal(File.ReadAllBytes(Path.Combine(_kiosk.DocumentFolder, sample)), File.ReadAllBytes(Path.Combine(sessionFolder, picture!.FileName)));
        }
        // A face.jpg is saved in the session folder as well.
        Assert.True(File.Exists(Path.Combine(sessionFolder, "face.jpg")));
    }

    [Fact]
    public async Task Scan_before_connect_answers_500()
    {
        await _client.PostAsync("/disconnect", null);

        var response = await _client.PostAsync("/scan/scan2", null);

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
    }

    /// <summary>
    /// RUS and BLR map to their own types, any other code to Foreign passport, and a candidate with
    /// no code to Undefined.
    /// </summary>
    [Theory]
    [InlineData("""{"FDSIDList":{"ICAOCode":"RUS"}}""", "Russian domestic passport")]
    [InlineData("""{"FDSIDList":{"ICAOCode":"BLR"}}""", "Belarus passport")]
    [InlineData("""{"FDSIDList":{"ICAOCode":"DEU"}}""", "Foreign passport")]
    [InlineData("""{"DocumentName":"Unknown"}""", "Undefined")]
    public async Task The_document_type_follows_the_ICAO_code(string candidate, string documentType)
    {
        // The triple-dollar raw string takes interpolations in triple braces, so the JSON's single
        // braces stay literal; the candidate is spliced in as OneCandidate.
        WriteResult("type.json", $$$"""{"result_type":3,"OneCandidate":{{{candidate}}}}""");

        var scan = await Scan("type");

        Assert.Equal(documentType, scan.DocumentType);
    }

    [Theory]
    [InlineData("""  "DateFormat":"yyyy-MM-dd",  """, "1990-02-01")]
    [InlineData("", "01.02.1990")]
    public async Task Fields_prefer_the_Russian_entry_and_dates_follow_the_documents_format(string dateFormat, string dateOfBirth)
    {
        // With a DateFormat of yyyy-MM-dd the value 1990-02-01 is read by it; without one,
        // 01.02.1990 is read day first, and both give 1 February 1990.
        WriteResult("text.json", $$$"""
            {"result_type":4,"Text":{ {{{dateFormat}}} "FieldList":[
              {"FieldName":"Surname","LcidName":"English","Value":"IVANOV"},
              {"FieldName":"Surname","LcidName":"Russian","Value":"ИВАНОВ"},
              {"FieldName":"Sex","LcidName":"English","Value":"M"},
              {"FieldName":"Date of Birth","LcidName":"Russian","Value":"{{{dateOfBirth}}}"}]}}
            """);

        var document = (await Scan("text")).Document;

        // Surname has English and Russian entries and the Russian one wins; Sex has only an
        // English entry, which is used.
        Assert.Equal(("ИВАНОВ", "M"), (document.Surname, document.Sex));
        Assert.Equal(new DateOnly(1990, 2, 1), document.DateOfBirth);
    }

    [Theory]
    [InlineData("", true)]
    [InlineData("""{"Count":1,"List":[{"Type":2,"Result":0}]}""", true)]
    [InlineData("""{"Count":1,"List":[{"Type":1,"Result":1}]}""", true)]
    [InlineData("""{"Count":1,"List":[{"Type":1,"Result":0,"List":[{"Result":99999}]}]}""", true)]
    [InlineData("""{"Count":1,"List":[{"Type":1,"Result":0,"List":[{"Result":100000}]}]}""", false)]
    public async Task The_dull_paper_check_passes_unless_the_type_1_check_fails(string checkList, bool passed)
    {
        // The empty case leaves out AuthenticityCheckList entirely, and the cases put the failing
        // boundary between an inner result of 99999 and 100000 on a type 1 check.
        WriteResult("authenticity.json", checkList == "" ? """{"result_type":5}""" : $$$"""{"result_type":5,"AuthenticityCheckList":{{{checkList}}}}""");

        var scan = await Scan("dull");

        Assert.Equal(passed, scan.DullPaperCheckResult);
    }

    [Fact]
    public async Task A_single_raw_page_is_saved_as_the_white_page()
    {
        // Removing two of the three pages leaves page_0 alone; the constructor restores them for
        // the next test.
        File.Delete(Path.Combine(_kiosk.DocumentFolder, "page_1.jpg"));
        File.Delete(Path.Combine(_kiosk.DocumentFolder, "page_2.jpg"));

        var document = (await Scan("single")).Document;

        // With one page there is no IR page, and that page is saved as the white page instead.
        Assert.Null(document.ScanPageIR);
        Assert.Equal(File.ReadAllBytes(Path.Combine(_kiosk.DocumentFolder, "page_0.jpg")), File.ReadAllBytes(document.ScanPageWite!.LocalPath));
    }
}
