/*
 * Hosts the editor for a personal hub data source as three tabs that all share one data source
 * object, so an edit made in one tab is seen by the others. The tabs are created in LoadTabs, and
 * the order of the AddTab calls sets their order on screen.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using AppKit;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using CoreGraphics;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	public class HubPersonalDataSourceViewController : BgalvoTecSourceTabHostController
	{
		public HubPersonalDataSourceViewController (IntPtr handle) : base (handle)
		{
		}

		public HubPersonalDataSourceViewController(NSCoder coder) : base (coder)
		{
		}

		public HubPersonalDataSourceViewController(BaseConnectionDataSource model) : base (model)
		{
		}

		/// <summary>The editor as DataSourceViewControllerFactory creates it: for an engine's data source.</summary>
		public HubPersonalDataSourceViewController(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, BaseConnectionDataSource model) : base (engine, model)
		{
		}

		/// <summary>
		/// A fixed width of 820 that is exposed statically, so callers can read it without an
		/// instance.
		/// </summary>
		public static float MaxWidth
		{
			get { return 820; }
		}

		/// <summary>
		/// Null when the model is not a HubPersonalConnectionDataSource, in which case each tab
		/// receives null.
		/// </summary>
		private HubPersonalConnectionDataSource ConnectionDataSource { get { return DataSource as HubPersonalConnectionDataSource; } }

        protected override void LoadTabs()
		{
			AddTab(UIResources.gbGeneral, new HubPersonalConnectionTabViewController(ConnectionDataSource));
            AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(ConnectionDataSource));
			AddTab(UIResources.gbAdvanced, new HubPersonalAdvancedTabViewController(ConnectionDataSource));
		}
	}
}
