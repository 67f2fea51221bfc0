/*
 * Serves a file from a session's subfolder under the configured save path as an octet-stream
 * download, or returns 404 when the file is absent.
 */
using MelriNex.Kiosk.Hw.Configuration;
using MelriNex.Kiosk.Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using System.Net.Mime;

namespace MelriNex.Kiosk.Backend.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class FileController : ControllerBase
    {
        private readonly string _resultPath;
        /// <summary>
        /// Construction fails when SaveFilesPath is null or empty, so every request works from a
        /// non-empty root.
        /// </summary>
        public FileController(IOptions<KioskServiceConfiguration> options)
        {
            if (string.IsNullOrEmpty(options.Value.SaveFilesPath))
            {
                throw new ArgumentNullException("KioskService configuration error");
            }

            _resultPath = options.Value.SaveFilesPath;
        }

        [HttpGet("/files/{sessionid}/{filename}")]
        [Produces("application/octet-stream")]
        [ProducesResponseType(typeof(byte[]), 200)]
        public IActionResult GetFile(string sessionid, string filename)
        {
            var localPath = Path.Combine(_resultPath, sessionid, filename);
            // Both the session and the file name come from the URL, so the combined path is
            // checked against the root and the session folder before any disk access.
            FilesHttpClient.EnsureInsideSaveFolder(_resultPath, Path.Combine(_resultPath, sessionid), localPath);
            if (!System.IO.File.Exists(localPath)) return NotFound();

            var fileStream = System.IO.File.OpenRead(localPath);
            return Ok(fileStream);
        }
    }
}
