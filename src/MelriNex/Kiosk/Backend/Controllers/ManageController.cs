/*
 * Runs kiosk health checks and completes guest check-in. Diagnostic asks the live capture device
 * and the scanner for their status. If either check fails, it sends the ERR and FTL entries from
 * the last 30 lines of today's log to tech support. CheckIn validates every file name for the
 * session, uploads the face photos and document scans, then timestamps the session in UTC and
 * posts it to the MiniCpl client.
 */
using MelriNex.Kiosk.Alerts;
using MelriNex.Kiosk.Hw;
using MelriNex.Kiosk.Hw.Configuration;
using MelriNex.Kiosk.Hw.Findface.Client;
using MelriNex.Kiosk.Infrastructure;
using MelriNex.Kiosk.MiniCpl.Client;
using MelriNex.Kiosk.Upload.Client;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using System;
using System.IO;

namespace MelriNex.Kiosk.Backend.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ManageController : ControllerBase
    {
        private readonly ILivecaptureDevice _liveCaptureDevice;
        private readonly IScannerDevice _scanner;
        private readonly IAlertService _alertService;
        private readonly IFFaceHttpClient _ffClient;
        private readonly IMiniCplHttpClient _miniCplClient;
        private readonly IKioskUploadHttpClient _kioskUploadClient;
        private readonly KioskServiceConfiguration _kioskOptions;

        public ManageController(ILivecaptureDevice liveCaptureDevice, IScannerDevice scanner, IOptions<KioskServiceConfiguration> kioskOptions, IFFaceHttpClient ffClient, IMiniCplHttpClient miniCplClient, IKioskUploadHttpClient kioskUploadClient, IAlertService alertService)
        {
            _liveCaptureDevice = liveCaptureDevice;
            _scanner = scanner;
            _kioskOptions = kioskOptions.Value;
            _ffClient = ffClient;
            _miniCplClient = miniCplClient;
            _kioskUploadClient = kioskUploadClient;
            _alertService = alertService;
        }

        [HttpGet("/diagnostic")]
        public async Task<ActionResult> Diagnostic()
        {
            var liveCaptureDeviceResponse = await _liveCaptureDevice.ProcessServiceDiagnostic();
            var scannerDeviceResponse = _scanner.ProcessServiceDiagnostic();

            // Both checks have already run, so & only combines their results; the value is true
            // only when both passed.
            var successResult = liveCaptureDeviceResponse & scannerDeviceResponse;
            if (!successResult)
            {
                var resultDir = _kioskOptions.SaveFilesPath;
                // The log file sits in the _logs folder under the save path and is named by
                // today's local date in day.month.year form.
                var logFile = resultDir + "/" + "_logs" + "/" + DateTime.Now.ToString("dd.MM.yyyy") + ".txt";

                var lines = ReadLines(logFile).Reverse().Take(30).ToList();

                var fullMessage = $"**Сбой в работе киоска!!!**" + Environment.NewLine;
                fullMessage += $"Hotel id: {_kioskOptions.HotelId}, Kiosk id: {_kioskOptions.KioskId}" + Environment.NewLine;
                // The triple backticks wrap the log lines in a code block inside the alert text.
                fullMessage += "```";
                foreach (var line in lines.Where(x => x.Contains("[ERR]") || x.Contains("[FTL]")))
                {
                    fullMessage += line + Environment.NewLine;
                }
                fullMessage += "```";
                await _alertService.SendMessage2TechAsync(fullMessage, true);
            }

            return Ok(successResult);
        }

        [HttpPost("/checkin")]
        public async Task<ActionResult> CheckIn([FromBody] GuestCheckInSession model)
        {
            var apiKey = "<upload-api-key>";
            var resultDir = Path.Combine(_kioskOptions.SaveFilesPath, model.SessionId);
            // Every name is checked before any file is opened: the non-null document scans plus
            // the live and document face photos.
            foreach (var fileName in model.DocumentScans.Where(x => x != null).Append(model.LiveFacePhoto).Append(model.DocumentDocumentFacePhoto))
            {
                FilesHttpClient.EnsureInsideSaveFolder(_kioskOptions.SaveFilesPath, resultDir, Path.Combine(resultDir, fileName));
            }

            // The two face photos go first, then the scans in their given order; null scan entries
            // are skipped.
            var files = new List<FileParameter>()
            {
                new FileParameter(System.IO.File.OpenRead(Path.Combine(resultDir, model.LiveFacePhoto)), model.LiveFacePhoto),
                new FileParameter(System.IO.File.OpenRead(Path.Combine(resultDir, model.DocumentDocumentFacePhoto)), model.DocumentDocumentFacePhoto),
            };

            foreach (var documentScan in model.DocumentScans.Where(x => x != null))
            {
                files.Add(new FileParameter(System.IO.File.OpenRead(Path.Combine(resultDir, documentScan)), documentScan));
            }

            // If the upload throws, the session is neither timestamped nor sent to MiniCpl.
            await _kioskUploadClient.FileAsync(model.SessionId, apiKey, files);

            model.TimeStamp = DateTime.Now.ToUniversalTime();
            await _miniCplClient.KioskAsync(model);

            return Ok();
        }

        private static IEnumerable<string> ReadLines(string path)
        {
            // FileShare.ReadWrite lets the log be read while it is still open for writing
            // elsewhere; FileMode.Open requires the file to exist.
            using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096, FileOptions.SequentialScan);
            using var sr = new StreamReader(fs, System.Text.Encoding.UTF8);

            string line;
            while ((line = sr.ReadLine()) != null)
            {
                yield return line;
            }
        }

        [HttpPost("/test")]
        public async Task<ActionResult> Test()
        {
            return Ok("not implemented");
        }
    }
}
