namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.CodeDom.Compiler;
	using System.Linq.Expressions;
	using AppKit;
	using Client;
	using Client.Controls;
	using Client.Controls.WelcomeTab;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.DataSources;
	using Daldevel.RemoteDesktopManager.Business.Entities;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Plugins;
	using Daldevel.RemoteDesktopManager.Properties;
	using Foundation;
	using static Daldevel.RemoteDesktopManager.Kernel;
	using Action = System.Action;

	[Register ("SecurityManagementUsersTabViewController")]
	partial class SecurityManagementUsersTabViewController
	{
		[Outlet]
		ActionBar abActions { get; set; }

		[Outlet]
		NSArrayController acList { get; set; }

		[Outlet]
		NSTableView tvList { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (acList != null) {
				acList.Dispose ();
				acList = null;
			}

			if (tvList != null) {
				tvList.Dispose ();
				tvList = null;
			}

			if (abActions != null) {
				abActions.Dispose ();
				abActions = null;
			}
		}
	}
}
