/*
 * Registers QuickConnectView with the Objective-C runtime as a BaseView built from a native handle
 * or a nib coder.
 */
using System;

using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("QuickConnectView")]
	public class QuickConnectView : BaseView
	{
		public QuickConnectView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public QuickConnectView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
