/*
 * Hosts the settings screen for an online-drive connection data source on a tabbed base
 * controller. It re-exposes the base's data source and model through the online-drive types, and
 * fills the host with four tabs that all edit that same data source.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public class DaldevelOnlineDriveSourceViewController : BgalvoTecSourceTabHostController
	{
		public DaldevelOnlineDriveSourceViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DaldevelOnlineDriveSourceViewController(NSCoder coder) : base(coder)
		{
		}

		public DaldevelOnlineDriveSourceViewController(DaldevelOnlineDriveConnectionDataSource dataSource)
			: base(dataSource)
		{
		}
		
		public static float MaxWidth { get { return 734; } }

		/// <summary>
		/// Null when the base model is not a DaldevelOnlineDriveConnectionDataSourceModel, since
		/// "as" does not throw.
		/// </summary>
		public DaldevelOnlineDriveConnectionDataSourceModel ConnectionDataSource { get { return base.ConnectionDataSource as DaldevelOnlineDriveConnectionDataSourceModel; } }

		/// <summary>
		/// Uses "as", so this is null when the base data source is of another type, and every tab
		/// built below would then receive null.
		/// </summary>
		public DaldevelOnlineDriveConnectionDataSource DataSource { get { return base.DataSource as DaldevelOnlineDriveConnectionDataSource; } }
		
		protected override void LoadTabs()
		{
			// Tabs are added in the order General, Backup, VPN, Advanced, and each one is given
			// the same DataSource instance.
			AddTab(UIResources.gbGeneral, new DaldevelOnlineDriveConnectionTabViewController(DataSource));
			AddTab(UIResources.gbBackup, new BackupDataSourceViewController(DataSource));
			AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(DataSource));
			AddTab(UIResources.gbAdvanced, new DaldevelOnlineDriveAdvancedTabViewController(DataSource));
		}
	}
}
