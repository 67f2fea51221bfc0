/*
 * Downloads a file from a URL into a per-session subfolder of the configured save folder and
 * returns its name, full path and session id. The path built from the session id and prefix is
 * validated by EnsureInsideSaveFolder before any folder or file is created.
 */
using MelriNex.Kiosk.Hw;
using MelriNex.Kiosk.Hw.Configuration;
using MelriNex.Kiosk.Hw.Models;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace MelriNex.Kiosk.Infrastructure
{
    class FilesHttpClient : IFilesHttpClient
    {
        IOptions<KioskServiceConfiguration> _kioskOptions;

        public FilesHttpClient(HttpClient httpClient, IOptions<KioskServiceConfiguration> kioskOptions)
        {
            _kioskOptions = kioskOptions;
        }

        public async Task<CreateFileResult> DownloadFileAsync(string sessionId, Uri fileUrl, string prefix)
        {
            using var client = new HttpClient();
            var response = await client.GetAsync(fileUrl);
            // A non-success status throws here, before anything is written to disk.
            response.EnsureSuccessStatusCode();
            var responseStream = await response.Content.ReadAsStreamAsync();

            // The random part keeps downloads apart; the extension is always .jpg whatever the
            // content, e.g. prefix "front" gives "front_<random>.jpg".
            string fileName = $"{prefix}_" + Path.ChangeExtension(Path.GetRandomFileName(), ".jpg");
            string basePath = _kioskOptions.Value.SaveFilesPath;
            string dirPath = Path.Combine(basePath, sessionId);
            string filePath = Path.Combine(dirPath, fileName);

            // Runs before CreateDirectory so that a rejected session id never creates a folder
            // outside the save folder.
            EnsureInsideSaveFolder(basePath, dirPath, filePath);

            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // FileMode.Create overwrites any existing file of the same name.
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                responseStream.CopyTo(fs);

                return new CreateFileResult
                {
                    FileName = fileName,
                    LocalPath = filePath,
                    SessionId = sessionId
                };
            }
        }

        /// <summary>
        /// Throws ArgumentException unless the session folder lies strictly below the save folder
        /// and the file sits directly in it. For example, with base "/data", session "../etc"
        /// resolves to "/etc" and fails, and an empty session id resolves to "/data" itself and
        /// also fails. Comparison is ordinal, so case-sensitive.
        /// </summary>
        internal static void EnsureInsideSaveFolder(string basePath, string dirPath, string filePath)
        {
            string baseFull = Path.TrimEndingDirectorySeparator(
                Path.GetFullPath(string.IsNullOrEmpty(basePath) ? Directory.GetCurrentDirectory() : basePath));
            string dirFull = Path.TrimEndingDirectorySeparator(Path.GetFullPath(dirPath));
            string fileFull = Path.GetFullPath(filePath);

            if (!dirFull.StartsWith(baseFull + Path.DirectorySeparatorChar, StringComparison.Ordinal)
                || !string.Equals(Path.GetDirectoryName(fileFull), dirFull, StringComparison.Ordinal))
            {
                throw new ArgumentException("The session id or file name does not resolve to a location inside the save folder.");
            }
        }
    }
}
