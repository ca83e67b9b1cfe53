using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    partial class FtpNativeConnectionSettingsViewController
    {
        [Outlet]
        AppKit.NSView cvMessage { get; set; }

        [Outlet]
        Client.Controls.PrivateKeyView pkSSHPrivateKey { get; set; }

        [Outlet]
        Client.Controls.PortSelectorView psFTPPort { get; set; }

        [Outlet]
        Client.Controls.PortSelectorView psProxyPort { get; set; }

        [Outlet]
        Client.Controls.PortSelectorView psSSHPort { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvFTPPassword { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvProxyPassword { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvSSHPassword { get; set; }

        [Outlet]
        AppKit.NSTextField txtPath { get; set; }

        void ReleaseDesignerOutlets ()
		{
            if (cvMessage != null) {
                cvMessage.Dispose ();
                cvMessage = null;
            }

            if (pkSSHPrivateKey != null) {
                pkSSHPrivateKey.Dispose ();
                pkSSHPrivateKey = null;
            }

            if (psFTPPort != null) {
                psFTPPort.Dispose ();
                psFTPPort = null;
            }

            if (psProxyPort != null) {
                psProxyPort.Dispose ();
                psProxyPort = null;
            }

            if (psSSHPort != null) {
                psSSHPort.Dispose ();
                psSSHPort = null;
            }

            if (pvFTPPassword != null) {
                pvFTPPassword.Dispose ();
                pvFTPPassword = null;
            }

            if (pvProxyPassword != null) {
                pvProxyPassword.Dispose ();
                pvProxyPassword = null;
            }

            if (pvSSHPassword != null) {
                pvSSHPassword.Dispose ();
                pvSSHPassword = null;
            }

            if (txtPath != null) {
                txtPath.Dispose ();
                txtPath = null;
            }
        }
    }
}
