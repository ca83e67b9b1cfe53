/*
 * An AppKit view registered as FtpNativeConnectionSettingsView that the FTP settings controller
 * uses as its root view.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("FtpNativeConnectionSettingsView")]
    public partial class FtpNativeConnectionSettingsView : BaseView
    {
        public FtpNativeConnectionSettingsView(IntPtr handle) : base (handle)
        {

        }

        [Export("initWithCoder:")]
        public FtpNativeConnectionSettingsView(NSCoder coder) : base(coder)
        {

        }
    }
}
