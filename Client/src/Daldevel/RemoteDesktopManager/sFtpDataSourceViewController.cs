/*
 * Hosts the tabs of the SFTP data source settings on top of BgalvoTecSourceTabHostController.
 * LoadTabs adds the General, Proxy Settings, VPN and Advanced tabs in that order. Each tab gets
 * the data source cast to SFTPConnectionDataSource, which is null for other types.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class sFtpDataSourceViewController : BgalvoTecSourceTabHostController
	{
		public sFtpDataSourceViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public sFtpDataSourceViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Unlike the WebDAV and XML hosts, this one takes no engine, only the data source.
		/// </summary>
		public sFtpDataSourceViewController (RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource) : base (dataSource)
		{
		}

		public static float MaxWidth => 574f;

		private RemoteDesktopManager.Business.DataSources.SFTPConnectionDataSource SftpDataSource => this.DataSource as RemoteDesktopManager.Business.DataSources.SFTPConnectionDataSource;

		protected override void LoadTabs ()
		{
			this.AddTab (Properties.UIResources.gbGeneral, new SFTPConnectionTabViewController (SftpDataSource));
			this.AddTab (Properties.UIResources.gbProxySettings, new SFTPProxySettingsTabViewController (SftpDataSource));
			this.AddTab (Properties.UIResources.gbVPN, new DataSourceVPNInfoTabViewController (SftpDataSource));
			this.AddTab (Properties.UIResources.gbAdvanced, new SFTPAdvancedTabViewController (SftpDataSource));
		}
	}
}
