/*
 * Declares the native view class for the RDP Advanced settings tab, with the handle and
 * initWithCoder: constructors used to wrap or unarchive it.
 */
using Foundation;
using System;
using AppKit;
using CoreGraphics;

using Client;
using Client.Scaffolds;
namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionAdvancedTabView")]
    public class RemoteDesktopConnectionAdvancedTabView : BaseView
    {
        public RemoteDesktopConnectionAdvancedTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionAdvancedTabView(NSCoder coder) : base(coder)
        {
        }


    }
}
