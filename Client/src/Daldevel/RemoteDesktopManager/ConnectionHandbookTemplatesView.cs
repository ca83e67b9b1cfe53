/*
 * A Cocoa-registered view class with the two native constructors, used as the root view of the
 * handbook templates dialog.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionHandbookTemplatesView")]
	public class ConnectionHandbookTemplatesView : Client.BaseView
	{
		public ConnectionHandbookTemplatesView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionHandbookTemplatesView (NSCoder coder) : base(coder)
        {
		}
	}
}
