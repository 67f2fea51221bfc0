/*
 * Holds authenticity checks as nested lists: each check has a type, a result code and per-item
 * result codes, and any list may be null.
 */
namespace MelriNex.Kiosk.Hw.Regula.Models;

public class DocumentAuthenticityResult : ResultBase
{
    public AuthenticityCheckList? AuthenticityCheckList { get; set; }
}

public class AuthenticityCheckList
{
    public int Count { get; set; }
    public AuthenticityCheck[]? List { get; set; }
}

public class AuthenticityCheck
{
    public int Type { get; set; }
    public int Result { get; set; }
    public AuthenticityCheckItem[]? List { get; set; }
}

public class AuthenticityCheckItem
{
    public int Result { get; set; }
}
