/*
 * Registered AppKit view class for the contact page; it only provides the handle and coder
 * constructors AppKit needs to create it from native code or a nib.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionMetaInfoContactView")]
    public class ConnectionMetaInfoContactView : BaseView
    {
        public ConnectionMetaInfoContactView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionMetaInfoContactView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {

        }
    }
}
