/*
 * Camera settings bound from the LiveCapture section: backend number, device index and autofocus.
 */
namespace MelriNex.Kiosk.Hw.Findface.Settings;

public class FaceCameraServiceConfiguration
{
    public int VideoCaptureAPI { get; set; }
    public int CameraIndex { get; set; }
    public bool AutoFocus { get; set; }
}
