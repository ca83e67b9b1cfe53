/*
 * Registers a Cocoa view under its class name; the handle constructor wraps an existing native
 * object, and the coder one serves archive loading.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("GoogleDriveConnectionTabView")]
    public class GoogleDriveConnectionTabView : Client.BaseView
    {
		#region Constructors

		public GoogleDriveConnectionTabView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public GoogleDriveConnectionTabView (NSCoder coder) : base (coder)
        {
        }
		#endregion
    }
}
