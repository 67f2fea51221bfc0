/*
 * Exposes the live capture device over HTTP: one action takes a photo for a session, and two
 * compare a document portrait with a live portrait. The compare actions differ only in where the
 * live portrait comes from, either a fresh capture or a file name the caller already has. Both
 * return the device's confidence together with the file names used.
 */
using MelriNex.Kiosk.Backend.Models;
using MelriNex.Kiosk.Hw;
using MelriNex.Kiosk.Hw.Models;
using Microsoft.AspNetCore.Mvc;

namespace MelriNex.Kiosk.Backend.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class LiveController : ControllerBase
    {
        private readonly ILivecaptureDevice _liveCaptureDevice;

        public LiveController(ILivecaptureDevice liveCaptureDevice)
        {
            _liveCaptureDevice = liveCaptureDevice;
        }

        [ProducesResponseType(typeof(CreateFileResult), 200)]
        [HttpPost("/live/{sessionId}")]
        public IActionResult LiveCapture(string sessionId)
        {
            // Returns the device's CreateFileResult as it is.
            var result = _liveCaptureDevice.LiveCapture(sessionId);
            return Ok(result);
        }


        [HttpPost("/live/compare/{sessionId}/{docPortriantFileName}")]
        [ProducesResponseType(typeof(LiveCompareResult), 200)]
        public async Task<IActionResult> CompareDocumentToLive(string sessionId, string docPortriantFileName)
        {
            // The capture must finish before Compare runs, because its generated FileName is the
            // live portrait being compared.
            var livePhotoResult = _liveCaptureDevice.LiveCapture(sessionId);
            var confidence = await _liveCaptureDevice.Compare(sessionId, docPortriantFileName, livePhotoResult.FileName);

            var result = new LiveCompareResult()
            {
                SessionId = sessionId,
                LivePortriantFileName = livePhotoResult.FileName,
                DocumentPortriantFileName = docPortriantFileName,
                Confidence = confidence,
            };

            return Ok(result);
        }

        [HttpPost("/live/compare/{sessionId}/{docPortriantFileName}/{livePortriantFileName}")]
        [ProducesResponseType(typeof(LiveCompareResult), 200)]
        public async Task<IActionResult> CompareDocumentToFile(string sessionId, string docPortriantFileName, string livePortriantFileName)
        {
            // No capture happens here; the caller names a live portrait taken earlier, for example
            // by the /live/{sessionId} action.
            var confidence = await _liveCaptureDevice.Compare(sessionId, docPortriantFileName, livePortriantFileName);

            var result = new LiveCompareResult()
            {
                SessionId = sessionId,
                LivePortriantFileName = livePortriantFileName,
                DocumentPortriantFileName = docPortriantFileName,
                Confidence = confidence,
            };

            return Ok(result);
        }
    }
}
