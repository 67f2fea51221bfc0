/*
 * Exception that carries only a message, which it passes to the base Exception.
 */
using System;

namespace MelriNex.Kiosk.Hw.Models;

public class HardwareException : Exception
{
    public HardwareException(string message) : base(message)
    {
    }
}
