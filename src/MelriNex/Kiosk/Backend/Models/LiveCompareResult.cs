/*
 * Pairs the file names of a session's live portrait and document portrait with the confidence of
 * their comparison.
 */
namespace MelriNex.Kiosk.Backend.Models
{
    public class LiveCompareResult
    {
        public string SessionId { get; set; } = string.Empty;
        public string LivePortriantFileName { get; set; } = string.Empty;
        public string DocumentPortriantFileName { get; set; } = string.Empty;
        public double Confidence { get; set; }
    }
}
