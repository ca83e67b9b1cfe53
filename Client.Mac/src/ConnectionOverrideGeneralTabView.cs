/*
 * An AppKit view registered for the general tab of a connection override. It has no outlets, so
 * ReleaseDesignerOutlets has nothing to release.
 */
using Foundation;
using System;
using AppKit;
using ObjCRuntime;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionOverrideGeneralTabView")]
	public class ConnectionOverrideGeneralTabView : Client.BaseView
	{
		public ConnectionOverrideGeneralTabView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public ConnectionOverrideGeneralTabView (NSCoder coder) : base (coder)
		{
		}
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
