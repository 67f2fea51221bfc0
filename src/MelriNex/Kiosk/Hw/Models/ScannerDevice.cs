using MelriNex.Kiosk.Hw.Models;

namespace MelriNex.Kiosk.Hw.Models
{
    /// <summary>
    /// Статус сканера.
    /// </summary>
    public enum ScannerStatus
    {
        /// <summary>
        /// Crashed is negative, so the zero default means Disconnected, not a failure.
        /// </summary>
        Crashed = -1,
        Disconnected = 0,
        Connecting = 1,
        Connected = 2
    }

    /// <summary>
    /// Статус, расширение для статуса сканера.
    /// </summary>
    public static class ScannerStatusExtentions
    {
        /// <summary>
        /// An integer cast outside the defined values yields "Unknown" instead of throwing.
        /// </summary>
        public static string ToStringValue(this ScannerStatus status) => status switch
        {
            ScannerStatus.Connected    => "Connected",
            ScannerStatus.Connecting   => "Connecting",
            ScannerStatus.Crashed      => "Crashed",
            ScannerStatus.Disconnected => "Disconnected",
            _ => "Unknown"
        };
    }
}

namespace MelriNex.Kiosk.Hw
{
    /// <summary>
    /// Интерфейс, описывающий обертку для используемого веб-сканера.
    /// </summary>
    public interface IScannerDevice
    {
        /// <summary>
        /// Открыть соединение со сканером.
        /// </summary>
        ScannerStatus Connect();

        /// <summary>
        /// Закрыть соединение со сканером.
        /// </summary>
        ScannerStatus Disconnect();

        /// <summary>
        /// Метод-запрос сканирования документа.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии. Уникальный.</param>
        ScanerDocument Scan(string sessionId);

        /// <summary>
        /// Диагностика сканера.
        /// </summary>
        bool ProcessServiceDiagnostic();
    }
}
