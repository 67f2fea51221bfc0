/*
 * Exposes scanner connect, disconnect and scan over HTTP. Connect and disconnect return the device
 * status as a string in ScannerStatusResult. Scan returns the scanned document for a session.
 * Action routes start with "/", so they ignore the [controller] prefix.
 */
using MelriNex.Kiosk.Backend.Models;
using MelriNex.Kiosk.Hw;
using MelriNex.Kiosk.Hw.Models;
using Microsoft.AspNetCore.Mvc;

namespace MelriNex.Kiosk.Backend.Controllers;

[ApiController]
[Route("[controller]")]
public class ScannerController : ControllerBase
{
    private readonly IScannerDevice _scanner;
    private readonly ILogger<ScannerController> _logger;

    public ScannerController(IScannerDevice scanner, ILogger<ScannerController> logger)
    {
        _scanner = scanner;
        _logger = logger;
    }


    [HttpPost("/connect")]
    public ActionResult<ScannerStatusResult> Connect()
    {
        var status = _scanner.Connect();

        // The device status is converted with ToStringValue before it is returned.
        return Ok(new ScannerStatusResult() {
            Status = status.ToStringValue()
        });
    }

    [HttpPost("/disconnect")]
    public ActionResult<ScannerStatusResult> Disconnect()
    {
        var status = _scanner.Disconnect();

        return Ok(new ScannerStatusResult() {
            Status = status.ToStringValue()
        });
    }


    [HttpPost("/scan/{sessionId}")]
    public ActionResult<ScanerDocument> Scan(string sessionId)
    {
        var sessionResult = _scanner.Scan(sessionId);
        // A null result from the device is the only case that maps to status 500.
        if (sessionResult is not null) {
            return Ok(sessionResult);
        }

        return StatusCode(500);
    }
}
