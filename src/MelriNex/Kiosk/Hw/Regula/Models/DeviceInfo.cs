namespace MelriNex.Kiosk.Hw.Regula.Models;

/// <summary>
/// The "Info" object of a result. Its TransactionID is read from the raw JSON, not from here.
/// </summary>
public class DeviceInfo
{
}
