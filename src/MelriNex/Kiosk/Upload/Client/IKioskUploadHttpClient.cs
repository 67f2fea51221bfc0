namespace MelriNex.Kiosk.Upload.Client
{
    /// <summary>
    /// The kiosk upload server.
    /// </summary>
    public interface IKioskUploadHttpClient
    {
        /// <summary>
        /// Uploads the session's files; the streams are disposed when the upload ends.
        /// </summary>
        Task FileAsync(string sessionId, string apiKey, IEnumerable<FileParameter> files);
    }
}
