/*
 * Registers the credentials-override view with the Objective-C runtime. Its single nib outlet,
 * boxHeader, is disposed and set to null in ReleaseDesignerOutlets, and the null check means a
 * repeated call does nothing.
 */
using System;

using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionCredentialsOverrideView")]
	public class ConnectionCredentialsOverrideView : BaseView
	{
		public ConnectionCredentialsOverrideView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionCredentialsOverrideView (NSCoder coder) : base (coder)
		{
		}

		[Outlet]
		AppKit.NSBox boxHeader { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (boxHeader != null)
			{
				boxHeader.Dispose ();
				boxHeader = null;
			}
		}
	}
}
