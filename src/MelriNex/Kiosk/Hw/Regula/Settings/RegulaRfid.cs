/*
 * Three RFID switches, each false until set, compared by value.
 */
namespace MelriNex.Kiosk.Hw.Regula.Settings;

public record RegulaRfid
{
    public bool RfidChip { get; set; }
    public bool ManualDetection { get; set; }
    public bool UseEbeddedPKD { get; set; }
}
