/*
 * Holds scanner option flags as mutable records: RegulaDeviceOptions carries processing and
 * light-source switches plus three integer settings, and nests a RegulaDeviceAuthenticity record
 * of per-check flags. Two instances compare equal when all their property values match, and the
 * nested Authenticity is compared by its own record equality.
 */
namespace MelriNex.Kiosk.Hw.Regula.Settings;

public record RegulaDeviceOptions
{
    public bool AutoConnect { get; set; }
    public bool DocumentVideoDetection { get; set; }
    public bool AutoScan { get; set; }
    public bool QuickBoardingPass { get; set; }
    public bool QuickMRZ { get; set; }
    public bool MultipageProcessing { get; set; }
    public bool RotateResultImages { get; set; }
    public bool DetectAnyDocumentFormat { get; set; }
    public bool SmartUV { get; set; }
    public bool GlareCompensation { get; set; }
    /// <summary>
    /// These three integers start at 6, 1 and 1; every bool property in both records starts false
    /// unless assigned.
    /// </summary>
    public int UVExposition { get; set; } = 6;
    public int UVVideoMode { get; set; } = 1;
    public int UVVideoChipFrequencyDivider { get; set; } = 1;
    public bool ReceiveImages { get; set; }
    public bool ReceiceAllScannedImages { get; set; }
    public bool DocumentLocating { get; set; }
    public bool DocumentTypeRecognition { get; set; }
    public bool MRZ { get; set; }
    public bool GraphicFields { get; set; }
    public bool VisualZoneOCR { get; set; }
    public bool Barcode { get; set; }
    public bool TextAnalysis { get; set; }
    /// <summary>
    /// Starts as null despite the non-nullable type, because the null-forgiving initializer only
    /// silences the compiler warning; reading its members before something assigns it throws
    /// NullReferenceException.
    /// </summary>
    public RegulaDeviceAuthenticity Authenticity { get; set; } = null!;
    public bool White { get; set; }
    public bool IR { get; set; }
    public bool UV { get; set; }
}

public record RegulaDeviceAuthenticity
{
    public bool UVDullPaperCheck { get; set; }
    public bool IRB900ink { get; set; }
    public bool ImagePatterns { get; set; }
    public bool RetrorectiveProtection { get; set; }
    public bool UVSecurityFibers { get; set; }
    public bool IRTransparency { get; set; }
    public bool SecurityText { get; set; }
    public bool IPI { get; set; }
    public bool PhotoEmbeddingType { get; set; }
    public bool Holograms { get; set; }
    public bool PhotoArea { get; set; }
    public bool UVBackgroundComparison { get; set; }
    public bool ComparisonOfProtaits { get; set; }
    public bool BarcodePhomatCheck { get; set; }
}
