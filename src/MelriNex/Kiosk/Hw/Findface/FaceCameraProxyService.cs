/*
 * Forwards each ILivecaptureDevice call to one of two implementations, chosen once in the
 * constructor from IsDevelopment: the development one when it is set, the real one otherwise.
 */
using MelriNex.Kiosk.Hw.Findface.Configuration;
using MelriNex.Kiosk.Hw.Models;

using Microsoft.Extensions.Options;

namespace MelriNex.Kiosk.Hw.Findface;

public class FaceCameraProxyService : ILivecaptureDevice
{
    private readonly ILivecaptureDevice _service;

    public FaceCameraProxyService(IOptionsMonitor<FaceCameraDevelopmentConfiguration> options, ILivecaptureDevice service, ILivecaptureDevice serviceDevelopment)
    {
        // Fixed for this instance; because the proxy is transient, each new resolution reads the
        // current setting afresh.
        _service = options.CurrentValue.IsDevelopment ? serviceDevelopment : service;
    }

    public Task<double> Compare(string sessionId, string documentFileName, string selfieFileName)
    {
        return _service.Compare(sessionId, documentFileName, selfieFileName);
    }

    public CreateFileResult LiveCapture(string sessionId)
    {
        return _service.LiveCapture(sessionId);
    }

    public Task<bool> ProcessServiceDiagnostic()
    {
        return _service.ProcessServiceDiagnostic();
    }
}
