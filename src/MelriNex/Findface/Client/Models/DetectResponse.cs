/*
 * Newtonsoft.Json shapes for the detect reply: an orientation value and an objects block holding
 * an array of faces, each with an id, a pixel box, a detection score, a low-quality flag and
 * features. Features declares no members, so anything the reply puts there is dropped when read.
 */
using Newtonsoft.Json;

namespace MelriNex.Findface.Client.Models;

public record DetectResponse
{
    [JsonProperty(PropertyName = "orientation")]
    public int orientation { get; set; }

    [JsonProperty(PropertyName = "objects")]
    public DetectObjects objects { get; set; }
}

public class DetectObjects
{
    [JsonProperty(PropertyName = "face")]
    public DetectFace[] face { get; set; }
}

public class DetectFace
{
    /// <summary>
    /// FaceCameraService passes this id to ValidationDetect; it may be null.
    /// </summary>
    [JsonProperty(PropertyName = "id")]
    public string? id { get; set; }

    [JsonProperty(PropertyName = "bbox")]
    public Bbox bbox { get; set; }

    [JsonProperty(PropertyName = "detection_score")]
    public float detection_score { get; set; }

    [JsonProperty(PropertyName = "low_quality")]
    public bool low_quality { get; set; }

    [JsonProperty(PropertyName = "features")]
    public Features features { get; set; }
}

public class Bbox
{
    [JsonProperty(PropertyName = "left")]
    public int left { get; set; }

    [JsonProperty(PropertyName = "top")]
    public int top { get; set; }

    [JsonProperty(PropertyName = "right")]
    public int right { get; set; }

    [JsonProperty(PropertyName = "bottom")]
    public int bottom { get; set; }
}

public class Features
{
}
