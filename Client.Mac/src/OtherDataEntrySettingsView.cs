/*
 * Cocoa view registered for nib loading, with constructors that wrap a native handle or decode
 * from an NSCoder.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OtherDataEntrySettingsView")]
	public class OtherDataEntrySettingsView : BaseView
	{
		public OtherDataEntrySettingsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public OtherDataEntrySettingsView(NSCoder coder) : base(coder) { }
	}
}
