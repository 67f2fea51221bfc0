namespace MelriNex.Kiosk.Hw.Regula.Models;

/// <summary>
/// What one scan gave: the parsed results and the paths of the pictures saved for the session.
/// </summary>
public class RegulaDocumentResultSet
{
    public bool Fineshed { get; set; }
    public DocumentPositionResult? Position { get; set; }
    public DocumentTypeCandidateResult? Type { get; set; }
    public DocumentTextResult? Text { get; set; }
    public DocumentAuthenticityResult? Authenticity { get; set; }
    public string? DocumentFacePhoto { get; set; }
    public string? DocumentImageIR { get; set; }
    public string? DocumentImageWHITE { get; set; }
    public string? DocumentImageUV { get; set; }
    public string? LiveFacePhoto { get; set; }
}
