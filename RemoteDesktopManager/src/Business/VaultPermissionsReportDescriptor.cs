/*
 * Describes the vault permissions report. It is offered only to administrators connected to an
 * RDMS connection data source with web-embedded support, and when run it opens a web page instead
 * of building HTML locally.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class VaultPermissionsReportDescriptor : ReportDescriptor
    {
        public VaultPermissionsReportDescriptor()
        {
			ReportID = new Guid("{a19d2dbd-d5ec-421b-a85b-b991c6da1016}");
			ReportType = ReportType.VaultPermissions;
            Name = BusinessResources.ReportType_VaultPermissions;
            SvgName = SvgNames.Vault;
            Category = ReportCategory.Security;
        }

        public override bool IsVisible()
        {
            // All three conditions must hold. Any other data source type hides the report.
            return CurrentEngine.DataSource is RDMSConnectionDataSource && CurrentEngine.Context.IsAdministrator &&
                   CurrentEngine.DataSource.IsWebEmbeddedSupported;
        }

        public override bool Execute(bool undocked = false, ConnectionEngine engine = null)
        {
            // The relative path selects the vault permissions page. Execute returns true without
            // checking what the page shows.
            UIService.ShowBRAROVANWebBasedReport("/reports/vault-permissions", undocked);

            return true;
        }
    }
}
