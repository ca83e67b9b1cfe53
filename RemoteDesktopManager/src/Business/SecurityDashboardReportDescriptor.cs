/*
 * Describes the security dashboard as an administrator web report. Running it does not produce
 * report content; it opens the dashboard's web route through the UI service.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityDashboardReportDescriptor : ReportDescriptor
    {
        public SecurityDashboardReportDescriptor()
        {
            ReportID = new System.Guid("{e41eeea4-62a3-4aa2-a092-05f43a568078}");
            ReportType = ReportType.WebReport;
            Name = UIResources.lblRemoteSecurityDashboard;
            SvgName = SvgNames.Security;
            Category = ReportCategory.Administrator;
        }

        /// <summary>
        /// Visible only for administrators connected through an RDMSConnectionDataSource that
        /// supports embedded web pages.
        /// </summary>
        public override bool IsVisible()
        {
            // The type check comes first, so the administrator and embedded-support checks are
            // skipped for any other data source.
            return CurrentEngine.DataSource is RDMSConnectionDataSource
                && CurrentEngine.Context.IsAdministrator
                && CurrentEngine.DataSource.IsWebEmbeddedSupported;
        }

        /// <summary>
        /// The engine argument is not used; undocked is passed through unchanged, and true is
        /// returned with no check on the call's outcome.
        /// </summary>
        public override bool Execute(bool undocked = false, ConnectionEngine engine = null)
        {
            UIService.ShowBRAROVANWebBasedReport(@"/administration/security-dashboard", undocked);
            return true;
        }
    }
}
