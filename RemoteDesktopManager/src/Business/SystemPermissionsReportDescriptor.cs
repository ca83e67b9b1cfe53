/*
 * Describes the system permissions report. It is offered only to administrators connected to an
 * RDMS connection data source with web-embedded support, and when run it opens a web page instead
 * of rendering HTML locally.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SystemPermissionsReportDescriptor : ReportDescriptor
    {
        public SystemPermissionsReportDescriptor()
        {
			ReportID = new Guid("{a0e9d58f-4c94-47b5-9d0f-7c30e86d2d6d}");
			ReportType = ReportType.SystemPermissions;
            Name = BusinessResources.ReportType_SystemPermissions;
            SvgName = SvgNames.SecurityPermissions;
            Category = ReportCategory.Security;
        }

        public override bool IsVisible()
        {
            // All three conditions must hold, so any other data source type hides the report.
            return CurrentEngine.DataSource is RDMSConnectionDataSource && CurrentEngine.Context.IsAdministrator &&
                   CurrentEngine.DataSource.IsWebEmbeddedSupported;
        }

        public override bool Execute(bool undocked = false, ConnectionEngine engine = null)
        {
            // The relative path selects the web report page. Execute returns true without checking
            // what the page shows.
            UIService.ShowBRAROVANWebBasedReport("/reports/system-permissions", undocked);

            return true;
        }
    }
}
