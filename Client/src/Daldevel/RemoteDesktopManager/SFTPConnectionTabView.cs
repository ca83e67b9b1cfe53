/*
 * Cocoa view registered with the Objective-C runtime, built either from a native handle or from a
 * nib.
 */
using System;

using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SFTPConnectionTabView")]
	public class SFTPConnectionTabView : BaseView
	{
		public SFTPConnectionTabView (IntPtr handle) : base (handle)
		{
			
		}

		[Export("initWithCoder:")]
		public SFTPConnectionTabView (NSCoder coder) : base (coder)
		{
			
		}
	}
}
