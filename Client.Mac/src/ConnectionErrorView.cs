/*
 * A Cocoa-registered view that has only the two constructors AppKit uses: wrapping an existing
 * native handle, and unarchiving from a nib.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionErrorView")]
	public partial class ConnectionErrorView : Client.BaseView
	{
		public ConnectionErrorView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionErrorView(NSCoder coder)
			: base(coder)
		{
		}
	}
}
