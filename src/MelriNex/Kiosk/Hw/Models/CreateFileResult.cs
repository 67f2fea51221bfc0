/*
 * Result of creating a file, with name and local path defaulting to empty and an optional session
 * identifier.
 */
namespace MelriNex.Kiosk.Hw.Models;

public class CreateFileResult
{
    public string FileName { get; set; } = string.Empty;

    public string LocalPath { get; set; } = string.Empty;

    public string? SessionId { get; set; }
}
