namespace MelriNex.Kiosk.Hw;

/// <summary>
/// Объет, описывающий обертку интеграции с физическим устройством.
/// </summary>
public interface ILivecaptureDevice
{
    /// <summary>
    /// Создать снимок.
    /// </summary>
    /// <param name="sessionId">Идентификатор сессии скана.</param>
    MelriNex.Kiosk.Hw.Models.CreateFileResult LiveCapture(string sessionId);
    
    /// <summary>
    /// Сверить снимок с фотографией (с фото правительственного документа), вернуть значение схожести.
    /// </summary>
    /// <param name="sessionId">ID сессии.</param>
    Task<double> Compare(string sessionId, string documentFileName, string selfieFileName);

    /// <summary>
    /// Диагностика устройства.
    /// </summary>
    Task<bool> ProcessServiceDiagnostic();
}
