/*
 * Abstract base for System.Text.Json result models; nullable properties stay null when their
 * snake_case JSON field is absent.
 */
using System.Text.Json.Serialization;

namespace MelriNex.Kiosk.Hw.Regula.Models;

public abstract class ResultBase
{
    [JsonPropertyName("result_type")]
    public int? ResultType { get; set; }

    [JsonPropertyName("light")]
    public int? Light { get; set; }

    [JsonPropertyName("buf_length")]
    public int? BufLength { get; set; }

    [JsonPropertyName("list_idx")]
    public int? ListIdx { get; set; }

    [JsonPropertyName("page_idx")]
    public int? PageIdx { get; set; }

    /// <summary>
    /// Bound to the capitalized "Info" key rather than a snake_case name.
    /// </summary>
    [JsonPropertyName("Info")]
    public DeviceInfo DeviceInfo { get; set; }
}
