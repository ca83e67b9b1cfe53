/*
 * Cocoa view exported to Objective-C under its class name so nib loading can build it; both
 * constructors pass straight to BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("GoogleDriveConnectionSettingsView")]
    public class GoogleDriveConnectionSettingsView : BaseView
    {
        public GoogleDriveConnectionSettingsView (IntPtr handle) : base(handle)
        {
        }

		[Export("initWithCoder:")]
		public GoogleDriveConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}
    }
}
