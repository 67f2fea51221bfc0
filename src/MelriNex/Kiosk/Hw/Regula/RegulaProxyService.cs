/*
 * Forwards every scanner call to one of two injected implementations, picked once when the proxy
 * is constructed.
 */
using MelriNex.Kiosk.Hw.Models;
using MelriNex.Kiosk.Hw.Regula.Configuration;
using Microsoft.Extensions.Options;

namespace MelriNex.Kiosk.Hw.Regula
{
    /// <summary>
    /// This Service contains the original dependencyservice for production environment and the development interface for development environment.
    /// </summary>
    public class RegulaProxyService : IScannerDevice
    {
        private readonly IScannerDevice _service;
        public RegulaProxyService(IOptionsMonitor<RegulaDevelopmentConfiguration> options, IScannerDevice service, IScannerDevice serviceDevelopment)
        {
            // IsDevelopment is read only here, so a changed setting affects only proxies created
            // afterwards; both implementations must be supplied even though one goes unused.
            this._service = options.CurrentValue.IsDevelopment ? serviceDevelopment : service;
        }

        public ScannerStatus Connect() => _service.Connect();

        public ScannerStatus Disconnect() => _service.Disconnect();

        public bool ProcessServiceDiagnostic() => _service.ProcessServiceDiagnostic();

        public ScanerDocument Scan(string sessionId) => _service.Scan(sessionId);
    }
}
