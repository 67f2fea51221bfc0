/*
 * Connects to a document scanner SDK behind IScannerDevice and turns each scan into a
 * ScanerDocument with the files it saved. The constructor copies the Regula configuration onto the
 * reader object. Scan stores the session id and a fresh result set in fields, subscribes to the
 * SDK's processing-finished event, starts GetImages and blocks until that event or the configured
 * timeout. The event handler fills that shared result set from the SDK's JSON results and writes
 * images under the save root in a folder named after the session. It then sets the Fineshed flag,
 * and Scan maps the set through the private Parse and Check helpers.
 */
using MelriNex.Kiosk.Hw.Regula.Models;
using MelriNex.Kiosk.Hw.Regula.Settings;
using MelriNex.Kiosk.Hw.Configuration;
using MelriNex.Kiosk.Hw.Models;
using MelriNex.Kiosk.Infrastructure;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Configuration;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Serialization;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.InteropServices;

#pragma warning disable CA1416 // This call site is reachable on all platforms.  'DateOnly.TryParse(string?, DateOnly)' is unsupported on: 'ios', 'maccatalyst', 'tvos' 15.0
#pragma warning disable CA1416 // This call site is reachable on all platforms.  'DateOnly.TryParse(string?, DateOnly)' is unsupported on: 'ios', 'maccatalyst', 'tvos'

namespace MelriNex.Kiosk.Hw.Regula
{
    public class RegulaService : IScannerDevice
    {
        /// <summary>
        /// SDK reader object received from the caller; every device call and result query goes
        /// through it.
        /// </summary>
        private READERDEMO.RegulaReader _regulaReader;
        /// <summary>
        /// Written by the processing-finished handler and read by Scan afterwards; Scan replaces it
        /// before each scan so its Fineshed flag starts false.
        /// </summary>
        private RegulaDocumentResultSet _lastScanResultSet = new RegulaDocumentResultSet();
        /// <summary>
        /// Set only around the SDK Connect call; while it is true, both Connect and Disconnect
        /// return Connecting without touching the SDK.
        /// </summary>
        private bool _connecting = false;
        private readonly ILogger<RegulaService> _logger;
        private ScannerStateEnum _state;
        /// <summary>
        /// Session of the scan in progress; GetImageFileName, GetFileResult and the finished
        /// handler all build paths and results from it, so Scan must set it before GetImages
        /// starts.
        /// </summary>
        private string _sessionId = string.Empty;
        /// <summary>
        /// Root folder for per-session result folders, taken from the kiosk configuration rather
        /// than the Regula settings.
        /// </summary>
        private readonly string _resultPath;
        /// <summary>
        /// Passed to AutoResetEvent.WaitOne, so it is a wait in milliseconds for the SDK to report
        /// processing finished.
        /// </summary>
        private readonly int _regulaProcessDocumentTimeout;

        /// <summary>
        /// Applies the full Regula configuration to the reader while the service is being built, so
        /// the reader is configured before Connect or Scan can be called.
        /// </summary>
        public RegulaService(ILogger<RegulaService> logger, READERDEMO.RegulaReader regulaReader, IOptions<RegulaServiceConfiguration> options, IOptions<KioskServiceConfiguration> kioskOptions)
        {
            _logger = logger;
            _regulaReader = regulaReader;
            _resultPath = kioskOptions.Value.SaveFilesPath;
            _logger.LogInformation("Regula: Service initialized ({hash})", GetHashCode());
            RegulaInit(options.Value);
            _regulaProcessDocumentTimeout = options.Value.ProcessDocumentTimeout;
        }

