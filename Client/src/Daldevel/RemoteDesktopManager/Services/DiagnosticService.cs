/*
 * Provides diagnostics for IDiagnosticService: duplicate-group analysis and the diagnostic report
 * come from DiagnosticManager, while platform rows describe the distribution, kernel, desktop
 * session, display server, architecture and workspace size.
 */
using System.Collections.Generic;
using Client.RPC;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class DiagnosticService : IDiagnosticService
    {
        public string ServiceName => "ActionService";

        /// <summary>
        /// Read from RDMCommunicator on each access, so it reflects the current state rather than a
        /// stored value.
        /// </summary>
        public bool IsApplicationCommunicatorRunning => RDMCommunicator.IsRunning;

        public IEnumerable<Connection> AnalyseDuplicateGroups(ConnectionEngine engine, bool includeRepositoryFilter)
        {
            return DiagnosticManager.AnalyseDuplicateGroups(engine, includeRepositoryFilter);
        }

        public string CreateDiagnosticReport(ConnectionEngine engine)
        {
            return DiagnosticManager.CreateDiagnosticReport(engine);
        }

        public IEnumerable<SystemInformationRow> GetPlatformSpecificSystemDiagnostics(ConnectionEngine engine)
        {
            // GetWorkspaceSize runs through ThreadManager.InvokeAndReturn, and its result is
            // computed once before the rows are built.
            var workspaceSize = ThreadManager.InvokeAndReturn(DiagnosticManager.GetWorkspaceSize);

            // Six rows: the first five sit under the system label and the workspace size under the
            // application label, each with true as its third argument; the distribution row joins
            // the ID and the release with one space.
            return new[]
            {
                new SystemInformationRow(UIResources.lblDistribution, UIResources.lblSystem, true, SystemHelper.DistributionID + " " + SystemHelper.DistributionRelease),
                new SystemInformationRow(UIResources.lblKernelVersion, UIResources.lblSystem, true, SystemHelper.OSVersion.Version.ToString()),
                new SystemInformationRow(UIResources.lblDesktopEnvironment, UIResources.lblSystem, true, SystemHelper.DesktopEnvironment),
                new SystemInformationRow(UIResources.lblDisplayServer, UIResources.lblSystem, true, SystemHelper.DisplayServer),
                new SystemInformationRow(UIResources.lblArchitecture, UIResources.lblSystem, true, SystemHelper.ProcessorArchitecture.ToString()),
                new SystemInformationRow(UIResources.lblWorkspaceSize, UIResources.lblApplication, true, workspaceSize),
            };
        }
    }
}
