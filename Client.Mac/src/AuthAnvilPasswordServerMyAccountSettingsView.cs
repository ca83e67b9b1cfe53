/*
 * Cocoa view registered under its class name, with the two constructors the native runtime calls:
 * one from a native handle and one from an NSCoder.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AuthAnvilPasswordServerMyAccountSettingsView")]
	public class AuthAnvilPasswordServerMyAccountSettingsView : Client.BaseView
	{
		public AuthAnvilPasswordServerMyAccountSettingsView (IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AuthAnvilPasswordServerMyAccountSettingsView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
