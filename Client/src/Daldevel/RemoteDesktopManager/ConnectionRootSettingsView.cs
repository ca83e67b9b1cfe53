/*
 * Registers a Cocoa view class for the root settings screen, adding only the constructors the
 * native runtime calls.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionRootSettingsView")]
	public class ConnectionRootSettingsView : Client.BaseView
	{
		public ConnectionRootSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionRootSettingsView (NSCoder coder) : base(coder)
		{
		}
	}
}
