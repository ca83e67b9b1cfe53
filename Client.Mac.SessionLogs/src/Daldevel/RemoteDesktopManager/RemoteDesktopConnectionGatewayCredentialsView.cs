/*
 * Declares the gateway credentials view as a registered BaseView, with the two constructors used
 * for native handles and for nib decoding; it adds no behaviour of its own.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("RemoteDesktopConnectionGatewayCredentialsView")]
    public class RemoteDesktopConnectionGatewayCredentialsView : Client.BaseView
    {
        public RemoteDesktopConnectionGatewayCredentialsView(IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public RemoteDesktopConnectionGatewayCredentialsView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets ()
        {
        }
    }
}
