/*
 * Sets up the tools preferences page in the same pattern: the controller takes its title from
 * UIResources.gbTools, returns the same toolbox image as the remote management page, and hands out
 * its view as ToolsToolsPreferencesView.
 */
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManagement;
using Daldevel.RemoteDesktopManager.Data;
using Newtonsoft.Json;
using ImageIO;
using ServerCertificateList;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ToolsToolsPreferencesView")]
	public class ToolsToolsPreferencesView : BaseView
	{
		public ToolsToolsPreferencesView(nint handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public ToolsToolsPreferencesView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("ToolsToolsPreferencesViewController")]
	public class ToolsToolsPreferencesViewController : BasePreferencesViewController
	{
		public override NSImage Icon
		{
			get { return ImageResources.PreferencesToolboxLarge; }
		}

		public ToolsToolsPreferencesView View
		{
			get { return (ToolsToolsPreferencesView)base.View; }
		}

		[Export("initWithCoder:")]
		public ToolsToolsPreferencesViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Used when the controller is created in code;
		/// Constants.kToolsToolsPreferencesViewController goes to the base constructor, while the
		/// coder constructor serves archive loading.
		/// </summary>
		public ToolsToolsPreferencesViewController() : base(Constants.kToolsToolsPreferencesViewController) { }

		protected override void Initialize()
		{
			Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbTools;
			base.Initialize();
		}
	}
}
