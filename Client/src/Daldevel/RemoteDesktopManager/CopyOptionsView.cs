/*
 * Empty view registered under CopyOptionsView so a nib can create it through its native-handle or
 * NSCoder constructor.
 */
using System;
using ApplicationKit.macOS;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CopyOptionsView")]
    public class CopyOptionsView : Client.BaseView
    {
        public CopyOptionsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CopyOptionsView(NSCoder coder) : base(coder)
        {
        }

        private void UnregisterControl()
        {
        }
    }
}
