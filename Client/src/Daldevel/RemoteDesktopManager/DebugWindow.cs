/*
 * Declares a Cocoa window that can be built from a native handle or an archive coder; both
 * constructors call the same empty setup method.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.MMTabBar;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DebugWindow")]
	public class DebugWindow : Client.BaseWindow
	{
		public DebugWindow (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		[Export ("initWithCoder:")]
		public DebugWindow (NSCoder coder) : base (coder)
		{
			Initialize ();
		}


		/// <summary>
		/// Shared setup for both construction paths; it does nothing yet.
		/// </summary>
		void Initialize ()
		{
		}

    }
}
