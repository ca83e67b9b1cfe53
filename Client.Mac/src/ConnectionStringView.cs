/*
 * Native-backed view with no logic of its own, created by the Objective-C runtime from a handle or
 * unarchived from a nib.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionStringView")]
    public class ConnectionStringView : BaseView
    {
        public ConnectionStringView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionStringView(NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
