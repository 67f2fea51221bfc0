/*
 * Acts as a scanner device with no hardware: each call rereads the current configuration through
 * the options monitor and answers from it. Connect and ProcessServiceDiagnostic return configured
 * values. Scan returns a configured document with its images downloaded for the session.
 */
using MelriNex.Kiosk.Hw.Models;
using MelriNex.Kiosk.Hw.Regula.Configuration;
using Microsoft.Extensions.Options;

namespace MelriNex.Kiosk.Hw.Regula
{
    public class RegulaDevelopmentService : IScannerDevice
    {
        private IFilesHttpClient _filesHttpClient;
        private IOptionsMonitor<RegulaDevelopmentConfiguration> _options;
        public RegulaDevelopmentService(IFilesHttpClient filesHttpClient, IOptionsMonitor<RegulaDevelopmentConfiguration> options)
        {
            _filesHttpClient = filesHttpClient;
            _options = options;
        }

        /// <summary>
        /// CurrentValue is read on every call, so a reloaded configuration changes the reported
        /// status without restarting.
        /// </summary>
        public ScannerStatus Connect() => _options.CurrentValue.GetOption().Status;

        /// <summary>
        /// Always reports Disconnected, as the reader does after a disconnect, whatever the configured status.
        /// </summary>
        public ScannerStatus Disconnect() => ScannerStatus.Disconnected;

        public bool ProcessServiceDiagnostic() => _options.CurrentValue.GetOption().ProcessServiceDiagnostic;

        public ScanerDocument Scan(string sessionId)
        {
            var devOptions = _options.CurrentValue.GetOption();
            // Without a configured document, Scan returns null and downloads nothing.
            if (devOptions.ScannerDocument != null)
            {
                // Each image is fetched only when its URL is set, otherwise it stays null; .Result
                // blocks until that download finishes, so the four downloads run one after
                // another.
                var photo = devOptions.DocumentFacePhotoUrl != null ? _filesHttpClient.DownloadFileAsync(sessionId, devOptions.DocumentFacePhotoUrl, "docPortraint_").Result : null;
                var scanPageIR = devOptions.ScanPageIRUrl != null ? _filesHttpClient.DownloadFileAsync(sessionId, devOptions.ScanPageIRUrl, "ir_").Result : null;
                var scanPageUV = devOptions.ScanPageUVUrl != null ? _filesHttpClient.DownloadFileAsync(sessionId, devOptions.ScanPageUVUrl, "uv_").Result : null;
                var scanPageWite = devOptions.ScanPageWiteUrl != null ? _filesHttpClient.DownloadFileAsync(sessionId, devOptions.ScanPageWiteUrl, "white_").Result : null;
                // The with expressions copy the configured document and its nested Document,
                // leaving the configured instance unchanged while attaching this session's images.
                return devOptions.ScannerDocument with { Document = devOptions.ScannerDocument.Document with {DocumentFacePhoto = photo, ScanPageIR = scanPageIR, ScanPageUV = scanPageUV, ScanPageWite = scanPageWite } };
            }
            else
                return devOptions.ScannerDocument;
        }
    }
}
