/*
 * Controller for the SSH advanced tab; it loads the "SshAdvancedTabView" nib from the main bundle
 * and gives bindings a localized label.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SshAdvancedTabViewController")]
	public class SshAdvancedTabViewController : BaseSettingsViewController
	{
		public SshAdvancedTabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SshAdvancedTabViewController(NSCoder coder) : base(coder)
		{
		}

		public SshAdvancedTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "SshAdvancedTabView", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Localized text plus a colon, e.g. "Arguments" becomes "Arguments:".
		/// </summary>
		[Export("lblArguments")]
		public string LblArguments => UIResources.lblArguments + ":";

		public SshAdvancedTabView View => (SshAdvancedTabView)base.View;

	}
}
