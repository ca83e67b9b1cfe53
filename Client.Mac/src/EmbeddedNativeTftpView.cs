/*
 * A view registered with the Objective-C runtime that only forwards its native-handle and coder
 * constructors to BaseView.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedNativeTftpView")]
    public class EmbeddedNativeTftpView : BaseView
    {
        public EmbeddedNativeTftpView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedNativeTftpView (NSCoder coder) : base(coder)
        {

        }
    }
}
