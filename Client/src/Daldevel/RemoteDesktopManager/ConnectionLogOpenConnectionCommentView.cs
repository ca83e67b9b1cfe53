/*
 * A Cocoa view, registered with the Objective-C runtime under its own name so a XIB can create it;
 * it adds only the native-handle and coder constructors to BaseView, and its outlet cleanup method
 * does nothing.
 */
using System;

using Foundation;
using Client;
using AppKit;
using Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Resources.Img;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register("ConnectionLogOpenConnectionCommentView")]
	public class ConnectionLogOpenConnectionCommentView : BaseView
    {
		public ConnectionLogOpenConnectionCommentView (IntPtr handle) : base (handle)
		{
		}

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ConnectionLogOpenConnectionCommentView(NSCoder coder) : base(coder)
        {
        }

        void UnhookFromOutlets()
        {
        }
    }
}
