/*
 * Cocoa view registered for nib loading, constructed from a native handle or unarchived from an
 * NSCoder.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditOtherValueView")]
	public class EditOtherValueView : BaseView
	{
		public EditOtherValueView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public EditOtherValueView(NSCoder coder) : base(coder) { }
	}
}
