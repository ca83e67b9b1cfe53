/*
 * Edits the CyberArk PSM part of a connection override: two override flags, the privileged account
 * text, the chosen PSM server connection and its connection component. Loading fills the PSM
 * server combo from every CyberArk PSM connection, selects the one whose ID matches the stored ID,
 * then tries to select the stored component. The component list comes from the selected server, so
 * it is rebuilt on each server change. Saving checks for a component first and writes nothing if
 * the check fails.
 */
using System;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;

namespace Client.Views.Connections.Overrides
{
    [OverrideSettingsViewForTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor))]
    public sealed partial class CyberArkPSMConnectionOverrideSettingsView : BaseConnectionOverrideView
    {
        /// <summary>
        /// Column of the component store whose text SetComponent matches against.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly CheckButton chkOverridePrivilegedAccount;
        [Builder.Object]
        private readonly CheckButton chkOverridePSMServer;
        [Builder.Object]
        private readonly Entry txtPrivilegedAccount;
        [Builder.Object]
        private readonly ComboBox cbConnectionComponent;
        [Builder.Object]
        private readonly ComboBox cbPSMServer;
        [Builder.Object]
        private readonly ListStore storeConnectionComponent;
        [Builder.Object]
        private readonly ListStore storePSMServer;
        [Builder.Object]
        private readonly SizeGroup sgPSMServer;
        [Builder.Object]
        private readonly SizeGroup sgPrivilegedAccount;

        public CyberArkPSMConnectionOverrideSettingsView(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode) : base(connection, connectionOverride, overrideMode)
        {
            // The controls are filled as soon as the view is built, so a new view already shows
            // the override's current values.
            LoadConnectionInControls(connectionOverride);
        }

        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            chkOverridePrivilegedAccount.Active = connectionOverride.OverrideCyberArkPrivilegedAccount;
            txtPrivilegedAccount.Text = connectionOverride.CyberArkPrivilegedAccount;

            chkOverridePSMServer.Active = connectionOverride.OverrideCyberArkJumpConnectionID;
            // This must run before SetComponent, because the component rows only exist once a PSM
            // server is selected.
            LoadPSMServers(connectionOverride.CyberArkJumpConnectionID);

            SetComponent(connectionOverride.CyberArkConnectionComponent);

            // Called directly after every control has its value, with this view as the sender.
            SetControlStates(this, EventArgs.Empty);

            return true;
        }

        public override bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
        {
            // A component is required only when the PSM server is overridden; in that case the
            // method returns false before any field is written.
            if (chkOverridePSMServer.Active && cbConnectionComponent.GetSelectedValue<string>() == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheConnectionComponentIsRequired);
                return false;
            }

            connectionOverride.CyberArkPrivilegedAccount = txtPrivilegedAccount.Text;
            // Stores null when no server is selected; otherwise stores the connection ID as a
            // string, the same form LoadPSMServers compares against.
            connectionOverride.CyberArkJumpConnectionID = cbPSMServer.GetSelectedValue<Connection>()?.ID.ToString();
            connectionOverride.CyberArkConnectionComponent = cbConnectionComponent.GetSelectedValue<string>();
            connectionOverride.OverrideCyberArkJumpConnectionID = chkOverridePSMServer.Active;
            connectionOverride.OverrideCyberArkPrivilegedAccount = chkOverridePrivilegedAccount.Active;

            return true;
        }

        private void LoadComponents()
        {
            // With no server selected, the old rows are kept because the store is not cleared.
            if (cbPSMServer.GetSelectedValue<Connection>() is not { } jumpConnection)
            {
                return;
            }

            storeConnectionComponent.Clear();
            foreach (string component in jumpConnection.CyberArkPSM.ComponentList)
            {
                storeConnectionComponent.AppendValues(component);
            }
        }

        private void LoadPSMServers(string cyberArkJumpConnectionID)
        {
            UIHelper.LoadCredentialSessions(cbPSMServer, ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.CyberArkPSM).ToArray(), false);

            // Uses an ordinal string comparison. A null stored ID never matches, so no server is
            // selected.
            cbPSMServer.SetValue<Connection>(conn => conn.ID.ToString().Equals(cyberArkJumpConnectionID, StringComparison.Ordinal));
        }

        private void OnPSMServerChanged(object sender, EventArgs args)
        {
            LoadComponents();
        }

        private void SetComponent(string component)
        {
            // When the component store is empty, the stored component cannot be selected and the
            // combo is left as it is.
            if (storeConnectionComponent.IterNChildren() <= 0)
            {
                return;
            }

            cbConnectionComponent.SetValue(component, COMBOBOX_COLUMN_NAME);
        }

        private void SetPrivilegedAccountWidgetSensitive(Widget widget)
        {
            // Sets the given widget's sensitivity from the privileged account override check box.
            widget.Sensitive = chkOverridePrivilegedAccount.Active;
        }

        private void SetPSMServerWidgetSensitive(Widget widget)
        {
            widget.Sensitive = chkOverridePSMServer.Active;
        }
    }
}
