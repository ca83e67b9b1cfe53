/*
 * Exposes diagnostics through IDiagnosticService by forwarding to DiagnosticManager: one call
 * returns the connections found by duplicate-group analysis, the other builds a report with a null
 * argument.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class DiagnosticService : IDiagnosticService
    {
        public string ServiceName => nameof(ActionService);

        public IEnumerable<Connection> AnalyseDuplicateGroups()
        {
            return DiagnosticManager.AnalyseDuplicateGroups();
        }

        public string CreateDiagnosticReport()
        {
            return DiagnosticManager.CreateDiagnosticReport(null);
        }
    }
}
