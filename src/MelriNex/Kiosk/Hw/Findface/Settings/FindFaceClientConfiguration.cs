/*
 * Bound from the Findface section; registration reads the same keys straight from configuration.
 */
namespace MelriNex.Kiosk.Hw.Findface.Settings;
public class FindFaceClientConfiguration
{
    public string Url { get; set; } = string.Empty;

    public string User { get; set; } = string.Empty;

    public string Password { get; set; } = string.Empty;
}