        /// <summary>
        /// Copies the general, results, device, RFID and live-camera settings onto the reader.
        /// SetDefaultOptions runs first, so every assignment below overrides a default and any
        /// option not assigned here keeps the SDK default. RFID logging, error messages and
        /// treating warnings as errors are fixed here and are not read from configuration.
        /// </summary>
        private void RegulaInit(RegulaServiceConfiguration options)
        {
            _regulaReader.SetDefaultOptions();
            _regulaReader.InBackground = options.ShowInBackground;
            _regulaReader.DoReaderLog = options.General.DoReaderLogging;
            _regulaReader.DoSendErrorReports = options.General.SendErrorMessages;
            _regulaReader.DoCheckUpdates = options.General.CheckForUpdates;
            _regulaReader.DoSilentDBUpdate = options.General.AllowSilentDBUpdate;
            _regulaReader.OptionsEnabled = options.General.AllowOptionsChanging;
            _regulaReader.AllowWindowClosing = options.General.AllowWindowClosing;
            _regulaReader.ShowTrayIcon = options.General.ShowTrayIcon;
            _regulaReader.MinimizeOnRun = options.General.MinimizeOnRun;
            _regulaReader.DoHideMinimized = options.General.HideMinimized;
            _regulaReader.DoSound = options.General.Sound;
            _regulaReader.ClearPeriod = options.General.ClearResultPeriod;
            _regulaReader.DoRFIDLog = false;
            _regulaReader.DoRFIDDriverLog = false;
            _regulaReader.DoShowErrorMessages = true;
            _regulaReader.DoShowWarningsAsErrors = true;

            _regulaReader.MakeScannedList = options.Results.CreateListOfScans;
            _regulaReader.ClearListOnStartAndConnect = options.Results.ClearListOnStart;
            _regulaReader.SaveImages = options.Results.SaveImages;
            _regulaReader.SaveOnlyIncorrectScans = options.Results.SaveOnlyIncorectScans;
            _regulaReader.GroupResultsByStatus = options.Results.GroupResultsByStatus;
            _regulaReader.AsyncResultsSaving = options.Results.AsyncResultsSaving;
            _regulaReader.RecentResults = options.Results.SaveRecentResults;
            _regulaReader.SeparatePhotos = options.Results.SaveSeparatePhotos;
            _regulaReader.ShowResultLED = options.Results.ShowResultLed;
            _regulaReader.ResultsFolder = options.Results.ResultFolder;
            _regulaReader.RecentResultsFolder = options.Results.RecentResultFolder;
            _regulaReader.JSONResults = options.Results.ResultsInJson;
            _regulaReader.JSONImageResults = options.Results.ImagesInJson;
            _regulaReader.XMLResults = options.Results.ResultsInXml;
            _regulaReader.XMLImageResults = options.Results.ImagesInXml;
            _regulaReader.BSITR03135Results = options.Results.BSTR03135Results;
            _regulaReader.SavingFormatExtension = options.Results.GraphicFormat;
            _regulaReader.CompressionRatio = options.Results.CompressionRatio;
            _regulaReader.MRZFileName = options.Results.MRZResultsFilename;
            _regulaReader.PhotoFileName = options.Results.MRZPhotoFilename;
            _regulaReader.TextResultsFileName = options.Results.MRZTextResultsFilename;
            _regulaReader.EncryptResults = options.Results.Encription;
            _regulaReader.EncryptionPassword = options.Results.EncriptionPassword;

            _regulaReader.AutoConnect = options.Device.AutoConnect;
            _regulaReader.UseVideodetection = options.Device.DocumentVideoDetection;
            _regulaReader.AutoScan = options.Device.AutoScan;
            _regulaReader.QuickBoardingPassProcessing = options.Device.QuickBoardingPass;
            _regulaReader.QuickMRZProcessing = options.Device.QuickMRZ;
            _regulaReader.MultiPageProcessing = options.Device.MultipageProcessing;
            _regulaReader.RotateResultImages = options.Device.RotateResultImages;
            _regulaReader.DetectAnyDocFormat = options.Device.DetectAnyDocumentFormat;
            _regulaReader.SmartUV = options.Device.SmartUV;
            _regulaReader.GlareCompensation = options.Device.GlareCompensation;
            _regulaReader.UVExp = options.Device.UVExposition;
            _regulaReader.VideoMode = options.Device.UVVideoMode;
            _regulaReader.FrequencyDivider = options.Device.UVVideoChipFrequencyDivider;
            _regulaReader.DoReceiveImages = options.Device.ReceiveImages;
            _regulaReader.DoReceiveAllScannedImages = options.Device.ReceiceAllScannedImages;
            _regulaReader.DoLocateDocument = options.Device.DocumentLocating;
            _regulaReader.DoDocumentType = options.Device.DocumentTypeRecognition;
            _regulaReader.DoMRZOCR = options.Device.MRZ;
            _regulaReader.DoGraphics = options.Device.GraphicFields;
            _regulaReader.DoVisualOCR = options.Device.VisualZoneOCR;
            _regulaReader.DoBARCODE = options.Device.Barcode;
            _regulaReader.DoOCRAnalize = options.Device.TextAnalysis;

            // Builds the authenticity bitmask by adding one power of two per enabled check. For
            // example, UVDullPaperCheck plus Holograms gives 1 + 4096 = 4097. No option here sets
            // 256, 1024 or 2048.
            int doAuthenticity = 0;
            if (options.Device.Authenticity.UVDullPaperCheck) doAuthenticity += 1;
            if (options.Device.Authenticity.IRB900ink) doAuthenticity += 2;
            if (options.Device.Authenticity.ImagePatterns) doAuthenticity += 4;
            if (options.Device.Authenticity.RetrorectiveProtection) doAuthenticity += 8;
            if (options.Device.Authenticity.UVSecurityFibers) doAuthenticity += 16;
            if (options.Device.Authenticity.IRTransparency) doAuthenticity += 32;
            if (options.Device.Authenticity.SecurityText) doAuthenticity += 64;
            if (options.Device.Authenticity.IPI) doAuthenticity += 128;
            if (options.Device.Authenticity.PhotoEmbeddingType) doAuthenticity += 512;
            if (options.Device.Authenticity.Holograms) doAuthenticity += 4096;
            if (options.Device.Authenticity.PhotoArea) doAuthenticity += 8192;
            if (options.Device.Authenticity.UVBackgroundComparison) doAuthenticity += 16384;
            if (options.Device.Authenticity.ComparisonOfProtaits) doAuthenticity += 32768;
            if (options.Device.Authenticity.BarcodePhomatCheck) doAuthenticity += 65536;
            _regulaReader.DoAuthenticity = doAuthenticity;

            _regulaReader.DoRFID = options.Rfid.RfidChip;
            _regulaReader.RFIDUseEmbeddedPKD = options.Rfid.UseEbeddedPKD;

            _regulaReader.DoLiveFaceComparison = options.Live.LiveComparison;
            _regulaReader.AutoLiveCaptureOnScan = options.Live.AutoCaptureOnScan;
            _regulaReader.DoLiveFaceCaptureInParallel = options.Live.CaptureInParallel;
            _regulaReader.LiveCameraShowWindow = options.Live.ShowCaptureWindow;
            _regulaReader.LiveCameraSource = options.Live.CameraSource;
            _regulaReader.LiveCameraIndex = options.Live.CameraIndex;
            _regulaReader.LiveCameraUrl = options.Live.CameraUrl;
            _regulaReader.LiveCameraResolution = options.Live.Resolution;
            _regulaReader.LiveCameraRotation = options.Live.Rotation;
            _regulaReader.LiveCameraDepth = options.Live.UseDepthCamera;
            _regulaReader.LiveCameraSaveFaces = options.Live.SaveFaces;
            _regulaReader.LiveCameraSaveVideo = options.Live.SaveVideo;
            _regulaReader.LiveCameraVideoQuality = options.Live.VideoQuality;
            _regulaReader.LiveCameraFaceWidthThreshold = options.Live.FaceThresholdPercent;
            _regulaReader.LiveCameraTimeout = options.Live.FaceTimeout;
        }

