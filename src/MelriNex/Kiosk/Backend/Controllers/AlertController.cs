/*
 * Forwards kiosk alerts to staff through the alert service in one of three forms: plain text, a
 * photo already saved in a session folder, or a photo captured on the spot by the live capture
 * device. Text alerts and live-photo alerts get a hotel and kiosk header from FormatMessage. The
 * saved-photo alert sends the caller's message unchanged. Routes start with "/", so they are
 * absolute and ignore the controller's api prefix.
 */
using MelriNex.Kiosk.Alerts;
using MelriNex.Kiosk.Hw;
using MelriNex.Kiosk.Hw.Configuration;
using MelriNex.Kiosk.Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

namespace MelriNex.Kiosk.Backend.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class AlertController : ControllerBase
    {
        private readonly IAlertService _alertService;
        private readonly ILivecaptureDevice _liveCaptureDevice;
        private readonly ILogger _logger;
        private readonly KioskServiceConfiguration _kioskOptions;

        public AlertController(IAlertService alertService, ILivecaptureDevice livecaptureDevice, ILogger<AlertController> logger, IOptions<KioskServiceConfiguration> options)
        {
            _alertService = alertService;
            _liveCaptureDevice = livecaptureDevice;
            _logger = logger;
            _kioskOptions = options.Value;
        }

        [HttpPost("/Text2Staff")]
        public async Task<ActionResult> PostStaffMessage(string message)
        {
            await _alertService.SendMessage2StaffAsync(FormatMessage(message), true);
            return Ok();
        }

        [HttpPost("/Pic2Staff")]
        public async Task<ActionResult> PostStaffMessageWithPicture(string sessionId, string fileName, string message)
        {
            // The path is built from the caller's session and file names. It is checked against
            // the save root and the session folder before the file is looked up.
            var localPath = Path.Combine(_kioskOptions.SaveFilesPath, sessionId, fileName);
            FilesHttpClient.EnsureInsideSaveFolder(_kioskOptions.SaveFilesPath, Path.Combine(_kioskOptions.SaveFilesPath, sessionId), localPath);
            if (!System.IO.File.Exists(localPath)) return NotFound();
            await _alertService.SendPhoto2StaffAsync(localPath, message);
            return Ok();
        }

        [HttpPost("/Live2Staff")]
        public async Task<ActionResult> PostStaffMessageWithLivePhoto(string sessionId, string message)
        {
            // Captures a new photo for the session and sends the file found at its LocalPath.
            var createResult = _liveCaptureDevice.LiveCapture(sessionId);
            await _alertService.SendPhoto2StaffAsync(createResult.LocalPath, FormatMessage(message));
            return Ok();
        }

        private string FormatMessage(string message)
        {
            // With HotelId 7 and KioskId 3, the text starts with "*Smart check-in kiosk alert*
            // (7.3)", then an empty line, then the caller's message.
            var usedMessage = $"*Smart check-in kiosk alert* ({_kioskOptions.HotelId}.{_kioskOptions.KioskId})" + Environment.NewLine;
            usedMessage += Environment.NewLine;
            usedMessage += message;
            return usedMessage;
        }
    }
}
