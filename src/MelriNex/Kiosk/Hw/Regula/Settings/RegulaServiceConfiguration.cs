/*
 * Plain settable records group the settings for a document-reading service by area: general
 * behaviour, result saving, device, RFID and live checks. They hold data only, with no logic.
 * Defaults come from property initializers, so a freshly constructed instance is usable before any
 * values are bound.
 */
namespace MelriNex.Kiosk.Hw.Regula.Settings;

/// <summary>
/// As records, instances compare by value across every property, nested option objects included,
/// yet stay mutable after construction.
/// </summary>
public record RegulaServiceConfiguration
{
    public int ProcessDocumentTimeout { get; set; }
    public bool ShowInBackground { get; set; } = true;
    
    /// <summary>
    /// General and Results have no initializer, so they stay null until assigned.
    /// </summary>
    public RegulaGeneralOptions General { get; set; }
    public RegulaResultOptions Results { get; set; }
    public RegulaDeviceOptions Device { get; set; }
    public RegulaRfid Rfid { get; set; }
    public RegulaLive Live { get; set; }
}

public record RegulaGeneralOptions
{
    public bool DoReaderLogging { get; set; } = true;
    public bool SendErrorMessages { get; set; }
    public bool CheckForUpdates { get; set; }
    public bool AllowSilentDBUpdate { get; set; }
    public bool AllowOptionsChanging { get; set; }
    public bool AllowWindowClosing { get; set; }
    public bool ShowTrayIcon { get; set; }
    public bool MinimizeOnRun { get; set; }
    public bool HideMinimized { get; set; }
    public bool Sound { get; set; }
    public int ClearResultPeriod { get; set; }
}

public record RegulaResultOptions
{
    public bool CreateListOfScans { get; set; }
    public bool ClearListOnStart { get; set; }
    public bool SaveImages { get; set; }
    public bool SaveOnlyIncorectScans { get; set; }
    public bool GroupResultsByStatus { get; set; }
    public bool AsyncResultsSaving { get; set; }
    public bool ResultsInTxtFormat { get; set; }
    public bool SaveRecentResults { get; set; }
    public bool SaveSeparatePhotos { get; set; }
    public bool ShowResultLed { get; set; }
    /// <summary>
    /// Both folders default to the same path, so results and recent results share one location
    /// unless either is changed.
    /// </summary>
    public string ResultFolder { get; set; } = @"C:\RD\";
    public string RecentResultFolder { get; set; } = @"C:\RD\";
    public bool ResultsInJson { get; set; }
    public bool ImagesInJson { get; set; }
    public bool ResultsInXml { get; set; }
    public bool ImagesInXml { get; set; }
    public bool BSTR03135Results { get; set; }
    /// <summary>
    /// The default value keeps the leading dot, as in ".jpg".
    /// </summary>
    public string GraphicFormat { get; set; } = ".jpg";
    public int CompressionRatio { get; set; } = 2;
    public string MRZResultsFilename { get; set; } = "MRZ";
    public string MRZPhotoFilename { get; set; } = "MRZ_photo";
    public string MRZTextResultsFilename { get; set; } = "MRZ_text";
    public bool Encription { get; set; }
    public string EncriptionPassword { get; set; } = "";
}
