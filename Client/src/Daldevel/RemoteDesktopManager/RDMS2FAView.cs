/*
 * Empty view registered under RDMS2FAView so a nib can create it through its handle or NSCoder
 * constructor.
 */
using System;
using ApplicationKit.macOS;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMS2FAView")]
    public class RDMS2FAView : Client.BaseView
    {
        public RDMS2FAView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMS2FAView(NSCoder coder) : base(coder)
        {
        }

        private void UnregisterControl()
        {
        }
    }
}
