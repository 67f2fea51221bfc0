namespace MelriNex.Kiosk.Hw.Regula.Models;

public class DocumentTextResult : ResultBase
{
    public DocumentText Text { get; set; } = new();
}

public class DocumentText
{
    /// <summary>
    /// Null when the reader gives no format for the document's dates.
    /// </summary>
    public string? DateFormat { get; set; }
    public Fieldlist[] FieldList { get; set; } = [];
}

public class Fieldlist
{
    public string? FieldName { get; set; }
    public string? LcidName { get; set; }
    public string? Value { get; set; }
}