        /// <summary>
        /// Runs one full cycle, connect, scan and disconnect, and returns false at the first step
        /// that fails. The scan uses the session id "diagnostic", so its files land in a folder of
        /// that name under the save root.
        /// </summary>
        public bool ProcessServiceDiagnostic()
        {
            _logger.LogInformation("Regula: Begin self-diagnostic process...");

            // 1. check device connect
            ScannerStatus connectStatus = Connect();
            if (connectStatus != ScannerStatus.Connected)
            {
                _logger.LogCritical("Regula: Self-diagnostic failed. Can't connect to SDK. Scanner in {status} state!", connectStatus);
                return false;
            }

            // 2a document positioning check
            // 2b document check
            // 2c common check
            ScanerDocument scanResult = Scan("diagnostic");
            // A null result covers both a device that is not ready and a scan that did not finish
            // within the timeout.
            if (scanResult is null)
            {
                _logger.LogCritical("Regula: Self-diagnostic failed. Scanner return null scan result!");
                return false;
            }

            // 3. discinnect device
            if (Disconnect() != ScannerStatus.Disconnected)
            {
                _logger.LogCritical("Regula: Self-diagnostic failed. Can't disconnect from SDK. Scanner in {status} state!", connectStatus);
                return false;
            }

            _logger.LogInformation("Reugla: Self-diagnostic completed. Device is OK.");
            return true;
        }

