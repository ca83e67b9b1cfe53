using System;
using System.Globalization;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The diagnostic report the support message and the diagnostic service send: the lines the diagnostic window
    /// shows (all but the main window's size, which only the window knows), then the data source analysis.
    /// </summary>
    internal static class DiagnosticManagerReport
    {
        extension(DiagnosticManager)
        {
            /// <summary>The engine's data source is analysed; without an engine, the current one.</summary>
            internal static string CreateDiagnosticReport(ConnectionEngine engine = null)
            {
                // Invariant labels, as in the window, so the report reads the same whatever the user's language.
                var currentCulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                    var dataSource = ConnectionManager.DataSource;
                    bool advanced = dataSource != null && dataSource.IsAdvancedDataSource;
                    var report = new StringBuilder();
                    report.AppendLine($"{Kernel.SystemService.OSInfo}: {YesNo(Kernel.SystemService.IsSupportedOS)}");
                    report.AppendLine($"{UIResources.lblIsAdministrator}: {YesNo(SecurityManager.IsAdministrator)}");
                    report.AppendLine($"{UIResources.lblIsSystemAdministrator}: {YesNo(advanced && dataSource.Security.IsSystemAdministrator)}");
                    report.AppendLine($"{UIResources.lblIsDatabaseAdministrator}: {YesNo(advanced && dataSource.Security.IsDatabaseAdministrator)}");
                    report.AppendLine($"{UIResources.lblSupportsAutomaticGraphicsSwitching}: {YesNo(OptionManager.Options.SupportsAutomaticGraphicsSwitching)}");
                    report.AppendLine($"{UIResources.lblIsInternetConnected}: {YesNo(Kernel.ApplicationService.IsInternetConnected)}");
                    report.AppendLine($"{UIResources.lblAllowMultiInstance}: {YesNo(OptionManager.Options.AllowMultiInstance)}");
                    report.AppendLine($"{UIResources.lblDebugLevel}: {OptionManager.Options.DebugLevel}");
                    report.AppendLine($"{UIResources.lblRunningSince}: {Kernel.ApplicationService.RunningSinceText}");
                    report.AppendLine($"{UIResources.lblRDP}: {UIResources.lblSandboxingEnabled}: {YesNo(OptionManager.Options.RDPApplicationIntegrationMode == ApplicationIntegrationMode.Sandbox)}");
                    report.AppendLine($"{UIResources.lblRDP}: {UIResources.lblRenderingEngine}: {OptionManager.Options.RDPRenderingEngine}");
                    report.AppendLine($"{UIResources.gbARD}: {UIResources.lblRenderingEngine}: {OptionManager.Options.ARDRenderingEngine}");
                    report.AppendLine($"{UIResources.lblVNC}: {UIResources.lblRenderingEngine}: {OptionManager.Options.VNCRenderingEngine}");
                    report.AppendLine();
                    report.AppendLine((engine?.DataSource ?? dataSource)?.CreateDataSourceAnalysis());
                    return report.ToString();
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = currentCulture;
                }
            }
        }

        private static string YesNo(bool value) => value ? UIResources.FormMessageYes : UIResources.FormMessageNo;
    }
}
