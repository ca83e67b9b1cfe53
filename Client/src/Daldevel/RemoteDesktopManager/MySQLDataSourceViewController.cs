using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The editor of a MySQL or MariaDB data source. Of its pages this version holds only the VPN page's
	/// controller, so that is the page it shows.
	/// </summary>
	[Register("MySQLDataSourceViewController")]
	public class MySQLDataSourceViewController : BgalvoTecSourceTabHostController
	{
		public MySQLDataSourceViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public MySQLDataSourceViewController(NSCoder coder) : base(coder)
		{
		}

		public MySQLDataSourceViewController(ConnectionEngine engine, BaseConnectionDataSource dataSource) : base(engine, dataSource)
		{
		}

		protected override void LoadTabs()
		{
			AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(Engine, DataSource));
		}
	}
}
