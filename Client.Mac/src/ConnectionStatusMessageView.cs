/*
 * Native-backed view that holds no logic of its own; its handle and NSCoder constructors let the
 * Objective-C runtime create it, including when it is unarchived from a nib.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionStatusMessageView")]
    public class ConnectionStatusMessageView : BaseView
    {
        public ConnectionStatusMessageView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionStatusMessageView(NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
