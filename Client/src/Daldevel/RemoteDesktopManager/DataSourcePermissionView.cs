/*
 * Exposes a BaseView subclass to the Objective-C runtime with the native-handle and initWithCoder:
 * constructors AppKit uses to create it, adding no behaviour of its own.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourcePermissionView")]
    public class DataSourcePermissionView : BaseView
    {
        public DataSourcePermissionView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourcePermissionView(NSCoder coder) : base(coder)
        {
        }
    }
}
