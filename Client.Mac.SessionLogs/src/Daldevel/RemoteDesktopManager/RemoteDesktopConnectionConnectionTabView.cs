/*
 * Declares the native view class for the RDP Connection settings tab, with the handle and
 * initWithCoder: constructors used to wrap or unarchive it.
 */
using Foundation;
using System;
using AppKit;
using CoreGraphics;

using Client;
namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionConnectionTabView")]
    public class RemoteDesktopConnectionConnectionTabView : BaseView
    {
        public RemoteDesktopConnectionConnectionTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionConnectionTabView(NSCoder coder) : base(coder)
        {
        }


    }
}
