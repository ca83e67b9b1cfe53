/*
 * A registered AppKit view class for the password-safe entry picker, with constructors that only
 * pass the native handle or coder on to BaseView.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register ("SelectPasswordSafeEntryView")]
    public class SelectPasswordSafeEntryView : BaseView
    {
        public SelectPasswordSafeEntryView (IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public SelectPasswordSafeEntryView(NSCoder coder) : base(coder)
        {
        }
    }
}
