/*
 * Settings holding hotel and kiosk identifiers plus a path for saved files.
 */
namespace MelriNex.Kiosk.Hw.Configuration;

public class KioskServiceConfiguration
{
    public long HotelId { get; set; }
    public long KioskId { get; set; }

    public string SaveFilesPath { get; set; } = string.Empty;
}
