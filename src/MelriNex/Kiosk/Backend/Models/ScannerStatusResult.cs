/*
 * Carries a scanner status as a single string, empty until set.
 */
namespace MelriNex.Kiosk.Backend.Models
{
    public class ScannerStatusResult
    {
        public string Status { get; set; } = string.Empty;
    }
}
