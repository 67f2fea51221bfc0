/*
 * Contract for downloading a file from a URL within a session, given a prefix.
 */
using MelriNex.Kiosk.Hw.Models;

namespace MelriNex.Kiosk.Hw;

public interface IFilesHttpClient
{
    Task<CreateFileResult> DownloadFileAsync(string sessionId, Uri fileUrl, string prefix);
}
