/*
 * Development camera settings: a mode switch and named canned options, of which GetOption returns
 * the one named by SelectOption.
 */
namespace MelriNex.Kiosk.Hw.Findface.Configuration;

public class FaceCameraDevelopmentConfiguration
{
    public bool IsDevelopment { get; set; }
    public string SelectOption { get; set; }
    public Dictionary<string, FaceCameraDevelopmentOption> Options { get; set; } = new();

    public FaceCameraDevelopmentOption GetOption()
    {
        if (string.IsNullOrEmpty(SelectOption) || !Options.TryGetValue(SelectOption, out var option))
        {
            // An unset or unknown name falls back to the first entry; with no entries, First
            // throws.
            return Options.First().Value;
        }

        return option;
    }
}

public record FaceCameraDevelopmentOption
{
    public double Compare { get; set; }
    public required Uri LiveCaptureUrl { get; set; }
    public bool ProcessServiceDiagnostic { get; set; }
}
