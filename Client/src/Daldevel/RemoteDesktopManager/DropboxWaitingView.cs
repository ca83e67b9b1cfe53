/*
 * A view type registered for Objective-C under its own name, whose native-handle and coder
 * constructors only forward to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DropboxWaitingView")]
    public class DropboxWaitingView : BaseView
    {
        public DropboxWaitingView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DropboxWaitingView(NSCoder coder) : base(coder)
        {
        }
    }
}
