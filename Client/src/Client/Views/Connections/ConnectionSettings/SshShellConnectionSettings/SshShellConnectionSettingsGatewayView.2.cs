using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    /// <summary>
    /// The SSH shell connection settings Gateway tab.
    /// </summary>
    public partial class SshShellConnectionSettingsGatewayView : BaseSshShellConnectionSettingsView
    {
        #region Constants

        /// <summary>
        /// Column index in storeTvSSHGateway that holds the SSHGateway object; columns 0 and 1 hold
        /// the host and port shown in the tree view. Every read and write of the store uses this
        /// index, so the column order must match the AppendValues and SetValues calls.
        /// </summary>
        private const int SSH_GATEWAY_VALUE = 2;

        #endregion

        #region Properties

        /// <summary>
        /// Rebuilds the gateway chain from the store on every read, in display order, so the Move
        /// Up and Move Down buttons directly change the order that gets saved. Rows whose third
        /// column is not an SSHGateway are skipped; an empty store gives an empty list, never null.
        /// </summary>
        private List<SSHGateway> SshGatewaysList
        {
            get
            {
                List<SSHGateway> list = new List<SSHGateway>();

                // Returning false from the Foreach callback means "keep iterating", so every row
                // is visited, including the rows after a skipped one.
                storeTvSSHGateway.Foreach((model, path, iter) =>
                {
                    var value = model.GetValue(iter, SSH_GATEWAY_VALUE) as SSHGateway;

                    if (value == null)
                        return false;

                    list.Add(value);

                    return false;
                });
                return list;
            }
        }

        #endregion

        #region Widgets

        [Gtk.Builder.Object]
        private readonly Gtk.Frame frmSSHGatewayList;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butEditSSHGateway;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butDeleteSSHGateway;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butMoveUpSSHGateway;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butMoveDownSSHGateway;

        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbGatewayMode;

        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbSSHGateways;

        [Gtk.Builder.Object]
        private readonly Gtk.TreeView tvSSHGateway;

        [Gtk.Builder.Object]
        private readonly Gtk.Label lblGateway;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore storeTvSSHGateway;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore storeCBGateways;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore storeGatewayMode;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SshShellConnectionSettingsGatewayView"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="engine">The engine.</param>
        public SshShellConnectionSettingsGatewayView(Connection connection, ConnectionEngine engine) : base(connection, engine)
        {
            // Settings are loaded before the control states are computed, because SetControlStates
            // reads the selected gateway mode and the selected row.
            LoadSettings(connection);

            SetControlStates();
        }

        /// <summary>
        /// Saves the information displayed in this tab in a connection.
        /// </summary>
        /// <param name="connection">The connection object.</param>
        /// <returns><see langword="true"/> if the connection is successfully saved; otherwise, <see langword="false"/>.</returns>
        public override bool SaveInConnection(Connection connection)
        {
            // The chain is read once, before the connection is changed, so the saved array and the
            // mode below come from the same snapshot of the store.
            var gateways = this.SshGatewaysList;


            var mode = WidgetUtils.GetSelectedValue<SSHGatewayMode>(cbGatewayMode);
            // Any mode whose numeric value is not zero turns the gateway on. The list and the
            // linked entry are both saved whatever the mode, so switching modes does not discard
            // the other mode's data.
            connection.Terminal.UseSSHGateway = (uint)mode != 0;
            // An empty chain is stored as an empty array rather than null.
            connection.Terminal.SSHGateways = gateways.Count > 0 ? gateways.ToArray() : new SSHGateway[] { };
            VPNManager.SetCurrentSSHGatewayMode(connection, mode);
            // With no linked entry selected, this stores an empty string instead of null.
            connection.Terminal.LinkedSSHGateway = WidgetUtils.GetSelectedValue<Connection>(cbSSHGateways)?.ID.ToString() ?? string.Empty;

            // Cleanup
            connection.Terminal.SSHGatewayHost = string.Empty;
            // The single-gateway fields are cleared on every save, so only SSHGateways or
            // LinkedSSHGateway carry gateway data afterwards. Prompting for the passphrase is
            // reset to true rather than false.
            connection.Terminal.SSHGatewayPort = 0;
            connection.Terminal.SSHGatewayUsername = string.Empty;
            connection.Terminal.SSHGatewayPassword = string.Empty;
            connection.Terminal.SSHGatewayCredentialSource = ToolCredentialSource.None;
            connection.Terminal.SSHGatewayCredentialConnectionID = string.Empty;
            connection.Terminal.SSHGatewayCredentialDynamicValue = string.Empty;
            connection.Terminal.SSHGatewayCredentialDynamicDescription = string.Empty;
            connection.Terminal.SSHGatewayCredentialConnectionGroup = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyType = 0;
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

        /// <summary>
        /// Shows the entry's gateway mode, its own gateway chain (host, port, gateway) and the SSH gateway
        /// entries it can link to, the linked one selected.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            cbGatewayMode.PopulateLocalized<SSHGatewayMode>(value => value == connection.Terminal.SSHGatewayMode, new[] { SSHGatewayMode.Custom, SSHGatewayMode.List });

            foreach (var gateway in connection.Terminal.SSHGateways ?? Array.Empty<SSHGateway>())
                storeTvSSHGateway.AppendValues(gateway.Host, gateway.Port, gateway);

            foreach (var entry in ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.VPN && c.VPN.Application == VPNApplication.SSHGateway))
            {
                var iter = storeCBGateways.AppendValues(entry.Name, entry);

                if (entry.ID.ToString() == connection.Terminal.LinkedSSHGateway)
                    cbSSHGateways.SetActiveIter(iter);
            }
        }

        #region GUI Events Handling

        /// <summary>
        /// Happens when the Add Gateway button is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnAddSSHGateway(object sender, EventArgs args)
        {
            // The dialog edits a new SSHGateway; a row is added only when it returns Ok, so Cancel
            // leaves the store unchanged.
            using var window = new EditSSHGatewayWindow(new SSHGateway(), Connection);

            if (window.Run() != (int)Gtk.ResponseType.Ok)
                return;

            var gateway = window.GetSSHGateway();

            // The value order must match the store columns: host, port, then the object read
            // through SSH_GATEWAY_VALUE.
            storeTvSSHGateway.AppendValues(gateway.Host, gateway.Port, gateway);

            SetControlStates();
        }

        /// <summary>
        /// Happens when the Edit Gateway button is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnEditSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out var iter))
                return;

            // The row's object is passed to the dialog, and the result from GetSSHGateway replaces
            // the whole row on Ok, which keeps the display columns in step with the object.
            var value = storeTvSSHGateway.GetValue(iter, SSH_GATEWAY_VALUE);

            if (!(value is SSHGateway value1))
                return;

            using var window = new EditSSHGatewayWindow(value1, Connection);

            if (window.Run() != (int)Gtk.ResponseType.Ok)
                return;

            var gateway = window.GetSSHGateway();

            storeTvSSHGateway.SetValues(iter, gateway.Host, gateway.Port, gateway);

            SetControlStates();
        }

        /// <summary>
        /// Happens when the Delete Gateway button is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnDeleteSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out var iter))
                return;

            // The row is removed only on an explicit Yes; closing the message box counts as No.
            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes)
                return;

            storeTvSSHGateway.Remove(ref iter);

            SetControlStates();
        }

        /// <summary>
        /// Happens when the Move Up Gateway button is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnMoveUpSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out var iter))
                return;

            // IterPrevious moves the iterator it is given, so a copy is used and iter still points
            // at the selected row.
            var iter2 = iter;

            storeTvSSHGateway.IterPrevious(ref iter2);
            // On the first row IterPrevious fails; the Move Up button is disabled there by
            // SetControlStates.
            storeTvSSHGateway.MoveBefore(iter, iter2);

            SetControlStates();
        }

        /// <summary>
        /// Happens when the Move Down Gateway button is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnMoveDownSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out var iter))
                return;

            var iter2 = iter;

            storeTvSSHGateway.IterNext(ref iter2);
            // Likewise, the Move Down button is disabled on the last row, where IterNext fails.
            storeTvSSHGateway.MoveAfter(iter, iter2);

            SetControlStates();
        }

        /// <summary>
        /// Happens when the SelectionChange event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Happens when the ConnectThroughSSH event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnConnectThroughSSHToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Sets the controls states.
        /// </summary>
        private void SetControlStates()
        {
            SSHGatewayMode gatewayMode = WidgetUtils.GetSelectedValue<SSHGatewayMode>(cbGatewayMode);
            // Only one editor is shown at a time: the jump-host list for Token mode, and the
            // linked-entry combo box with its label for Linked mode.
            frmSSHGatewayList.Visible = gatewayMode == SSHGatewayMode.Token;

            lblGateway.Visible =
            cbSSHGateways.Visible = gatewayMode == SSHGatewayMode.Linked;

            // Individual gateway
            var selectedIndividualGateway = WidgetUtils.GetSelectedValue<SSHGateway>(tvSSHGateway, SSH_GATEWAY_VALUE);

            butEditSSHGateway.Sensitive =
            butDeleteSSHGateway.Sensitive = selectedIndividualGateway != null;

            // With no row selected, all four buttons are disabled, overriding the result computed
            // just above.
            if (!tvSSHGateway.Selection.GetSelected(out var iter))
            {
                butEditSSHGateway.Sensitive = false;
                butDeleteSSHGateway.Sensitive = false;
                butMoveUpSSHGateway.Sensitive = false;
                butMoveDownSSHGateway.Sensitive = false;
                return;
            }

            var iter2 = iter;
            var iter3 = iter;

            // Copies are used because IterPrevious and IterNext move their argument. For a 3-row
            // list with row 0 selected, prev is false and next is true, so only Move Down is
            // enabled.
            var prev = storeTvSSHGateway.IterPrevious(ref iter2);
            var next = storeTvSSHGateway.IterNext(ref iter3);

            butMoveUpSSHGateway.Sensitive = prev;
            butMoveDownSSHGateway.Sensitive = next;
        }

        /// <summary>
        /// Sets the controls states.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        #endregion
    }
}
