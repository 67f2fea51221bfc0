// Stand-in for the document reader device and its SDK: one device, ready while connected, that reads
// the document lying on it from RegulaReaderOptions.DocumentFolder (see README.md beside this file).
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace READERDEMO;

public class RegulaReader
{
    private readonly ILogger _logger;
    private readonly IOptions<RegulaReaderOptions> _options;
    private readonly Dictionary<int, List<string>> _results = new();
    private readonly List<byte[]> _pages = new();
    private readonly Dictionary<int, byte[]> _fields = new();
    private string? _resultsFolder;

    public RegulaReader(ILoggerFactory loggerFactory, IOptions<RegulaReaderOptions> options)
    {
        _logger = loggerFactory.CreateLogger<RegulaReader>();
        _options = options;
    }

    public event IRegulaReaderEvents_OnProcessingFinishedEventHandler? OnProcessingFinished;

    public bool Connected { get; private set; }
    /// <summary>
    /// Always one device here, connected or not; the SDK counts the readers actually attached.
    /// </summary>
    public int AvailableDevicesCount => 1;
    public bool IsDeviceReady => Connected;
    public string? CurrentResultsFolder => _resultsFolder;

    public void Connect() => Connected = true;

    public void Disconnect() => Connected = false;

    /// <summary>
    /// The stand-in keeps no device defaults: its settings are only stored.
    /// </summary>
    public void SetDefaultOptions()
    {
    }

    public void ClearResults()
    {
        _results.Clear();
        _pages.Clear();
        _fields.Clear();
        _resultsFolder = null;
    }

    /// <summary>
    /// Reads the document folder: every *.json file is a result of its "result_type", page_N images
    /// are the raw pages in order, field_N images the graphic fields of type N, and face_image.jpg the
    /// portrait result. A missing or empty folder gives no results.
    /// </summary>
    public int GetImages()
    {
        ClearResults();
        string folder = _options.Value.DocumentFolder;
        if (Directory.Exists(folder))
        {
            foreach (string file in Directory.GetFiles(folder).Order(StringComparer.Ordinal))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (Path.GetExtension(file) == ".json")
                {
                    string json = File.ReadAllText(file);
                    int type = JsonNode.Parse(json)!["result_type"]!.GetValue<int>();
                    if (!_results.TryGetValue(type, out var list))
                        _results[type] = list = new List<string>();
                    list.Add(json);
                }
                else if (name.StartsWith("page_"))
                    _pages.Add(File.ReadAllBytes(file));
                else if (name.StartsWith("field_") && int.TryParse(name["field_".Length..], out int fieldType))
                    _fields[fieldType] = File.ReadAllBytes(file);
            }
            _resultsFolder = folder;
        }
        _logger.LogInformation("READERDEMO: read {Results} results and {Pages} pages from {Folder}", _results.Values.Sum(x => x.Count), _pages.Count, folder);