        /// <summary>
        /// Returns Connected only when the SDK is connected and at least one device is present and
        /// ready. An SDK that is already connected is not reconnected, only checked.
        /// </summary>
        public ScannerStatus Connect()
        {
            _logger.LogInformation("Regula: Connecting to RegulaReader SDK...");
            if (_connecting)
            {
                _logger.LogCritical("Regula: Scanner is in connecting state!");
                return ScannerStatus.Connecting;
            }

            try
            {
                if (!_regulaReader.Connected)
                {
                    // The flag brackets the blocking SDK Connect call. If that call throws, the
                    // catch block clears it so later calls are not refused forever.
                    _connecting = true;
                    _regulaReader.Connect();
                    _logger.LogInformation("Regula: Success connected to RegulaReaderSDK");
                    _connecting = false;
                }
                else
                {
                    _logger.LogWarning("Regula: RegulaReaderSDK was already conneced state.");
                }

                // The SDK can be connected while no scanner is attached or ready. Both cases
                // report Crashed, not Connected.
                if (_regulaReader.AvailableDevicesCount < 1)
                {
                    _logger.LogCritical("Regula: There are no available devices!");
                    return ScannerStatus.Crashed;
                }
                if (!_regulaReader.IsDeviceReady)
                {
                    _logger.LogCritical("Regula: Device is not ready!");
                    return ScannerStatus.Crashed;
                }

                return ScannerStatus.Connected;
            }
            catch (Exception e)
            {
                _logger.LogCritical("Regula: throw an exception: {message}", e.Message);
                _connecting = false;
                return ScannerStatus.Crashed;
            }
        }

        /// <summary>
        /// Returns Disconnected whether or not the SDK was connected, so calling it twice is
        /// harmless. It is refused while a Connect is in progress.
        /// </summary>
        public ScannerStatus Disconnect()
        {
            _logger.LogInformation("Regula: Disconnecting from RegulaReaderSDK...");
            if (_connecting)
            {
                _logger.LogError("Regula: Can't disconnect from SDK. Service in connecting state!");
                return ScannerStatus.Connecting;
            }

            try
            {
                if (_regulaReader.Connected)
                {
                    _regulaReader.Disconnect();
                    _logger.LogInformation("Regula: Scanner success disconnected.");
                }
                return ScannerStatus.Disconnected;
            }
            catch (Exception e)
            {
                _logger.LogCritical("Regula: throw an exception: {message}", e.Message);
                return ScannerStatus.Crashed;
            }
        }

        /// <summary>
        /// Blocks the caller until the SDK finishes or the timeout passes. It returns null when the
        /// device is not ready or the finished event never set Fineshed, and otherwise returns the
        /// mapped document.
        /// </summary>
        public ScanerDocument Scan(string sessionId)
        {
            _logger.LogInformation("Regula: Processing document. SessionId: {0}", sessionId);
            if (!_regulaReader.IsDeviceReady)
            {
                _logger.LogError("Regula: Can't process scan document. Device is not ready!");
                return null;
            }

            // The session folder and face.jpg paths are built the same way
            // OnScannerProcessFinished builds them. They are handed over with the save root before
            // _sessionId is replaced.
            FilesHttpClient.EnsureInsideSaveFolder(_resultPath, Path.Combine(_resultPath, sessionId), Path.Combine(_resultPath, sessionId, "face.jpg"));
            _sessionId = sessionId;

            GetDeviceInfo(_sessionId);

            // Clears the SDK's previous results and starts a new result set, so fields from an
            // earlier scan cannot leak into this one and Fineshed starts false.
            _regulaReader.ClearResults();
            _lastScanResultSet = new RegulaDocumentResultSet();

            using (AutoResetEvent waitHandler = new(false))
            {
                // Fills the result set first and signals afterwards, so the wait below ends only
                // after the handler has finished its work.
                READERDEMO.IRegulaReaderEvents_OnProcessingFinishedEventHandler onProcessingFinishedHandler = delegate ()
                {
                    OnScannerProcessFinished();
                    waitHandler.Set();
                };
                // Subscribed before GetImages so that a finish raised during or right after the
                // call is not missed.
                _regulaReader.OnProcessingFinished += onProcessingFinishedHandler;

                int res = _regulaReader.GetImages(); //Processing document(s).
                
                // The integer result is logged both raw and as its SDK error-code name. It is not
                // checked, so the outcome is decided only by the finished flag below.
                _logger.LogInformation("Regula: GetImages: [{GetImagesResult}/{GetImages}, SessionId: {SessionId}", res, (READERDEMO.eRPRM_ErrorCodes)res, _sessionId);
                // The return value of WaitOne is ignored; the Fineshed flag checked below decides
                // between success and timeout.
                waitHandler.WaitOne(_regulaProcessDocumentTimeout, true);
                // Unsubscribing stops a late finish of this scan from calling a handler whose wait
                // handle is disposed when the using block ends.
                _regulaReader.OnProcessingFinished -= onProcessingFinishedHandler;

                if (_lastScanResultSet.Fineshed)
                    return ProcessScannerResults(_lastScanResultSet);
                else
                {
                    _logger.LogError("Regula: Process document timeout!");
                    return null;
                }
            }
        }

