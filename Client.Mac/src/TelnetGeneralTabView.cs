/*
 * An empty view class registered with the Objective-C runtime, with the handle and coder
 * constructors needed to create it from a nib.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TelnetGeneralTabView")]
    public class TelnetGeneralTabView : BaseView
    {
        public TelnetGeneralTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TelnetGeneralTabView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
