/*
 * Registers a BaseView subclass with the Objective-C runtime, adding only the handle and coder
 * constructors used to create instances.
 */
using System;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourcePermissionView")]
    public class DataSourcePermissionView : BaseView
    {
        public DataSourcePermissionView(nint handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourcePermissionView(NSCoder coder) : base(coder)
        {
        }
    }

}
