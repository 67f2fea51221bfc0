using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Turns a loosely typed value into a JsonNode; a null input yields null rather than a JSON null
/// node.
/// </summary>
public static class RegulaReaderExtensions
{
    public static JsonNode ToJson(object value)
    {
        // Null check
        if (value == null)
            return null;

        // ja bereits JsonNode
        if (value is JsonNode node)
            return node;

        // ja JsonElement
        if (value is JsonElement element)
            return JsonNode.Parse(element.GetRawText());

        // ja string
        if (value is string jsonString)
        {
            // A string that parses as JSON becomes that structure, so "42" turns into a number
            // node and anything unparsable stays plain text.
            try
            {
                return JsonNode.Parse(jsonString);
            }
            catch
            {
                // Fallback → als einfacher String
                return JsonValue.Create(jsonString);
            }
        }

        // alles andere serialisieren
        return JsonSerializer.SerializeToNode(value);
    }
}
