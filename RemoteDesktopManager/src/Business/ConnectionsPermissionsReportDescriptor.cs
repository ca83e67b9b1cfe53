/*
 * Describes an administration report that is not rendered locally: executing it opens a web page
 * on the server at a fixed path. It is offered only to administrators on a data source that can
 * embed web content.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionsPermissionsReportDescriptor : ReportDescriptor
    {
        public ConnectionsPermissionsReportDescriptor()
        {
            this.ReportID = new Guid("{6100bee8-e35e-49e1-8c7d-ea3f4d49f7b9}");
            this.ReportType = ReportType.ConnectionsPermissions;
            this.Name = Properties.BusinessResources.ReportType_ConnectionsPermissions;
            this.SvgName = SvgNames.DataEntry;
            this.Category = ReportCategory.Administration;
        }

        public override bool IsVisible()
        {
            // All three conditions must hold: the data source is an RDMSConnectionDataSource, the
            // current user is an administrator, and the data source supports embedded web pages.
            return CurrentEngine.DataSource is RDMSConnectionDataSource && CurrentEngine.Context.IsAdministrator && CurrentEngine.DataSource.IsWebEmbeddedSupported;
        }

        public override bool Execute(bool undocked = false, ConnectionEngine engine = null)
        {
            // The undocked flag is passed straight to the UI call, and the method reports success
            // regardless of what that call does.
            UIService.ShowBRAROVANWebBasedReport("/reports/connections-permissions", undocked);
            return true;
        }
    }
}
