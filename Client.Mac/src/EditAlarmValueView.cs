/*
 * Cocoa view registered for nib loading, with constructors for wrapping a native handle or
 * unarchiving from an NSCoder.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditAlarmValueView")]
	public class EditAlarmValueView : BaseView
	{
		public EditAlarmValueView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public EditAlarmValueView(NSCoder coder) : base(coder) { }
	}
}
