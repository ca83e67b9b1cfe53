/*
 * Hosts the settings tabs for a WaykConnectionDataSource, reusing the base tab host and only
 * choosing which tabs appear. The typed properties narrow the base members with as, so they read
 * null if the base holds some other type.
 */
using System;

using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public class WaykDataSourceViewController : BgalvoTecSourceTabHostController
	{
        public WaykDataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
		public WaykDataSourceViewController(NSCoder coder) : base(coder)
		{
		}

		public WaykDataSourceViewController(WaykConnectionDataSource dataSource) : base(dataSource)
		{
		}

		public new WaykConnectionDataSourceModel ConnectionDataSource => base.ConnectionDataSource as WaykConnectionDataSourceModel;

		public new WaykConnectionDataSource DataSource => base.DataSource as WaykConnectionDataSource;

		protected override void LoadTabs()
		{
			// Tabs are added in this order, and each one is given the same data source object.
			AddTab(UIResources.gbGeneral, new WaykGeneralTabViewController(DataSource));
			AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(DataSource));
			AddTab(UIResources.gbAdvanced, new WaykAdvancedTabViewController(DataSource));
		}
	}
}
