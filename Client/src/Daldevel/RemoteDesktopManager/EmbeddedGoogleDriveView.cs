/*
 * AppKit view registered as EmbeddedGoogleDriveView that adds nothing to BaseView; it only offers
 * the two constructors the native runtime uses, from an existing handle or from a nib coder.
 */
using System;
using AppKit;
using Foundation;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedGoogleDriveView")]
    public partial class EmbeddedGoogleDriveView : Client.BaseView
    {
        public EmbeddedGoogleDriveView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedGoogleDriveView(NSCoder coder) : base(coder)
        {
        }
    }
}
