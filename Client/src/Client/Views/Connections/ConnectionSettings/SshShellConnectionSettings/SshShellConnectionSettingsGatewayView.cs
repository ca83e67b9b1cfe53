/*
 * Edits how an SSH shell connection reaches its host through a gateway: no gateway, an ordered
 * list kept in a ListStore, or a linked gateway connection chosen in a combo. The add, edit,
 * delete and move handlers change the store and then call SetControlStates. That method shows the
 * controls for the chosen mode and enables the buttons from the selection. SaveInConnection stores
 * the mode, the gateways and the linked connection, then resets the single-gateway host,
 * credential and key fields to fixed defaults.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public partial class SshShellConnectionSettingsGatewayView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// SetControlStates runs after LoadSettings, so the first visibility and button states
        /// reflect the loaded mode and rows.
        /// </summary>
        public SshShellConnectionSettingsGatewayView(Connection connection, ConnectionEngine engine): base(engine, connection)
        {
            LoadSettings(connection);
            SetControlStates();
        }

        /// <summary>
        /// Builds a new list on each read from column SSH_GATEWAY_VALUE, in store order, and skips
        /// rows whose value is not an SSHGateway. The callback returns false so that Foreach
        /// continues to the last row.
        /// </summary>
        private List<SSHGateway> SshGatewaysList
        {
            get
            {
                var sshGatewayList = new List<SSHGateway>();
                
                this.storeTvSSHGateway.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, SSH_GATEWAY_VALUE) is SSHGateway gateway))
                        return false;

                    sshGatewayList.Add(gateway);

                    return false;
                });

                return sshGatewayList;
            }
        }

        public override bool SaveInConnection(Connection connection)
        {
            var sshGateways = SshGatewaysList;

            var mode = this.cbGatewayMode.GetSelectedValue<SSHGatewayMode>();
         
            connection.Terminal.UseSSHGateway = mode != SSHGatewayMode.None;
            // The list is stored whatever the mode, so rows kept while Linked or None is selected
            // are still saved.
            connection.Terminal.SSHGateways = sshGateways.Count > 0 ? sshGateways.ToArray() : Array.Empty<SSHGateway>();

            VPNManager.SetCurrentSSHGatewayMode(connection, mode);

            // ID of the chosen linked connection, or an empty string when none is chosen.
            connection.Terminal.LinkedSSHGateway = this.cbSSHGateways.GetSelectedValue<Connection>()?.ID.ToString() ?? string.Empty; 
            // Gateway details are held only in SSHGateways or the linked connection, so each
            // per-connection gateway field below gets a fixed default on every save.
            connection.Terminal.SSHGatewayHost = string.Empty;
            connection.Terminal.SSHGatewayPort = 0;
            connection.Terminal.SSHGatewayUsername = string.Empty;
            connection.Terminal.SSHGatewayPassword = string.Empty;
            connection.Terminal.SSHGatewayCredentialSource = ToolCredentialSource.Manual;
            connection.Terminal.SSHGatewayCredentialConnectionID = string.Empty;
            connection.Terminal.SSHGatewayCredentialDynamicValue = string.Empty;
            connection.Terminal.SSHGatewayCredentialDynamicDescription = string.Empty;
            connection.Terminal.SSHGatewayCredentialConnectionGroup = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyType = PrivateKeyType.PuTTY;
            connection.Terminal.SSHGatewayPrivateKeyConnectionID = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyFileName = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyData = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyPassPhrase = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase = true;
            connection.Terminal.SSHGatewayPrivateVaultString = string.Empty;
            connection.Terminal.SSHGatewayPublicKeyValue = string.Empty;
            connection.Terminal.SSHGatewayPublicKeyComment = string.Empty;
            
            return true;
        }

        private void OnAddSSHGateway(object sender, EventArgs args)
        {
            // The dialog starts from a new SSHGateway. Only Ok appends a row, with host, port and
            // the gateway object in columns 0, 1 and 2.
            using var window = new EditSSHGatewayWindow(new SSHGateway(), this.Connection);

            if (window.Run() != (int) Gtk.ResponseType.Ok) return;

            var sshGateway = window.GetSSHGateway();

            this.storeTvSSHGateway.AppendValues(sshGateway.Host, sshGateway.Port, sshGateway);

            SetControlStates();
        }

        private void OnEditSSHGateway(object sender, EventArgs args)
        {
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter)) return;
            // The selected row's gateway goes to the dialog, and on Ok all three columns of that
            // same row are overwritten.
            if (!(this.storeTvSSHGateway.GetValue(iter, SSH_GATEWAY_VALUE) is SSHGateway userlist)) return;

            using var window = new EditSSHGatewayWindow(userlist, this.Connection);

            if (window.Run() != (int) Gtk.ResponseType.Ok) return;

            var sshGateway = window.GetSSHGateway();
            this.storeTvSSHGateway.SetValues(iter, sshGateway.Host, sshGateway.Port, sshGateway);
            SetControlStates();
        }

        private void OnDeleteSSHGateway(object sender, EventArgs args)
        {
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter))return;
            // The row is removed only after a Yes to the confirmation.
            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes) return;
            this.storeTvSSHGateway.Remove(ref iter);
            SetControlStates();
        }

        private void OnMoveUpSSHGateway(object sender, EventArgs args)
        {
            // SetControlStates enables Move Up only when the selected row has a row above it. So
            // iter2 normally points at that row, and MoveBefore swaps the two.
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter1)) return;

            var iter2 = iter1;
            this.storeTvSSHGateway.IterPrevious(ref iter2);

            this.storeTvSSHGateway.MoveBefore(iter1, iter2);
            SetControlStates();
        }

        private void OnMoveDownSSHGateway(object sender, EventArgs args)
        {
            // Likewise, Move Down is enabled only when a row below exists, and MoveAfter swaps the
            // selected row with it.
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter1)) return;
          
            var iter2 = iter1;
            this.storeTvSSHGateway.IterNext(ref iter2);

            this.storeTvSSHGateway.MoveAfter(iter1, iter2);
            SetControlStates();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnConnectThroughSSHToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void SetControlStates()
        {
            // List shows the gateway frame, Linked shows the label and combo, and any other mode
            // hides both.
            var mode = this.cbGatewayMode.GetSelectedValue<SSHGatewayMode>();
          
            this.frmSSHGatewayList.Visible = mode == SSHGatewayMode.List;
            lblGateway.Visible = cbSSHGateways.Visible = mode == SSHGatewayMode.Linked;

            var gateway = this.tvSSHGateway.GetSelectedValue<SSHGateway>(SSH_GATEWAY_VALUE);

            this.butEditSSHGateway.Sensitive = gateway != null;
            this.butDeleteSSHGateway.Sensitive = gateway != null;

            // With no selection, all four row buttons are disabled, which overrides the two lines
            // above.
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter1))
            {
                this.butEditSSHGateway.Sensitive = false;
                this.butDeleteSSHGateway.Sensitive = false;
                this.butMoveUpSSHGateway.Sensitive = false;
                this.butMoveDownSSHGateway.Sensitive = false;
                return;
            }
     
            var iter2 = iter1;
            var iter3 = iter1;
            // Each neighbour check uses its own copy of the iterator. With three rows and the
            // first selected, Up is disabled and Down enabled; with the last selected, it is the
            // reverse.
            var upGateway = this.storeTvSSHGateway.IterPrevious(ref iter2);
            var downGateway = this.storeTvSSHGateway.IterNext(ref iter3);
            this.butMoveUpSSHGateway.Sensitive = upGateway;
            this.butMoveDownSSHGateway.Sensitive = downGateway;
        }

        /// <summary>
        /// Event handler form of SetControlStates for the controls wired to it.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Column that holds the SSHGateway object; columns 0 and 1 hold the host and port.
        /// </summary>
        private const int SSH_GATEWAY_VALUE = 2;

        [Builder.Object] private readonly Frame frmSSHGatewayList = null;
        [Builder.Object] private readonly Button butEditSSHGateway = null;
        [Builder.Object] private readonly Button butDeleteSSHGateway = null;
        [Builder.Object] private readonly Button butMoveUpSSHGateway = null;
        [Builder.Object] private readonly Button butMoveDownSSHGateway = null;
        [Builder.Object] private readonly ComboBox cbGatewayMode = null;
        [Builder.Object] private readonly ComboBox cbSSHGateways = null;
        [Builder.Object] private readonly TreeView tvSSHGateway = null;
        [Builder.Object] private readonly Label lblGateway = null;
        [Builder.Object] private readonly ListStore storeTvSSHGateway = null;
        [Builder.Object] private readonly ListStore storeCBGateways = null;
        [Builder.Object] private readonly ListStore storeGatewayMode = null;
    }
}
