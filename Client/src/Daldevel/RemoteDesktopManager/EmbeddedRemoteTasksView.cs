/*
 * Declares an AppKit view that is registered with the Objective-C runtime under its class name,
 * with the pointer and coder constructors that the runtime and nib loading use.
 */
using System;

using Foundation;
using AppKit;

using ObjCRuntime;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("EmbeddedRemoteTasksView")]
    public class EmbeddedRemoteTasksView : BaseView
    {
		public EmbeddedRemoteTasksView (IntPtr handle) : base (handle)
		{

		}

		[Export("initWithCoder:")]
		public EmbeddedRemoteTasksView (NSCoder coder) : base (coder)
		{

		}

		void ReleaseDesignerOutlets ()
		{
		}
    }
}
