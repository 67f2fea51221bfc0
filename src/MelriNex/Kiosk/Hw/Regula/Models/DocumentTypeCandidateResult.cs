/*
 * Holds a document type candidate with its name and ICAO code, each null when its object is
 * absent.
 */
namespace MelriNex.Kiosk.Hw.Regula.Models;

public class DocumentTypeCandidateResult : ResultBase
{
    public DocumentTypeCandidate? OneCandidate { get; set; }
}

public class DocumentTypeCandidate
{
    public string? DocumentName { get; set; }
    public DocumentFdsidList? FDSIDList { get; set; }
}

public class DocumentFdsidList
{
    public string? ICAOCode { get; set; }
}
