/*
 * Edits one VPNConnectionCommand in a modal dialog. The constructor fills the mode combo and every
 * field from the command. Choosing a mode in cbMode triggers OnModeChange, which switches the
 * stack to the custom-shell, route or delay page and decides whether running as administrator is
 * allowed. OnOk copies every field back into the same command object, whatever the mode, then
 * closes with Ok. Callers read the edited command from VpnConnectionCommand.
 */
using System;
using Builder = Gtk.Builder;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.VPN
{
    public class CustomVPNCommandWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indexes into storeMode: the shown name in column 0 and the enum value in column
        /// 1, which OnModeChange and OnOk cast back to VPNConnectionCommandType.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;
#pragma warning disable CS0649
        [Builder.ObjectAttribute] private readonly Entry txtName;
        [Builder.ObjectAttribute] private readonly CheckButton chkAfterConnectVpnCommandEnabled;
        [Builder.ObjectAttribute] private readonly CheckButton chkBeforeDisconnectVpnCommandEnabled;
        [Builder.ObjectAttribute] private readonly CheckButton chkRunAsAdministrator;
        [Builder.ObjectAttribute] private readonly ComboBox cbMode;
        [Builder.ObjectAttribute] private readonly ListStore storeMode;
        [Builder.ObjectAttribute] private readonly Stack stack;
        [Builder.ObjectAttribute] private readonly Entry txtAfterConnectRun;
        [Builder.ObjectAttribute] private readonly Entry txtBeforeVpnDisconnectRun;
        [Builder.ObjectAttribute] private readonly Entry txtIP;
        [Builder.ObjectAttribute] private readonly Entry txtMetric;
        [Builder.ObjectAttribute] private readonly Entry txtMask;
        [Builder.ObjectAttribute] private readonly Entry txtInterface;
        [Builder.ObjectAttribute] private readonly CheckButton chkUseVpnIP;
        [Builder.ObjectAttribute] private readonly Entry txtGateway;
        [Builder.ObjectAttribute] private readonly SpinButton sbDelay;
#pragma warning restore CS0169

        public CustomVPNCommandWindow(VPNConnectionCommand command) : this(command, BuilderHelper.CreateBuilder())
        {
        }

        private CustomVPNCommandWindow(VPNConnectionCommand command, Builder builder) :
            base(builder.GetRawOwnedObject("CustomVPNCommandWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // With a null command nothing is loaded, and VpnConnectionCommand stays null.
            if (command == null) return;

            VpnConnectionCommand = command;

            // Fills cbMode with the localized command types and uses the predicate to select the
            // command's current type.
            cbMode.PopulateLocalized(value => value == VpnConnectionCommand.VPNConnectionCommandType,
                new[] { VPNConnectionCommandType.NonAdminShell }, null);

            txtName.Text = VpnConnectionCommand.Name;
            chkRunAsAdministrator.Active = VpnConnectionCommand.RunAsAdmin;

            chkBeforeDisconnectVpnCommandEnabled.Active = VpnConnectionCommand.IsBeforeDisconnectCommandEnabled;
            chkAfterConnectVpnCommandEnabled.Active = VpnConnectionCommand.IsAfterConnectCommandEnabled;
            txtAfterConnectRun.Text = VpnConnectionCommand.AfterConnect;
            txtBeforeVpnDisconnectRun.Text = VpnConnectionCommand.BeforeDisconnect;
            
            txtIP.Text = VpnConnectionCommand.RouteIP;
            txtMask.Text = VpnConnectionCommand.RouteMask;
            txtInterface.Text = VpnConnectionCommand.RouteInterface;
            txtMetric.Text = VpnConnectionCommand.RouteMetric;
            txtGateway.Text = VpnConnectionCommand.RouteGateway;
            chkUseVpnIP.Active = VpnConnectionCommand.RouteIsGatewayVpnIp;

            sbDelay.Value = VpnConnectionCommand.Delay;
        }
        
        public VPNConnectionCommand VpnConnectionCommand { get; private set; }

        private void OnModeChange(object sender, EventArgs args)
        {
            // Nothing changes while no row is active.
            if (!cbMode.GetActiveIter(out var selection)) return;

            // Stays false for both shell types and for Route, which keeps the administrator check
            // box enabled. Delay sets it to true, which disables the check box.
            bool nonAdminShellRights = false;
            var selectedType = (VPNConnectionCommandType) storeMode.GetValue(selection, COMBOBOX_COLUMN_VALUE);
            switch (selectedType)
            {
                // Both shell types share the "custom" page.
                case VPNConnectionCommandType.NonAdminShell:      // fallthrough
                case VPNConnectionCommandType.AdminShell:
                {
                    stack.SetVisibleChildFull("custom", StackTransitionType.None);
                    break;
                }
                case VPNConnectionCommandType.Route:
                {
                    stack.SetVisibleChildFull("route", StackTransitionType.None);
                    break;
                }
                case VPNConnectionCommandType.Delay:
                {
                    stack.SetVisibleChildFull("delay", StackTransitionType.None);
                    nonAdminShellRights = true;
                    break;
                }
            }

            chkRunAsAdministrator.Sensitive = !nonAdminShellRights;
        }

        /// <summary>
        /// When the VPN IP is used as the gateway, the typed gateway field is disabled, but OnOk
        /// still saves its text.
        /// </summary>
        private void OnUseVpnIpToggle(object sender, EventArgs args)
        {
            txtGateway.Sensitive = !chkUseVpnIP.Active;
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Without an active mode, OnOk returns at once: the dialog stays open and the command
            // is unchanged.
            if (!cbMode.GetActiveIter(out var selection)) return;

            // Values from every page are stored, so data typed on a page other than the chosen
            // mode's page is kept in the command too.
            VpnConnectionCommand.VPNConnectionCommandType = 
                (VPNConnectionCommandType) storeMode.GetValue(selection, COMBOBOX_COLUMN_VALUE);
            VpnConnectionCommand.Name = txtName.Text;
            VpnConnectionCommand.RunAsAdmin = chkRunAsAdministrator.Active;
            
            VpnConnectionCommand.IsBeforeDisconnectCommandEnabled = chkBeforeDisconnectVpnCommandEnabled.Active;
            VpnConnectionCommand.IsAfterConnectCommandEnabled = chkAfterConnectVpnCommandEnabled.Active;
            VpnConnectionCommand.AfterConnect = txtAfterConnectRun.Text;
            VpnConnectionCommand.BeforeDisconnect = txtBeforeVpnDisconnectRun.Text;

            VpnConnectionCommand.RouteIP = txtIP.Text;
            VpnConnectionCommand.RouteMask = txtMask.Text;
            VpnConnectionCommand.RouteInterface = txtInterface.Text;
            VpnConnectionCommand.RouteMetric = txtMetric.Text;
            VpnConnectionCommand.RouteGateway = txtGateway.Text;
            VpnConnectionCommand.RouteIsGatewayVpnIp = chkUseVpnIP.Active;

            VpnConnectionCommand.Delay = sbDelay.ValueAsInt;

            // The response is raised only after every field has been copied, so a caller acting on
            // Ok sees the complete command.
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
