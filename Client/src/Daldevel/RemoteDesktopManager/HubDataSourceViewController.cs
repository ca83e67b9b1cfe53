/*
 * Hosts the editor for a hub connection data source as a set of tabs. Each constructor only
 * forwards its arguments to the BgalvoTecSourceTabHostController base. LoadTabs then builds the
 * General, VPN and Advanced tabs, and hands each of them the current data source cast to
 * HubConnectionDataSource.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.BusinessObjects;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Tasks;
using Client.ViewControllers.VaultPassword;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data.Models;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager
{
	public class HubDataSourceViewController : BgalvoTecSourceTabHostController
	{
		public static float MaxWidth { get { return 720; } }
		/// <summary>
		/// The cast uses "as", so it yields null rather than throwing when DataSource is some other
		/// type, and every tab would then be built with null.
		/// </summary>
		HubConnectionDataSource dataSourceLocal { get { return DataSource as HubConnectionDataSource; } }
		
		#region Constructors

		public HubDataSourceViewController(IntPtr handle)
			: base(handle)
		{
		}

		public HubDataSourceViewController (NSCoder coder)
			: base(coder)
		{
		}
	
		public HubDataSourceViewController(BaseConnectionDataSource model)
		: base(model)
		{
		}

		/// <summary>The editor as DataSourceViewControllerFactory creates it: for an engine's data source.</summary>
		public HubDataSourceViewController(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, BaseConnectionDataSource model)
		: base(engine, model)
		{
		}

		#endregion
		
		#region Methods

		/// <summary>
		/// All three tabs get the same data source object, so a change made through one tab is
		/// visible to the others.
		/// </summary>
		protected override void LoadTabs()
		{
			this.AddTab(UIResources.gbGeneral, new HubConnectionTabViewController(dataSourceLocal));
			this.AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(dataSourceLocal));
			this.AddTab(UIResources.gbAdvanced, new HubAdvancedTabViewController(dataSourceLocal));
		}

		#endregion
	}
}
