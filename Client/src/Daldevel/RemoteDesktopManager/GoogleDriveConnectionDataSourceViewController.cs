using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The editor of a Google Drive data source. Of its pages this version holds only the VPN page's
	/// controller, so that is the page it shows.
	/// </summary>
	[Register("GoogleDriveConnectionDataSourceViewController")]
	public class GoogleDriveConnectionDataSourceViewController : BgalvoTecSourceTabHostController
	{
		public GoogleDriveConnectionDataSourceViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public GoogleDriveConnectionDataSourceViewController(NSCoder coder) : base(coder)
		{
		}

		public GoogleDriveConnectionDataSourceViewController(ConnectionEngine engine, BaseConnectionDataSource dataSource) : base(engine, dataSource)
		{
		}

		protected override void LoadTabs()
		{
			AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(Engine, DataSource));
		}
	}
}
