/*
 * A view type registered for Objective-C under its own name, whose native-handle and coder
 * constructors only forward to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OneDriveWaitingView")]
    public class OneDriveWaitingView : BaseView
    {
        public OneDriveWaitingView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OneDriveWaitingView(NSCoder coder) : base(coder)
        {
        }
    }
}
