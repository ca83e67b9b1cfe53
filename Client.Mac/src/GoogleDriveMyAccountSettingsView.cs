/*
 * Nib-loadable view exported under its class name, built through either the native-handle or the
 * NSCoder constructor, each of which only calls BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("GoogleDriveMyAccountSettingsView")]
    public class GoogleDriveMyAccountSettingsView : BaseView
    {
        public GoogleDriveMyAccountSettingsView (IntPtr handle) : base(handle)
        {
        }

		[Export("initWithCoder:")]
		public GoogleDriveMyAccountSettingsView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
    }
}
