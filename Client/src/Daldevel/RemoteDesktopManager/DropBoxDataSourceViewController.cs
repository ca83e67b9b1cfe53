using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The editor of a Dropbox data source: its general, VPN and advanced pages.
	/// </summary>
	[Register("DropBoxDataSourceViewController")]
	public class DropBoxDataSourceViewController : BgalvoTecSourceTabHostController
	{
		public DropBoxDataSourceViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DropBoxDataSourceViewController(NSCoder coder) : base(coder)
		{
		}

		public DropBoxDataSourceViewController(ConnectionEngine engine, BaseConnectionDataSource dataSource) : base(engine, dataSource)
		{
		}

		/// <summary>Null when DataSource is not a Dropbox data source; the pages then get null.</summary>
		private DropBoxConnectionDataSource DropBoxDataSource => DataSource as DropBoxConnectionDataSource;

		protected override void LoadTabs()
		{
			AddTab(UIResources.gbGeneral, new DropBoxConnectionTabViewController(DropBoxDataSource));
			AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(Engine, DataSource));
			AddTab(UIResources.gbAdvanced, new DropBoxAdvancedTabViewController(DropBoxDataSource));
		}
	}
}
