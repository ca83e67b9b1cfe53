/*
 * Exposes the kernel DiagnosticService's duplicate-group analysis, returning the entries it yields
 * as an enumerable of Connection.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class DiagnosticManager
    {
        internal static IEnumerable<Connection> AnalyseDuplicateGroups()
        {
            return DiagnosticService.AnalyseDuplicateGroups();
        }
    }
}