        /// <summary>
        /// Logs the TransactionID of each device-info result with the session id. Any exception is
        /// logged and swallowed, so a failure here never stops a scan. It is called before the scan
        /// starts and again when processing finishes.
        /// </summary>
        private void GetDeviceInfo(string sessionId)
        {
            try
            {
                int count = _regulaReader.IsReaderResultTypeAvailable((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_DeviceInfo);
                for (int i = 0; i < count; i++)
                {
                    dynamic info = _regulaReader.CheckReaderResultJSON((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_DeviceInfo, i, 0);
                    dynamic json = RegulaReaderExtensions.ToJson(info);
                    // The null-conditional chain leaves tranId null when the JSON has no Info or
                    // TransactionID, rather than throwing.
                    string tranId = json["Info"]?["TransactionID"]?.GetValue<string>();
                    _logger.LogInformation("Regula: Get DeviceInfo: [{DeviceInfoIndex}/{DeviceInfoCount}] TransactionId: {TransactionId}, SessionId: {SessionId}", i, count, tranId, sessionId);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Regula: Get DeviceInfo, SessionId: {SessionId}", sessionId);
            }
        }

        /// <summary>
        /// Runs when the SDK reports that processing has finished. It reads each result type that
        /// the SDK reports as available and stores the parsed parts and saved file paths in
        /// _lastScanResultSet. Each parse step has its own try block, so one bad result leaves only
        /// its own property null.
        /// </summary>
        private void OnScannerProcessFinished()
        {
            GetDeviceInfo(_sessionId);
            _logger.LogInformation("Regula: OnScannerProcessFinished. SessionId: {0}", _sessionId);

            // get result and save result files
            _lastScanResultSet.Fineshed = true;
            // The session folder is created before any image is written, because every file name
            // built below points into it.
            string resultSessionPath = Path.Combine(_resultPath, _sessionId);
            if (!Directory.Exists(resultSessionPath))
                Directory.CreateDirectory(resultSessionPath);

            // Document positioning check result
            if (_regulaReader.IsReaderResultTypeAvailable((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_DocumentPosition) > 0)
            {
                dynamic documentPosition = _regulaReader.CheckReaderResultJSON((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_DocumentPosition, 0, 0);
                if (documentPosition != null)
                {
                    try
                    {
                        // The dynamic JSON string is deserialized into the position model. On
                        // failure the error is logged and Position stays null.
                        _lastScanResultSet.Position = JsonSerializer.Deserialize<DocumentPositionResult>(documentPosition);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "RPRM_ResultType_DocumentPosition");
                    }
                }
            }

            // documnet type result
            if (_regulaReader.IsReaderResultTypeAvailable((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_ChosenDocumentTypeCandidate) > 0)
            {
                try
                {
                    dynamic info = _regulaReader.CheckReaderResultJSON((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_ChosenDocumentTypeCandidate, 0, 0);
                    if (info != null)
                    {
                        _lastScanResultSet.Type = JsonSerializer.Deserialize<DocumentTypeCandidateResult>(info);
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "RPRM_ResultType_ChosenDocumentTypeCandidate");
                }
            }

            // text result
            if (_regulaReader.IsReaderResultTypeAvailable((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_Text) > 0)
            {
                try
                {
                    dynamic text = _regulaReader.CheckReaderResultJSON((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_Text, 0, 0);
                    if (text != null)
                    {
                        _lastScanResultSet.Text = JsonSerializer.Deserialize<DocumentTextResult>(text);
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "RPRM_ResultType_Text");
                }
            }

            // authenticitu result
            if (_regulaReader.IsReaderResultTypeAvailable((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_Authenticity) > 0)
            {
                try
                {
                    dynamic info = _regulaReader.CheckReaderResultJSON((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_Authenticity, 0, 0);
                    if (info != null)
                    {
                        _lastScanResultSet.Authenticity = JsonSerializer.Deserialize<DocumentAuthenticityResult>(info);
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "RPRM_ResultType_Authenticity");
                }
            }

            // photo result
            if (_regulaReader.IsReaderResultTypeAvailable((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_Graphics) > 0)
            {
                try
                {
                    dynamic info = _regulaReader.CheckReaderResultJSON((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_Graphics, 0, 0);

                    // Image bytes are fetched only when the graphics JSON lists a portrait field,
                    // so a document without a portrait is logged and leaves DocumentFacePhoto
                    // empty.
                    if (!string.IsNullOrEmpty(info))
                    {
                        dynamic json = RegulaReaderExtensions.ToJson(info);
                        if (GetGraphicFieldTypes((JsonNode)json).Contains((int)READERDEMO.eGraphicFieldType.gf_Portrait))
                        {
                            dynamic photo = _regulaReader.GetReaderGraphicsFileImageByFieldType((int)READERDEMO.eGraphicFieldType.gf_Portrait);

                            if (photo is not null)
                            {
                                // The portrait is written as a docPortraint_ file with a random
                                // name in the session folder, and that path is recorded for
                                // ProcessScannerResults.
                                string fileName = GetImageFileName("docPortraint");
                                File.WriteAllBytes(fileName, photo);
                                _lastScanResultSet.DocumentFacePhoto = fileName;
                            }
                            else
                            {
                                _logger.LogError("docPortrait is null!");
                            }
                        }
                        else
                        {
                            _logger.LogError("docPortrait is not present!");
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "RPRM_ResultType_Graphics");
                }
            }

            // Document images processed for authenticity checks.
            // 0: IR, 1: White, 2: UV
            int countImages = _regulaReader.IsReaderResultTypeAvailable((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_RawImage);
            // The number of raw images decides the naming. With one image it is saved as white.
            // With three, index 0 is ir, 1 is white and 2 is uv. Any index from 3 upward gets no
            // file name, so it is not written.
            if (countImages > 0)
            {
                for (int i = 0; i < countImages; i++)
                {
                    string fileName = string.Empty;
                    if (countImages == 1)
                    {
                        fileName = GetImageFileName("white");
                        _lastScanResultSet.DocumentImageWHITE = fileName;
                    }
                    else if (i == 0)
                    {
                        fileName = GetImageFileName("ir");
                        _lastScanResultSet.DocumentImageIR = fileName;
                    }
                    else if (i == 1)
                    {
                        fileName = GetImageFileName("white");
                        _lastScanResultSet.DocumentImageWHITE = fileName;
                    }
                    else if (i == 2)
                    {
                        fileName = GetImageFileName("uv");
                        _lastScanResultSet.DocumentImageUV = fileName;
                    }

                    // save files
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // Each image index is fetched separately from the SDK and written as a
                        // byte array to the path chosen above.
                        File.WriteAllBytes(fileName, (byte[])_regulaReader.GetReaderFileImage(i));
                    }
                }
            }
            else
            {
                _logger.LogError("IsReaderResultTypeAvailable total count 0!");
            }

            // RPRM_ResultType_GraphicPortrait faces
            if (_regulaReader.IsReaderResultTypeAvailable((int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_GraphicPortrait) > 0)
            {
                // The SDK's own portrait file is copied into the session folder as face.jpg,
                // replacing the one that an earlier scan under the same session id left.
                string file = Path.Combine((string)_regulaReader.CurrentResultsFolder, "face_image.jpg");
                // Only copied when the SDK has written the file into its current results folder.
                // Otherwise LiveFacePhoto stays unset.
                if (File.Exists(file))
                {
                    string newFilePath = Path.Combine(resultSessionPath, "face.jpg");
                    File.Copy(file, newFilePath, true);
                    _lastScanResultSet.LiveFacePhoto = newFilePath;
                }
            }
        }

        /// <summary>
        /// Maps an optical notification code to its SDK enum name for a debug log line; a code
        /// outside the enum gives a null name.
        /// </summary>
        private void _regulaReader_OnNotificationOptical(int ACode, int AValue)
        {
            string eMessage = Enum.GetName(typeof(READERDEMO.eRPRM_NotificationCodes), ACode);
            _logger.LogDebug("_regulaReader_OnNotificationOptical: ACode={0} ({1}) AValue={2}", ACode, eMessage, AValue);
        }

        /// <summary>
        /// Maps a result-type code to its SDK enum name for a debug log line; an unknown code logs
        /// a null name.
        /// </summary>
        private void _regulaReader_OnResultReady(int AType)
        {
            string resultType = Enum.GetName(typeof(READERDEMO.eRPRM_ResultType), AType);
            _logger.LogDebug("_regulaReader_OnResultReady: AType={0} ({1})", AType, resultType);
        }

        /// <summary>
        /// Maps the result set into the kiosk's document model. Each image path that was saved
        /// becomes a CreateFileResult tagged with the current session, and each missing path is
        /// logged instead.
        /// </summary>
        private ScanerDocument ProcessScannerResults(RegulaDocumentResultSet scannerResult)
        {
            ScanerDocument scanResult = new ScanerDocument();

            // Runs even when no authenticity result arrived; DullPaperCheck treats that case as
            // passed.
            scanResult.DullPaperCheckResult = DullPaperCheck(scannerResult.Authenticity);

            if (scannerResult.Type != null)
                scanResult.DocumentType = ParseDocumentType(scannerResult.Type);
            else
                _logger.LogInformation("result.DocumentType is null!");

            if (scannerResult.Text != null)
                scanResult.Document = ParseDocumentText(scannerResult.Text);
            else
                _logger.LogInformation("scanner result.text is null!");

            // The document name is copied from the chosen type candidate and becomes null when no
            // candidate was parsed.
            scanResult.Document.DocumentName = scannerResult.Type?.OneCandidate?.DocumentName;

            // documnet portrait
            if (!string.IsNullOrEmpty(scannerResult.DocumentFacePhoto))
            {
                scanResult.Document.DocumentFacePhoto = GetFileResult(scannerResult.DocumentFacePhoto);
            }
            else
            {
                _logger.LogInformation("DocumentFacePhoto is null!");
            }

            // document images in IR, White, UV lights
            if (!string.IsNullOrEmpty(scannerResult.DocumentImageIR))
            {
                scanResult.Document.ScanPageIR = GetFileResult(scannerResult.DocumentImageIR);
            }
            else
            {
                _logger.LogInformation("DocumentImageIR is null!");
            }

            if (!string.IsNullOrEmpty(scannerResult.DocumentImageWHITE))
            {
                scanResult.Document.ScanPageWite = GetFileResult(scannerResult.DocumentImageWHITE);
            }
            else
            {
                _logger.LogInformation("DocumentImageWHITE is null!");
            }

            if (!string.IsNullOrEmpty(scannerResult.DocumentImageUV))
            {
                scanResult.Document.ScanPageUV = GetFileResult(scannerResult.DocumentImageUV);
            }
            else
            {
                _logger.LogInformation("DocumentImageUV is null!");
            }

            return scanResult;
        }

        /// <summary>
        /// Classifies by the ICAO code of the chosen candidate. For example, "RUS" gives the
        /// domestic-passport label, "BLR" the Belarus label, and any other code such as "DEU" gives
        /// "Foreign passport". A missing candidate or code list gives "Undefined".
        /// </summary>
        private string ParseDocumentType(DocumentTypeCandidateResult type)
        {
            if (type is not null && type.OneCandidate is not null && type.OneCandidate.FDSIDList is not null)
            {
                if (type.OneCandidate.FDSIDList.ICAOCode == "RUS")
                    return "Russian domestic passport";
                else if (type.OneCandidate.FDSIDList.ICAOCode == "BLR")
                    return "Belarus passport";
                else
                    return "Foreign passport";
            }
            else
            {
                return "Undefined";
            }
        }

        /// <summary>
        /// Reads the listed fields by their SDK field names, for example DocumentNumber from
        /// "Booklet Number". Dates are parsed with the document's own date format, or dd.MM.yyyy
        /// when the result gives none.
        /// </summary>
        private ScanerDocument.DocumentFileds ParseDocumentText(DocumentTextResult text)
        {
            if (text is null) return null;

            ScanerDocument.DocumentFileds doc = new ScanerDocument.DocumentFileds();

            string dateFormat = text.Text.DateFormat ?? "dd.MM.yyyy";

            doc.DocumentSeries = GetFieldStringValue(text.Text.FieldList, "Document Series");
            doc.DocumentNumber = GetFieldStringValue(text.Text.FieldList, "Booklet Number");
            doc.Authority = GetFieldStringValue(text.Text.FieldList, "Authority");
            doc.AuthorityCode = GetFieldStringValue(text.Text.FieldList, "Authority Code");
            doc.DateOfIssue = GetFieldDateValue(text.Text.FieldList, "Date of Issue", dateFormat);
            doc.IssuingStateCode = GetFieldStringValue(text.Text.FieldList, "Issuing State Name");
            doc.GivenNames = GetFieldStringValue(text.Text.FieldList, "Given Names");
            doc.Surname = GetFieldStringValue(text.Text.FieldList, "Surname");
            doc.FathersName = GetFieldStringValue(text.Text.FieldList, "Fathers Name");
            doc.Sex = GetFieldStringValue(text.Text.FieldList, "Sex");
            doc.DateOfBirth = GetFieldDateValue(text.Text.FieldList, "Date of Birth", dateFormat);
            doc.PlaceOfBirth = GetFieldStringValue(text.Text.FieldList, "Place of Birth");
            doc.NationalityCode = GetFieldStringValue(text.Text.FieldList, "Nationality Code");

            return doc;
        }

        /// <summary>
        /// Prefers the entry whose language is Russian and otherwise takes the first entry with
        /// that name, so a field present in several languages gives its Russian value. It returns
        /// null when no entry has the name.
        /// </summary>
        private string? GetFieldStringValue(Fieldlist[] fields, string fieldName)
        {
            Fieldlist? field = fields.FirstOrDefault(n => n.FieldName == fieldName && n.LcidName == "Russian");
            if (field is null)
            {
                field = fields.FirstOrDefault(n => n.FieldName == fieldName);
            }

            return field?.Value;
        }

        /// <summary>
        /// Returns DateOnly.MinValue when the field is missing or does not match the format
        /// exactly. For example, a slash-separated value read with dd.MM.yyyy fails to parse, and
        /// the out value stays at MinValue.
        /// </summary>
        private DateOnly GetFieldDateValue(Fieldlist[] fields, string fieldName, string dateFormat)
        {
            DateOnly date = DateOnly.MinValue;
            var value = GetFieldStringValue(fields, fieldName);
            if (value != null)
            {
                DateOnly.TryParseExact(value, dateFormat, out date);
            }

            return date;
        }

        /// <summary>
        /// Returns true when there is no authenticity list, when no check of type 1 exists, or when
        /// that check's Result is 1. It also returns true when any of that check's sub-results is
        /// below 100000. For example, a type-1 check with Result 0 and a single sub-result of
        /// 150000 returns false.
        /// </summary>
        private bool DullPaperCheck(DocumentAuthenticityResult? auth)
        {
            if (auth == null || auth.AuthenticityCheckList == null || auth.AuthenticityCheckList.List == null)
            {
                _logger.LogInformation("This device isn't support dull paper check");
                return true;
            }

            if (auth.AuthenticityCheckList.Count == 0 || !auth.AuthenticityCheckList.List.Any(x => x.Type == 1))
            {
                _logger.LogInformation("Skipping dull paper check");
                return true;
            }

            // Only the first type-1 check is examined, even if the list holds several.
            var dullPaperCheck = auth.AuthenticityCheckList.List.FirstOrDefault(x => x.Type == 1);

            if (dullPaperCheck is not null)
            {
                if (dullPaperCheck.Result == 1)
                {
                    return true;
                }
            }

            if (dullPaperCheck?.List is not null)
            {
                if (dullPaperCheck.List.Any(x => x.Result < 100000))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a path in the current session folder: the prefix, an underscore and an
        /// eight-character random name with its extension changed to .jpg. For example,
        /// GetImageFileName("ir") gives a name shaped like ir_xxxxxxxx.jpg.
        /// </summary>
        private string GetImageFileName(string prefix)
        {
            string filename = prefix + "_" + Path.ChangeExtension(Path.GetRandomFileName(), ".jpg");
            return Path.Combine(_resultPath, _sessionId, filename);
        }

        /// <summary>
        /// Uses _sessionId at call time, so results are tagged with the session of the scan that is
        /// in progress.
        /// </summary>
        private CreateFileResult GetFileResult(string fullPath)
        {
            return new CreateFileResult()
            {
                LocalPath = fullPath,
                FileName = Path.GetFileName(fullPath),
                SessionId = _sessionId,
            };
        }

        /// <summary>
        /// Collects the distinct FieldType values from DocGraphicsInfo.pArrayFields, skipping
        /// entries without one. A missing node anywhere along that path gives an empty array
        /// instead of null.
        /// </summary>
        internal static IReadOnlyCollection<int> GetGraphicFieldTypes(JsonNode json)
        {
            return json?["DocGraphicsInfo"]?["pArrayFields"]?.AsArray()
                .Select(field => field?["FieldType"]?.GetValue<int>())
                .Where(fieldType => fieldType.HasValue)
                .Select(fieldType => fieldType.Value)
                .Distinct()
                .ToArray() ?? Array.Empty<int>();
        }
    }
}
