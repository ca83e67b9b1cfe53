/*
 * Registers a window class with the Objective-C runtime and supplies the handle and coder
 * constructors AppKit uses when wrapping or unarchiving it.
 */
using System;

using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ManageTerminalBroadcastWindow")]
    public class ManageTerminalBroadcastWindow : BaseWindow
    {
		#region Constructor
		public ManageTerminalBroadcastWindow (nint handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public ManageTerminalBroadcastWindow (NSCoder coder) : base (coder)
        {

		}
		#endregion
	}
}
