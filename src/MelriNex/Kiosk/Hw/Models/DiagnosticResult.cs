/*
 * Gathers named log entries under one check name, each marked success or error. The check counts
 * as successful unless any entry is an error, so an empty log also counts as success.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelriNex.Kiosk.Hw.Models;

public class DiagnosticResult
{
    public enum Results
    {
        Success = 0,
        Error = -1
    }

    public string Name { get; set; }

    /// <summary>
    /// Recomputed from the current Logs on every read, so adding a single error entry makes it
    /// false.
    /// </summary>
    public bool IsSuccess => !Logs.Any(x => x.Result == Results.Error);

    public List<Log> Logs { get; set; }

    public DiagnosticResult(string name)
    {
        Name = name;
        Logs = new List<DiagnosticResult.Log>();
    }

    public void AddSuccess(string name, string? message = null)
    {
        var result = new Log(name, Results.Success);
        // A null or empty message is not stored, so the entry's Message stays null.
        if (!string.IsNullOrEmpty(message))
        {
            result.Message = message;
        }

        Logs.Add(result);
    }

    public void AddError(string name, string message)
    {
        var result = new Log(name, Results.Error, message);
        Logs.Add(result);
    }

    public class Log
    {
        public string Name { get; set; }
        public Results Result { get; set; }
        public string? Message { get; set; }

        public Log(string name, Results result)
        {
            Name = name;
            Result = result;
        }

        public Log(string name, Results result, string message)
        {
            Name = name;
            Result = result;
            Message = message;
        }
    }
}
