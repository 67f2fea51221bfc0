/*
 * Adds no members of its own to ResultBase.
 */
namespace MelriNex.Kiosk.Hw.Regula.Models;

public class DocumentPositionResult : ResultBase
{
}
