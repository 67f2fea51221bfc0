/*
 * Plain settable values with no checks: the numbers keep whatever is given, including zero or
 * negatives, and the two strings stay null until set. Being a record, two instances with equal
 * values compare equal.
 */
namespace MelriNex.Kiosk.Hw.Regula.Settings;

/// <summary>
/// Live face capture settings of the reader; every flag defaults to false.
/// </summary>
public record RegulaLive
{
    public bool LiveComparison { get; set; }
    public bool AutoCaptureOnScan { get; set; }
    public bool CaptureInParallel { get; set; }
    public bool ShowCaptureWindow { get; set; }
    public int CameraSource { get; set; }
    public int CameraIndex { get; set; }
    public string? CameraUrl { get; set; }
    public string? Resolution { get; set; }
    public int Rotation { get; set; }
    public bool UseDepthCamera { get; set; }
    public bool SaveFaces { get; set; }
    public bool SaveVideo { get; set; }
    public int VideoQuality { get; set; }
    public int FaceThresholdPercent { get; set; }
    public int FaceTimeout { get; set; }
}
