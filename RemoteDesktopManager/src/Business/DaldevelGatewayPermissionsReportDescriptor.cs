/*
 * Describes an admin-only report entry that builds nothing locally: when run, it passes a fixed
 * relative path to the UI service, which shows a web-based report, docked or undocked as
 * requested.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json.Linq;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class DaldevelGatewayPermissionsReportDescriptor : ReportDescriptor
	{

		public DaldevelGatewayPermissionsReportDescriptor()
		{
			this.ReportID = new Guid("{ee935576-87fe-4a5f-b382-a0d1e99e6b31}");
			this.ReportType = ReportType.DaldevelGatewayPermissions;
			this.Name = BusinessResources.ReportType_UserCentricGatewayPermissions;
			this.SvgName = SvgNames.DaldevelGateway;
			this.Category = ReportCategory.Help;
		}

		public override bool IsVisible()
		{
			// All three checks must pass, so the report is hidden for non-RDMS data sources, for
			// non-administrators and where embedded web content is unsupported.
			return this.CurrentEngine.DataSource is RDMSConnectionDataSource &&
				CurrentEngine.Context.IsAdministrator &&
				this.CurrentEngine.DataSource.IsWebEmbeddedSupported;
		}

		public override bool Execute(bool undocked = false, ConnectionEngine engine = null)
		{
			UIService.ShowBRAROVANWebBasedReport("/reports/gateway-permissions", undocked);
			return true;
		}
	}
}
