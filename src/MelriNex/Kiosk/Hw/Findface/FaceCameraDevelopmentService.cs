/*
 * Stands in for the camera and recognition service, answering each ILivecaptureDevice call from
 * the option selected in configuration. IOptionsMonitor is read on every call, so reloaded
 * settings change the answers without a restart.
 */
using System.Net.Http.Json;
using System.Reflection.Metadata;
using System.Text.Json;
using System.Web;

using MelriNex.Kiosk.Hw.Findface.Client;
using MelriNex.Kiosk.Hw.Findface.Configuration;
using MelriNex.Kiosk.Hw.Models;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

using Newtonsoft.Json;

using OpenCvSharp;
using OpenCvSharp.Aruco;

using static System.Net.Mime.MediaTypeNames;

namespace MelriNex.Kiosk.Hw.Findface;

public class FaceCameraDevelopmentService : ILivecaptureDevice
{
    private IFilesHttpClient _filesHttpClient;
    private readonly IOptionsMonitor<FaceCameraDevelopmentConfiguration> _faceCameraDevelopmentOptions;

    public FaceCameraDevelopmentService(IFilesHttpClient filesHttpClient, IOptionsMonitor<FaceCameraDevelopmentConfiguration> options)
    {
        _filesHttpClient = filesHttpClient;
        _faceCameraDevelopmentOptions = options;
    }

    public Task<double> Compare(string sessionId, string documentFileName, string selfieFileName)
    {
       // The session and file names are ignored; the configured score comes back whatever the
       // files hold.
       return Task.FromResult(_faceCameraDevelopmentOptions.CurrentValue.GetOption().Compare);
    }

    public CreateFileResult LiveCapture(string sessionId)
    {
        // Downloads the configured image through the files client with a selfie_ prefix and blocks
        // on the task's Result.
        return _filesHttpClient.DownloadFileAsync(sessionId, _faceCameraDevelopmentOptions.CurrentValue.GetOption().LiveCaptureUrl, "selfie_").Result;
    }

    public Task<bool> ProcessServiceDiagnostic()
    {
        return Task.FromResult(_faceCameraDevelopmentOptions.CurrentValue.GetOption().ProcessServiceDiagnostic);
    }
   

}
