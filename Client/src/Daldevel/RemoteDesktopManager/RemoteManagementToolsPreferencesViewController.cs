/*
 * Pairs a preferences page view with the controller that shows it. The controller takes its title
 * from UIResources, reports a toolbox icon, and exposes its view as the concrete view type. Both
 * classes are registered under Objective-C names, so they can come from archives as well as from
 * code.
 */
using System;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManagement;
using Daldevel.RemoteDesktopManager.Data;
using Newtonsoft.Json;
using ImageIO;
using WebKit;
using ServerCertificateList;
using Daldevel.RemoteDesktopManager.Views;
using Daldevel.RemoteDesktopManager.Views.ProductPicker;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RemoteManagementToolsPreferencesView")]
	public class RemoteManagementToolsPreferencesView : BaseView
	{
		public RemoteManagementToolsPreferencesView(nint handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public RemoteManagementToolsPreferencesView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("RemoteManagementToolsPreferencesViewController")]
	public class RemoteManagementToolsPreferencesViewController : BasePreferencesViewController
	{
		public override NSImage Icon
		{
			get { return ImageResources.PreferencesToolboxLarge; }
		}

		/// <summary>
		/// Casts base.View, so this returns null when no view is set and throws
		/// InvalidCastException when the view is another type.
		/// </summary>
		public RemoteManagementToolsPreferencesView View
		{
			get { return (RemoteManagementToolsPreferencesView)base.View; }
		}

		[Export("initWithCoder:")]
		public RemoteManagementToolsPreferencesViewController(NSCoder coder) : base(coder) { }

		public RemoteManagementToolsPreferencesViewController() : base(Constants.kRemoteManagementToolsPreferencesViewController) { }

		protected override void Initialize()
		{
			// Title is assigned before base.Initialize() so that it is already in place while the
			// base initialization runs.
			Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbRemoteManagement;
			base.Initialize();
		}
	}
}
