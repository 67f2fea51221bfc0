/*
 * Drives the real camera and the recognition service for a kiosk session. LiveCapture grabs one
 * frame through OpenCvSharp into a randomly named selfie file in the session's folder under the
 * configured save path. Compare sends a document photo and a selfie from that folder to detection,
 * verifies every pair of detected faces and returns the highest confidence.
 * ProcessServiceDiagnostic takes a test photo and checks that stats answers.
 */
using System;

using MelriNex.Findface.Client.Models;
using MelriNex.Kiosk.Hw.Configuration;
using MelriNex.Kiosk.Hw.Findface.Client;
using MelriNex.Kiosk.Hw.Findface.Settings;
using MelriNex.Kiosk.Hw.Models;
using MelriNex.Kiosk.Infrastructure;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using OpenCvSharp;

namespace MelriNex.Kiosk.Hw.Findface;

public class FaceCameraService : ILivecaptureDevice
{
    private readonly IFFaceHttpClient _ffHttpClient;
    private readonly ILogger _logger;
    private readonly FaceCameraServiceConfiguration _faceCameraOptions;
    private string _resultPath;

    public FaceCameraService(IFFaceHttpClient ffHttpClient, ILogger<FaceCameraService> logger, IOptions<FaceCameraServiceConfiguration> faceCameraOptions, IOptions<KioskServiceConfiguration> kioskOptions)
    {
        _ffHttpClient = ffHttpClient;
        _logger = logger;
        _faceCameraOptions = faceCameraOptions.Value;
        _resultPath = kioskOptions.Value.SaveFilesPath;
    }

    public async Task<double> Compare(string sessionId, string documentFileName, string selfieFileName)
    {
        // -1 survives when either photo yields an empty face array, and is also returned when a
        // reply has no face array.
        double compResult = -1;
        var path = Path.Combine(_resultPath, sessionId, documentFileName);
        var selfiePath = Path.Combine(_resultPath, sessionId , selfieFileName);
        try
        {
            // Both names come from the caller, so both paths are checked against the save and
            // session folders before either file is opened.
            FilesHttpClient.EnsureInsideSaveFolder(_resultPath, Path.Combine(_resultPath, sessionId), path);
            FilesHttpClient.EnsureInsideSaveFolder(_resultPath, Path.Combine(_resultPath, sessionId), selfiePath);
            var documentDetections = await _ffHttpClient.DetectAsync(System.IO.File.OpenRead(path));
            if (documentDetections.objects == null || documentDetections.objects.face == null)
            {
                return -1;
            }
            var selfieDetections = await _ffHttpClient.DetectAsync(System.IO.File.OpenRead(selfiePath));
            if (selfieDetections.objects == null || selfieDetections.objects.face == null)
            {
                return -1;
            }

            // Every document face is verified against every selfie face, so 2 and 3 faces make 6
            // verify calls; only the highest confidence is kept.
            foreach (DetectFace faceLeft in documentDetections.objects.face)
            {
                foreach (DetectFace faceRight in selfieDetections.objects.face)
                {
                    var verifyResponse = await _ffHttpClient.ValidationDetect(faceLeft.id, faceRight.id);
                    if (verifyResponse.confidence > compResult)
                    {
                        compResult = verifyResponse.confidence;
                    }
                }
            }
        }
        catch (Exception)
        {
            // Any exception, whether from the path checks, opening a file or a request, yields 300
            // instead of propagating.
            return 300;
        }

        return compResult;
    }

    public CreateFileResult LiveCapture(string sessionId)
    {
        // GetRandomFileName gives an 8.3 style name, and ChangeExtension swaps its extension for
        // .jpg, giving selfie_ plus eight characters plus .jpg.
        var outputFileName = "selfie_" + Path.ChangeExtension(Path.GetRandomFileName(), ".jpg");

        var outputFileDirectory = Path.Combine(_resultPath, sessionId);
        FilesHttpClient.EnsureInsideSaveFolder(_resultPath, outputFileDirectory, Path.Combine(outputFileDirectory, outputFileName));

        if (!System.IO.Directory.Exists(outputFileDirectory))
        {
            System.IO.Directory.CreateDirectory(outputFileDirectory);
        }

        var fullFileName = Path.Combine(outputFileDirectory, outputFileName);

        // TakePhoto writes the file only when a frame is read, so LocalPath can name a file that
        // does not exist.
        this.TakePhoto(fullFileName);

        return new CreateFileResult
        {
            SessionId = sessionId,
            FileName = outputFileName,
            LocalPath = fullFileName
        };
    }

    private void TakePhoto(string fullFileName)
    {
        // The configured integer is used as the numeric value of the OpenCvSharp capture backend.
        VideoCaptureAPIs videoCaptureAPI = (VideoCaptureAPIs)_faceCameraOptions.VideoCaptureAPI;

        // The device is opened for each photo and released afterwards, so no camera handle is held
        // between calls.
        using var camera = new VideoCapture(_faceCameraOptions.CameraIndex, videoCaptureAPI)
        {
            AutoFocus = _faceCameraOptions.AutoFocus
        };

        if (!camera.IsOpened())
        {
            throw new HardwareException("Camera not ready");
        }

        using var img = new Mat();
        // Read returns false when no frame was grabbed; nothing is then saved and no error is
        // raised.
        if (camera.Read(img))
        {
            img.SaveImage(fullFileName);
        }

        camera.Release();
    }

    public async Task<bool> ProcessServiceDiagnostic()
    {
        _logger.LogInformation("LiveCapture: Begin self-diagnostic process...");

        var diagnosticPhotoPath = Path.Combine(_resultPath, "testing");
        var fileName = "camera_" + Path.ChangeExtension(Path.GetRandomFileName(), ".jpg");
        var fullFilename = Path.Combine(diagnosticPhotoPath, fileName);
        
        if (!System.IO.Directory.Exists(diagnosticPhotoPath))
        {
            System.IO.Directory.CreateDirectory(diagnosticPhotoPath);
        }

        try
        {
            this.TakePhoto(fullFilename);
        }
        catch (Exception ex)
        {
            _logger.LogError("LiveCapture: TakePhoto throw exeption: {message}", ex.Message);
            return false;
        }

        // Catches a camera that opens but yields no frame, since TakePhoto then saves nothing
        // without throwing.
        if (!System.IO.File.Exists(fullFilename))
        {
            _logger.LogError("LiveCapture: Save file error: {fullFilename}", fullFilename);
            return false;
        }
        _logger.LogInformation("LiveCapture: Camera working success.");

        try
        {
            // Any non-null stats reply counts as connected; its content is not inspected.
            var stats = await _ffHttpClient.GetStats();

            if (stats != null)
            {
                _logger.LogInformation("LiveCapture: FindFace connected success.");
                return true;
            }
            else
            {
                _logger.LogError("LiveCapture: FindFice return null result");
            }            
        }
        catch (Exception ex)
        {
            _logger.LogError("LiveCapture: FindFace request throw exeption: {message}", ex.Message);
        }

        return false;
    }
}
