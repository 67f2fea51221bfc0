/*
 * Newtonsoft.Json shape for the verify reply, holding a single confidence score.
 */
using Newtonsoft.Json;

namespace MelriNex.Findface.Client.Models;
public class VerifyResponse
{
    [JsonProperty(PropertyName = "confidence")]
    public double confidence { get; set; }
}
