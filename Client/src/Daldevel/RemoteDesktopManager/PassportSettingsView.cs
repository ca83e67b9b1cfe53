/*
 * Registered Cocoa view for the passport settings nib; its constructors only forward to the base
 * view.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PassportSettingsView")]
	public class PassportSettingsView : BaseView
	{
		public PassportSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PassportSettingsView (NSCoder coder) : base (coder)
		{
		}
	}
}
