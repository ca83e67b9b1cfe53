/*
 * Native-backed view for the cancellable wait dialog, built by the runtime either from a native
 * handle or from a nib archive.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CancellableWaitProgressView")]
    public class CancellableWaitProgressView : Client.BaseView
    {
        public CancellableWaitProgressView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CancellableWaitProgressView(NSCoder coder) : base(coder)
        {
        }
    }
}
