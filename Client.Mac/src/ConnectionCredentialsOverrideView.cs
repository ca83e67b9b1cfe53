/*
 * An AppKit view registered for the credentials-override screen. It has one nib outlet, boxHeader,
 * which ReleaseDesignerOutlets disposes and clears.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionCredentialsOverrideView")]
	public class ConnectionCredentialsOverrideView : Client.BaseView
	{
		public ConnectionCredentialsOverrideView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public ConnectionCredentialsOverrideView (NSCoder coder) : base (coder)
		{
		}
		void ReleaseDesignerOutlets ()
		{
			if (boxHeader != null) {
				boxHeader.Dispose ();
				boxHeader = null;
			}
		}

		[Outlet]
		AppKit.NSBox boxHeader { get; set; }
	}
}
