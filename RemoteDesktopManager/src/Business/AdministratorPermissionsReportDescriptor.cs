using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Administrator permissions report; it has no local rendering and hands off to a web page
    /// served by the data source.
    /// </summary>
    public class AdministratorPermissionsReportDescriptor : ReportDescriptor
    {
        /// <summary>
        /// The ReportID is a fixed GUID, so it must stay the same for this report to keep its
        /// identity.
        /// </summary>
        public AdministratorPermissionsReportDescriptor()
        {
            this.ReportID = new Guid("{3d64f58a-ff6c-473f-b979-00bf142cd1b3}");
            this.ReportType = ReportType.AdministratorPermissions;
            this.Name = BusinessResources.ReportType_AdministratorPermissions;
            this.SvgName = SvgNames.User;
            this.Category = ReportCategory.Users;
        }

        /// <summary>
        /// Shown only when all three hold: the data source is Brarovan, the current user is an
        /// administrator, and the data source can embed web pages.
        /// </summary>
        public override bool IsVisible()
        {
            return CurrentEngine.DataSource.IsBrarovan && CurrentEngine.Context.IsAdministrator && CurrentEngine.DataSource.IsWebEmbeddedSupported;
        }

        /// <summary>
        /// Ignores engine and always returns true; undocked is passed on to decide how the web
        /// report is shown.
        /// </summary>
        public override bool Execute(bool undocked = false, ConnectionEngine engine = null)
        {
            Kernel.UIService.ShowBRAROVANWebBasedReport("/reports/administrator-permissions", undocked);
            return true;
        }
    }
}
