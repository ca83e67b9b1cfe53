/*
 * A table cell view registered with the Objective-C runtime so nibs can create it; it adds no
 * behaviour of its own.
 */
using AppKit;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaykChatMessageCellView")]
    public class WaykChatMessageCellView : NSTableCellView
    {
		public WaykChatMessageCellView (IntPtr handle) : base (handle) { }

		[Export ("initWithCoder:")]
		public WaykChatMessageCellView (NSCoder coder) : base (coder) { }
	}
}
