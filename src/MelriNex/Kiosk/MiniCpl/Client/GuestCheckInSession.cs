namespace MelriNex.Kiosk.MiniCpl.Client
{
    /// <summary>
    /// One guest's check-in: the file names are of pictures saved under the session folder.
    /// </summary>
    public class GuestCheckInSession
    {
        public string SessionId { get; set; } = string.Empty;
        public string LiveFacePhoto { get; set; } = string.Empty;
        public string DocumentDocumentFacePhoto { get; set; } = string.Empty;
        public List<string?> DocumentScans { get; set; } = new();
        public DateTime TimeStamp { get; set; }
    }
}
