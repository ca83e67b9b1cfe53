/*
 * Edits the advanced VPN options of one connection: the ordered list of route commands, online and
 * offline toggles, the close-after timer, adapter detection waits, and the reconnect and wait-type
 * combos. The constructor fills the widgets from Connection.VPN through LoadInControls, and
 * SaveInConnection later copies the widget values into whichever Connection it is given.
 * SetControlStates recomputes which controls are enabled and is rerun on close-after toggles, on
 * selection changes and after each move. The wait-type combo decides the layout: Batch enables the
 * command list and shows the adapter page, and any other type shows the time page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Utils;

namespace Client.Views.Connections.VPNSettings
{
    public partial class AdvancedVPNSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column indexes into the two-column combo stores: the display name, then the enum value
        /// that is read back on save.
        /// </summary>
        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;
        /// <summary>
        /// Column layout of storeCommands: name, after-connect text, before-disconnect text, and
        /// the VPNConnectionCommand object; the text columns are for display only, and saving reads
        /// just the object column.
        /// </summary>
        private const int COMMANDS_COLUMN_NAME = 0;
        private const int COMMANDS_COLUMN_AFTER_CONNECT_COMMAND = 1;
        private const int COMMANDS_COLUMN_BEFORE_CONNECT_COMMAND = 2;
        private const int COMMANDS_COLUMN_VALUE = 3;

#pragma warning disable 169, 649
        [Gtk.Builder.Object] private readonly Gtk.Frame frameAdvanced;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkGoOfflineOnConnect;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkCloseConnectionAfterTime;
        [Gtk.Builder.Object] private readonly Gtk.SpinButton sbCloseConnectionAfterTime;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkEnableAutoDetectIsOnlineVPN;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkGoOnlineOnDisconnectAfter;
        [Gtk.Builder.Object] private readonly Gtk.SpinButton sbGoOnlineOnDisconnectDelay;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkUseAdapterToDetectOpened;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbVPNReconnectMode;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeVPNReconnectMode;
        [Gtk.Builder.Object] private readonly Gtk.Frame frameAfterExecuteWait;
        [Gtk.Builder.Object] private readonly Gtk.Stack stackWait;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbVPNTimeConfig;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeVPNTimeConfig;
        [Gtk.Builder.Object] private readonly Gtk.SpinButton sbVPNExistingSessionWaitTime;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtNetworkAdapter;
        [Gtk.Builder.Object] private readonly Gtk.Button butBrowseNetworkAdapter;
        [Gtk.Builder.Object] private readonly Gtk.SpinButton sbAdapterIPWaitTime;
        [Gtk.Builder.Object] private readonly Gtk.SpinButton sbAdapterAfterIPDelayMilliseconds;
        [Gtk.Builder.Object] private readonly Gtk.Frame frameCommands;
        [Gtk.Builder.Object] private readonly Gtk.TreeView tvCommands;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeCommands;
        [Gtk.Builder.Object] private readonly Gtk.Button butMoveUp;
        [Gtk.Builder.Object] private readonly Gtk.Button butMoveDown;
        [Gtk.Builder.Object] private readonly Gtk.Button butAdd;
        [Gtk.Builder.Object] private readonly Gtk.Button butEdit;
        [Gtk.Builder.Object] private readonly Gtk.Button butDelete;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkAfterConnectVpnCommandEnabled;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkRunRoutesInBatch;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkBeforeDisconnectVpnCommandEnabled;
#pragma warning restore 169, 649

        /// <summary>
        /// The controls are loaded before the handlers are attached, and LoadInControls already
        /// ends with SetControlStates, so the initial state does not depend on Toggled or Changed
        /// firing.
        /// </summary>
        public AdvancedVPNSettingsView(ConnectionEngine engine, Connection connection)
            : base(engine, connection, ConnectionEditMode.Standalone)
        {
            LoadInControls();

            chkCloseConnectionAfterTime.Toggled += (sender, args) => SetControlStates();
            tvCommands.Selection.Changed += (sender, args) => SetControlStates();
        }

        /// <summary>
        /// Read only by SetControlStates, and while false the whole view is insensitive; the
        /// constructor runs SetControlStates while this is still false, so a caller that sets it
        /// must call SetControlStates again for the view to become editable.
        /// </summary>
        public bool VPNEnabled { get; set; }

        /// <summary>
        /// Null when no row is selected, which callers treat as nothing to act on.
        /// </summary>
        private VPNConnectionCommand CurrentVPNConnectionCommand => tvCommands.Selection?.CountSelectedRows() > 0 ? Client.Utils.WidgetUtils.GetSelectedValue<VPNConnectionCommand>(tvCommands, COMMANDS_COLUMN_VALUE) : null;

        /// <summary>
        /// Falls back to Time when the combo has no active item, so both the layout switch and the
        /// saved wait type default to the time-based wait.
        /// </summary>
        private VPNConnectionWaitType CurrentWaitType => cbVPNTimeConfig.GetActiveIter(out var iter) ? (VPNConnectionWaitType)storeVPNTimeConfig.GetValue(iter, COMBO_BOX_VALUE) : VPNConnectionWaitType.Time;

        public override bool SaveInConnection(Connection connection)
        {
            // Commands
            var listCommands = new List<VPNConnectionCommand>();
            // Returning true ends the Foreach walk and false continues it, so rows are collected
            // in display order up to the first row whose value column holds no
            // VPNConnectionCommand; that display order is the saved order.
            storeCommands.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, COMMANDS_COLUMN_VALUE) is VPNConnectionCommand command))
                {
                    return true;
                }

                listCommands.Add(command);
                return false;
            });
            connection.VPN.VPNConnectionCommands = listCommands.ToArray();

            connection.VPN.IsAfterConnectCommandEnabled = chkAfterConnectVpnCommandEnabled.Active;
            connection.VPN.IsBeforeDisconnectCommandEnabled = chkBeforeDisconnectVpnCommandEnabled.Active;
            connection.VPN.RunRoutesInBatch = chkRunRoutesInBatch.Active;
            connection.VPN.GoOfflineOnConnect = chkGoOfflineOnConnect.Active;
            connection.VPN.GoOnlineOnDisconnect = chkGoOnlineOnDisconnectAfter.Active;
            connection.VPN.GoOnlineOnDisconnectDelay = sbGoOnlineOnDisconnectDelay.ValueAsInt;
            connection.VPN.UseAdapterToDetectOpened = chkUseAdapterToDetectOpened.Active;

            // ReconnectMode is overwritten only when a combo item is active; with none active the
            // connection keeps its previous value.
            if (cbVPNReconnectMode.GetActiveIter(out var vpnReconnectModeIter))
            {
                connection.VPN.ReconnectMode = (VPNReconnectMode)storeVPNReconnectMode.GetValue(vpnReconnectModeIter, COMBO_BOX_VALUE);
            }

            // The DefaultBoolean is reduced to Yes or No, so a stored value other than Yes loads
            // unchecked and is saved back as No.
            connection.VPN.EnableAutoDetectIsOnlineVPN = chkEnableAutoDetectIsOnlineVPN.Active ? DefaultBoolean.Yes : DefaultBoolean.No;
            connection.VPN.ExistingSessionWaitTime = sbVPNExistingSessionWaitTime.ValueAsInt;
            connection.VPN.AdapterIPWaitTime = sbAdapterIPWaitTime.ValueAsInt;
            connection.VPN.AdapterAfterIPDelayMilliseconds = sbAdapterAfterIPDelayMilliseconds.ValueAsInt;
            connection.VPN.AdapterName = txtNetworkAdapter.Text;
            connection.VPN.VPNConnectionWaitType = CurrentWaitType;

            // 0 means do not close: checked with the spin button at 30 saves 30, and unchecked
            // saves 0 whatever the spin button shows.
            connection.VPN.CloseConnectionAfterTime = chkCloseConnectionAfterTime.Active ? sbCloseConnectionAfterTime.ValueAsInt : 0;

            return true;
        }

        public void SetControlStates()
        {
            // Disables the whole view when VPN is off or when the connection's VPN uses the
            // link-type descriptor.
            Sensitive = VPNEnabled && !(Connection.VPN.VPNTypeDescriptor is Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.VPNLinkTypeDescriptor);

            VPNConnectionCommand command = null;
            var canMoveUp = false;
            var canMoveDown = false;

            // IterPrevious and IterNext move copies of the selected iter and return false at the
            // first or last row; with three rows and the first selected, up stays disabled and
            // down is enabled.
            if (tvCommands.Selection?.GetSelected(out var selectedIter) ?? false)
            {
                command = CurrentVPNConnectionCommand;

                var previousIter = selectedIter;
                var nextIter = selectedIter;

                canMoveUp = storeCommands.IterPrevious(ref previousIter);
                canMoveDown = storeCommands.IterNext(ref nextIter);
            }

            butMoveUp.Sensitive = command != null && canMoveUp;
            butMoveDown.Sensitive = command != null && canMoveDown;
            butEdit.Sensitive = command != null;
            butDelete.Sensitive = command != null;

            // Each spin button is usable only while its check box is on.
            sbCloseConnectionAfterTime.Sensitive = chkCloseConnectionAfterTime.Active;
            sbGoOnlineOnDisconnectDelay.Sensitive = chkGoOnlineOnDisconnectAfter.Active;
        }

        /// <summary>
        /// Shows the connection's VPN settings, the inverse of SaveInConnection: the command rows in
        /// their saved order, then the check boxes, spin buttons and the two enum combos.
        /// </summary>
        private void LoadInControls()
        {
            var vpn = Connection.VPN;
            storeCommands.Clear();
            // A null command array loads as an empty list, and the two text columns are built with
            // the literal $GATEWAY$ token.
            foreach (var command in vpn.VPNConnectionCommands ?? [])
            {
                storeCommands.AppendValues(command.Name, command.GetAfterConnectShellCommand("$GATEWAY$"), command.GetBeforeDisconnectShellCommand("$GATEWAY$"), command);
            }

            chkAfterConnectVpnCommandEnabled.Active = vpn.IsAfterConnectCommandEnabled;
            chkBeforeDisconnectVpnCommandEnabled.Active = vpn.IsBeforeDisconnectCommandEnabled;
            chkRunRoutesInBatch.Active = vpn.RunRoutesInBatch;
            chkGoOfflineOnConnect.Active = vpn.GoOfflineOnConnect;
            chkGoOnlineOnDisconnectAfter.Active = vpn.GoOnlineOnDisconnect;
            sbGoOnlineOnDisconnectDelay.Value = vpn.GoOnlineOnDisconnectDelay;
            chkUseAdapterToDetectOpened.Active = vpn.UseAdapterToDetectOpened;
            chkEnableAutoDetectIsOnlineVPN.Active = vpn.EnableAutoDetectIsOnlineVPN == DefaultBoolean.Yes;
            sbVPNExistingSessionWaitTime.Value = vpn.ExistingSessionWaitTime;
            sbAdapterIPWaitTime.Value = vpn.AdapterIPWaitTime;
            sbAdapterAfterIPDelayMilliseconds.Value = vpn.AdapterAfterIPDelayMilliseconds;
            txtNetworkAdapter.Text = vpn.AdapterName ?? string.Empty;

            // The check box has no stored flag of its own: a delay above 0 checks it.
            chkCloseConnectionAfterTime.Active = vpn.CloseConnectionAfterTime > 0;
            sbCloseConnectionAfterTime.Value = vpn.CloseConnectionAfterTime;

            // Each combo is given the stored enum value; the layout call below reads the wait type
            // back from cbVPNTimeConfig, so it must come after these.
            cbVPNReconnectMode.PopulateLocalized(vpn.ReconnectMode);
            cbVPNTimeConfig.PopulateLocalized(vpn.VPNConnectionWaitType);
            OnAfterExecuteWaitChange(this, EventArgs.Empty);
            SetControlStates();
        }

        #region Event

        /// <summary>
        /// Edits a new VPNConnectionCommand in a modal dialog and appends it as the last row only
        /// on Ok; the finally block disposes the dialog on cancel as well.
        /// </summary>
        private void OnAddCommand(object sender, EventArgs args)
        {
            var window = new Windows.VPN.CustomVPNCommandWindow(new VPNConnectionCommand());
            try
            {
                if ((Gtk.ResponseType)window.Run() != Gtk.ResponseType.Ok)
                {
                    return;
                }

                var command = window.VpnConnectionCommand;
                storeCommands.AppendValues(command.Name, command.GetAfterConnectShellCommand("$GATEWAY$"), command.GetBeforeDisconnectShellCommand("$GATEWAY$"), command);
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// LoadInControls also calls this directly with EventArgs.Empty, so it must not depend on
        /// its arguments.
        /// </summary>
        private void OnAfterExecuteWaitChange(object sender, EventArgs args)
        {
            frameCommands.Sensitive = CurrentWaitType == VPNConnectionWaitType.Batch;
            stackWait.SetVisibleChildFull(CurrentWaitType == VPNConnectionWaitType.Batch ? "Adapter" : "Time", Gtk.StackTransitionType.None);
        }

        private void OnBrowseNetworkAdapter(object sender, EventArgs args)
        {
            // The dialog gets the current adapter name, and the text box changes only when it
            // returns Ok.
            var window = new Windows.SelectNetworkAdapterWindow(txtNetworkAdapter.Text);
            if ((Gtk.ResponseType)window.Run() == Gtk.ResponseType.Ok)
            {
                txtNetworkAdapter.Text = window.AdapterName;
            }

            window.Dispose();
        }

        private void OnDeleteCommand(object sender, EventArgs args)
        {
            if (!tvCommands.Selection.GetSelected(out var iter))
            {
                return;
            }

            // Only the store changes here; the connection is updated when SaveInConnection walks
            // the rows.
            storeCommands.Remove(ref iter);
        }

        private void OnEditCommand(object sender, EventArgs args)
        {
            // Does nothing when no row is selected or the row holds no command object.
            if (!tvCommands.Selection.GetSelected(out var iter) || !(storeCommands.GetValue(iter, COMMANDS_COLUMN_VALUE) is VPNConnectionCommand command))
            {
                return;
            }

            var window = new Windows.VPN.CustomVPNCommandWindow(command);
            try
            {
                if ((Gtk.ResponseType)window.Run() != Gtk.ResponseType.Ok)
                {
                    return;
                }

                var updatedCommand = window.VpnConnectionCommand;
                // Rewrites all four columns of the same row, so the command keeps its place in the
                // list.
                storeCommands.SetValues(iter, updatedCommand.Name, updatedCommand.GetAfterConnectShellCommand("$GATEWAY$"), updatedCommand.GetBeforeDisconnectShellCommand("$GATEWAY$"), updatedCommand);
            }
            finally
            {
                window.Dispose();
            }
        }

        private void OnMoveDownCommand(object sender, EventArgs args)
        {
            if (!tvCommands.Selection.GetSelected(out var iter))
            {
                return;
            }

            // MoveAfter puts the selected row after its next sibling, and the buttons are then
            // recomputed because the row's neighbours have changed.
            var nextIter = iter;
            storeCommands.IterNext(ref nextIter);
            storeCommands.MoveAfter(iter, nextIter);
            SetControlStates();
        }

        private void OnMoveUpCommand(object sender, EventArgs args)
        {
            if (!tvCommands.Selection.GetSelected(out var iter))
            {
                return;
            }

            // Mirrors move down: MoveBefore puts the row ahead of its previous sibling, then the
            // buttons are recomputed.
            var previousIter = iter;
            storeCommands.IterPrevious(ref previousIter);
            storeCommands.MoveBefore(iter, previousIter);
            SetControlStates();
        }

        private void OnSetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        #endregion
    }
}
