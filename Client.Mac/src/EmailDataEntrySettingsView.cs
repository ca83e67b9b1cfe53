/*
 * Cocoa view registered for nib loading, with one constructor for a native handle and one for
 * NSCoder unarchiving.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmailDataEntrySettingsView")]
	public class EmailDataEntrySettingsView : BaseView
	{
		public EmailDataEntrySettingsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public EmailDataEntrySettingsView(NSCoder coder) : base(coder) { }
	}
}
