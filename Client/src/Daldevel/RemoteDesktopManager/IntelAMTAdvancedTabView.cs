/*
 * An AppKit view registered as IntelAMTAdvancedTabView that adds only the handle and coder
 * constructors needed for native creation and nib unarchiving.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Resources;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTAdvancedTabView")]
    public class IntelAMTAdvancedTabView : BaseView
    {
        public IntelAMTAdvancedTabView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public IntelAMTAdvancedTabView(NSCoder coder) : base(coder)
        {

        }
    }
}
