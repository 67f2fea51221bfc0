/*
 * Scanner states, with values 0 to 2 in declaration order.
 */
namespace MelriNex.Kiosk.Hw.Regula.Models
{
    public enum ScannerStateEnum
    {
        Disconnected,
        Ready,
        Busy
    }
}