        OnProcessingFinished?.Invoke();
        // The no-error code comes back even when the folder is missing; the SDK's call reports its
        // failures in the returned code.
        return (int)eRPRM_ErrorCodes.RPRM_Error_NoError;
    }

    public int IsReaderResultTypeAvailable(int resultType) => (eRPRM_ResultType)resultType switch
    {
        eRPRM_ResultType.RPRM_ResultType_RawImage => _pages.Count,
        eRPRM_ResultType.RPRM_ResultType_GraphicPortrait => _resultsFolder != null && File.Exists(Path.Combine(_resultsFolder, "face_image.jpg")) ? 1 : 0,
        _ => _results.TryGetValue(resultType, out var list) ? list.Count : 0
    };

    public string? CheckReaderResultJSON(int resultType, int index, int output)
    {
        return _results.TryGetValue(resultType, out var list) && index < list.Count ? list[index] : null;
    }

    public byte[]? GetReaderFileImage(int index) => index < _pages.Count ? _pages[index] : null;

    public byte[]? GetReaderGraphicsFileImageByFieldType(int fieldType) => _fields.GetValueOrDefault(fieldType);

    public bool InBackground { get; set; }
    public bool DoReaderLog { get; set; }
    public bool DoSendErrorReports { get; set; }
    public bool DoCheckUpdates { get; set; }
    public bool DoSilentDBUpdate { get; set; }
    public bool OptionsEnabled { get; set; }
    public bool AllowWindowClosing { get; set; }
    public bool ShowTrayIcon { get; set; }
    public bool MinimizeOnRun { get; set; }
    public bool DoHideMinimized { get; set; }
    public bool DoSound { get; set; }
    public int ClearPeriod { get; set; }
    public bool DoRFIDLog { get; set; }
    public bool DoRFIDDriverLog { get; set; }
    public bool DoShowErrorMessages { get; set; }
    public bool DoShowWarningsAsErrors { get; set; }

    public bool MakeScannedList { get; set; }
    public bool ClearListOnStartAndConnect { get; set; }
    public bool SaveImages { get; set; }
    public bool SaveOnlyIncorrectScans { get; set; }
    public bool GroupResultsByStatus { get; set; }
    public bool AsyncResultsSaving { get; set; }
    public bool RecentResults { get; set; }
    public bool SeparatePhotos { get; set; }
    public bool ShowResultLED { get; set; }
    public string? ResultsFolder { get; set; }
    public string? RecentResultsFolder { get; set; }
    public bool JSONResults { get; set; }
    public bool JSONImageResults { get; set; }
    public bool XMLResults { get; set; }
    public bool XMLImageResults { get; set; }
    public bool BSITR03135Results { get; set; }
    public string? SavingFormatExtension { get; set; }
    public int CompressionRatio { get; set; }
    public string? MRZFileName { get; set; }
    public string? PhotoFileName { get; set; }
    public string? TextResultsFileName { get; set; }
    public bool EncryptResults { get; set; }
    public string? EncryptionPassword { get; set; }

    public bool AutoConnect { get; set; }
    public bool UseVideodetection { get; set; }
    public bool AutoScan { get; set; }
    public bool QuickBoardingPassProcessing { get; set; }
    public bool QuickMRZProcessing { get; set; }
    public bool MultiPageProcessing { get; set; }
    public bool RotateResultImages { get; set; }
    public bool DetectAnyDocFormat { get; set; }
    public bool SmartUV { get; set; }
    public bool GlareCompensation { get; set; }
    public int UVExp { get; set; }
    public int VideoMode { get; set; }
    public int FrequencyDivider { get; set; }
    public bool DoReceiveImages { get; set; }
    public bool DoReceiveAllScannedImages { get; set; }
    public bool DoLocateDocument { get; set; }
    public bool DoDocumentType { get; set; }
    public bool DoMRZOCR { get; set; }
    public bool DoGraphics { get; set; }
    public bool DoVisualOCR { get; set; }
    public bool DoBARCODE { get; set; }
    public bool DoOCRAnalize { get; set; }
    public int DoAuthenticity { get; set; }
    public bool DoRFID { get; set; }
    public bool RFIDUseEmbeddedPKD { get; set; }

    public bool DoLiveFaceComparison { get; set; }
    public bool AutoLiveCaptureOnScan { get; set; }
    public bool DoLiveFaceCaptureInParallel { get; set; }
    public bool LiveCameraShowWindow { get; set; }
    public int LiveCameraSource { get; set; }
    public int LiveCameraIndex { get; set; }
    public string? LiveCameraUrl { get; set; }
    public string? LiveCameraResolution { get; set; }
    public int LiveCameraRotation { get; set; }
    public bool LiveCameraDepth { get; set; }
    public bool LiveCameraSaveFaces { get; set; }
    public bool LiveCameraSaveVideo { get; set; }
    public int LiveCameraVideoQuality { get; set; }
    public int LiveCameraFaceWidthThreshold { get; set; }
    public int LiveCameraTimeout { get; set; }
}
