/*
 * Holds a scanner status, a diagnostic flag, a document and five URIs in one mutable record.
 */
using System;
using MelriNex.Kiosk.Hw.Models;

namespace MelriNex.Kiosk.Hw.Regula.Configuration;

/// <summary>
/// Record equality compares all seven properties, each with its own type's Equals.
/// </summary>
public record RegulaDevelopmentOption
{
    public ScannerStatus Status { get; set; }
    public bool ProcessServiceDiagnostic { get; set; }
    public ScanerDocument ScannerDocument { get; set; }
    public Uri ScanPageWiteUrl { get; set; }
    public Uri ScanPageIRUrl { get; set; }
    public Uri ScanPageUVUrl { get; set; }
    public Uri DocumentFacePhotoUrl { get; set; }
}
