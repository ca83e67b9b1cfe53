/*
 * Cocoa view, registered by name so archived interfaces can create it, that adds no behaviour to
 * Client.BaseView; both constructors only pass to the base.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceOptionsView")]
    public class DataSourceOptionsView : Client.BaseView
    {
        public DataSourceOptionsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceOptionsView(NSCoder coder) : base(coder)
        {
        }
    }
}
