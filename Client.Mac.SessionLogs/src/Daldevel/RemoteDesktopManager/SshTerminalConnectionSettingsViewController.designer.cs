using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class SshTerminalConnectionSettingsViewController
    {
        [Outlet]
        AppKit.NSArrayController acCommands { get; set; }

        [Outlet]
        AppKit.NSArrayController acTabs { get; set; }

        [Outlet]
        AppKit.NSButton butChangeFont { get; set; }

        [Outlet]
        Client.Controls.PrivateKeyView pkGatewayPrivateKeyView { get; set; }

        [Outlet]
        Client.Controls.PrivateKeyView pkPrivateKeyView { get; set; }

        [Outlet]
        Client.Controls.PortSelectorView psGatewayPort { get; set; }

        [Outlet]
        Client.Controls.PortSelectorView psPort { get; set; }

        [Outlet]
        Client.Controls.PortSelectorView psProxyPort { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvGatewayPassword { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvProxyPassword { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvSmartcardPin { get; set; }

        [Outlet]
        AppKit.NSTableView tvCommands { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (acCommands != null) {
                acCommands.Dispose ();
                acCommands = null;
            }

            if (acTabs != null) {
                acTabs.Dispose ();
                acTabs = null;
            }

            if (butChangeFont != null) {
                butChangeFont.Dispose ();
                butChangeFont = null;
            }

            if (pkGatewayPrivateKeyView != null) {
                pkGatewayPrivateKeyView.Dispose ();
                pkGatewayPrivateKeyView = null;
            }

            if (pkPrivateKeyView != null) {
                pkPrivateKeyView.Dispose ();
                pkPrivateKeyView = null;
            }

            if (psGatewayPort != null) {
                psGatewayPort.Dispose ();
                psGatewayPort = null;
            }

            if (psPort != null) {
                psPort.Dispose ();
                psPort = null;
            }

            if (psProxyPort != null) {
                psProxyPort.Dispose ();
                psProxyPort = null;
            }

            if (pvGatewayPassword != null) {
                pvGatewayPassword.Dispose ();
                pvGatewayPassword = null;
            }

            if (pvPassword != null) {
                pvPassword.Dispose ();
                pvPassword = null;
            }

            if (pvProxyPassword != null) {
                pvProxyPassword.Dispose ();
                pvProxyPassword = null;
            }

            if (tvCommands != null) {
                tvCommands.Dispose ();
                tvCommands = null;
            }

            if (pvSmartcardPin != null) {
                pvSmartcardPin.Dispose ();
                pvSmartcardPin = null;
            }
        }
    }
}
