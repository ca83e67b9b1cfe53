/*
 * Batch-edit page for a connection's advanced options: whether multiple connections are allowed,
 * the username format, and the default action. The constructor classifies the connection's kind
 * once into boolean flags. LoadConnection fills the combo boxes and selects the current values,
 * and SetControlStates shows only the rows that apply to that kind. SaveInConnection later writes
 * a value into the target connection only when its override check box is ticked, and
 * OnToggleOverride greys out each combo box whose override is off.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.BatchEditViews
{
    public class BatchEditConnectionAdvancedSettingsView : Client.Views.Connections.BaseConnectionSettingsView
    {
        /// <summary>
        /// Model column that holds the enum value; SaveInConnection reads this column and casts the
        /// value to the enum type of that row.
        /// </summary>
        const Int32 COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Label      lblAllowMultipleConnection;
        [Builder.Object] private readonly ComboBox   cbAllowMultipleConnection;

        [Builder.Object] private readonly Label      lblUsernameFormat;
        [Builder.Object] private readonly ComboBox   cbUsernameFormat;

        [Builder.Object] private readonly Label      lblDefaultAction;
        [Builder.Object] private readonly ComboBox   cbDefaultAction;

        [Builder.Object] private readonly CheckButton chkOverrideMultipleConnections;
        [Builder.Object] private readonly CheckButton chkOverrideUsernameFormat;
        [Builder.Object] private readonly CheckButton chkOverrideDefaultAction;

        private Boolean isCredentialEntry;
        private Boolean isDataEntry;
        private Boolean isGroupEntry;
        private Boolean isPlaylistEntry;
        private Boolean isSessionEntry;
        /// <summary>
        /// Session or VPN entries that are also sync or playlist entries count as false here, so
        /// they get no multiple-connection row.
        /// </summary>
        private Boolean isSessionOrVpn;
        private Boolean isSyncEntry;
        private Boolean isViewMode;
        private Boolean isVPNEntry;
        private Boolean isWebDataEntry;


        public BatchEditConnectionAdvancedSettingsView(ConnectionEngine engine, Connection connection)
            : base(engine, connection, ConnectionEditMode.Update)
        {
            // The kind flags must be set before LoadConnection and SetControlStates run, because
            // both branch on them.
            this.isSessionEntry     = ConnectionDefinitionManager.IsSessionType(Connection, false);
            this.isDataEntry        = ConnectionDefinitionManager.IsDataEntryType(Connection, false);
            this.isCredentialEntry  = ConnectionDefinitionManager.IsCredentialType(Connection, false);
            this.isVPNEntry         = ConnectionDefinitionManager.IsVPNType(Connection, false);
            this.isSyncEntry        = ConnectionDefinitionManager.IsSyncType(Connection, false);
            this.isPlaylistEntry    = ConnectionDefinitionManager.IsPlaylistType(Connection, false);
            this.isGroupEntry       = ConnectionDefinitionManager.IsGroupType(Connection, false);
            this.isWebDataEntry     = ConnectionDefinitionManager.IsWebDataEntry(Connection, false);
            // Example: a VPN entry that is also a sync entry gives (false || true) && !true &&
            // ..., which is false.
            this.isSessionOrVpn     = (this.isSessionEntry || this.isVPNEntry) && !this.isSyncEntry && !this.isPlaylistEntry;

            // Loading fills and selects every combo box first, then the rows that do not apply to
            // this kind are hidden.
            this.LoadConnection();
            this.SetControlStates();
        }

        /// <summary>
        /// Writes into connectionToSave only the fields whose override box is ticked and whose
        /// combo box has a selected row, and leaves every other field as it is; it returns true in
        /// all cases.
        /// </summary>
        public override Boolean SaveInConnection(Connection connectionToSave)
        {
            // GetActiveIter returns false when no row is selected, so a ticked override with an
            // empty combo box changes nothing.
            if ((bool)this.chkOverrideUsernameFormat.Active && this.cbUsernameFormat.GetActiveIter(out var username_iter))
            {
                connectionToSave.UserNameFormat = (ConnectionUserNameFormat)this.cbUsernameFormat.Model.GetValue(username_iter, BatchEditConnectionAdvancedSettingsView.COMBOBOX_COLUMN_VALUE);
            }
            
            // Unlike the username format, this write is also gated on the entry kind, so a
            // non-session, non-VPN entry is never given this setting.
            if ((bool)this.chkOverrideMultipleConnections.Active && this.isSessionOrVpn && this.cbAllowMultipleConnection.GetActiveIter(out var multiple_iter))
            {
                connectionToSave.MetaInformation.AllowMultipleConnections = (DefaultBoolean)this.cbAllowMultipleConnection.Model.GetValue(multiple_iter, BatchEditConnectionAdvancedSettingsView.COMBOBOX_COLUMN_VALUE);
            }

            // The single cbDefaultAction feeds whichever kind flags are set, and each branch casts
            // the stored value to the enum of that kind.
            if ((bool)this.chkOverrideDefaultAction.Active)
            {
                if (this.isGroupEntry && this.cbDefaultAction.GetActiveIter(out var group_iter))
                {
                    connectionToSave.GroupDetails.DefaultAction = (GroupEntryAction)this.cbDefaultAction.Model.GetValue(group_iter, BatchEditConnectionAdvancedSettingsView.COMBOBOX_COLUMN_VALUE);
                }

                if (this.isDataEntry && this.cbDefaultAction.GetActiveIter(out var data_iter))
                {
                    // DataEntryAction matches the enum that LoadConnection put into the combo box
                    // for data entries.
                    connectionToSave.DataEntry.DefaultAction = (DataEntryAction)this.cbDefaultAction.Model.GetValue(data_iter, BatchEditConnectionAdvancedSettingsView.COMBOBOX_COLUMN_VALUE);
                }

                if (this.isCredentialEntry && this.cbDefaultAction.GetActiveIter(out var credential_iter))
                {
                    // Credential entries use DefaultEntryAction, the same enum populated for them
                    // in LoadConnection.
                    connectionToSave.Credentials.DefaultAction = (DefaultEntryAction)this.cbDefaultAction.Model.GetValue(credential_iter, BatchEditConnectionAdvancedSettingsView.COMBOBOX_COLUMN_VALUE);
                }
            }

            return true;
        }

        private void LoadConnection()
        {
            // The Default entry is labelled with the default text followed by the localized global
            // AllowMultipleConnectionPerSession option in parentheses, so the user can see what
            // Default resolves to.
            this.cbAllowMultipleConnection.PopulateLocalized(
                (value) => value == DefaultBoolean.Default,
                null,
                new Dictionary<DefaultBoolean, String>() {
                    { DefaultBoolean.Default, BusinessResources.DefaultBoolean_Default + " (" + LocalizationManager.GetEnumText(OptionManager.Options.AllowMultipleConnectionPerSession) + ")" }
                });

            // NoChange is labelled with the lblNoChange text, and the lambda singles out that
            // value before any type-specific selection below.
            this.cbUsernameFormat.PopulateLocalized(
                (value) => value == ConnectionUserNameFormat.NoChange,
                null,
                new Dictionary<ConnectionUserNameFormat, String>() {
                    { ConnectionUserNameFormat.NoChange, UIResources.lblNoChange }
                });

            // For session or VPN entries, SelectValue moves both selections to the connection's
            // stored values.
            if (this.isSessionOrVpn)
            {
                this.cbAllowMultipleConnection.SelectValue<DefaultBoolean>(value => value == this.Connection.MetaInformation.AllowMultipleConnections);
                this.cbUsernameFormat.SelectValue<ConnectionUserNameFormat>(value => value == this.Connection.UserNameFormat);
            }

            // The group combo box is populated with GroupEntryAction values, and the lambda
            // matches the group's current default action.
            if (this.isGroupEntry)
            {
                this.cbDefaultAction.PopulateLocalized<GroupEntryAction>(value => value == this.Connection.GroupDetails.DefaultAction);
            }

            if (this.isDataEntry)
            {
                var actions = new List<DefaultEntryAction>();

                if (!this.Connection.DataEntry.HasType(DataEntryConnectionType.Note) && !this.Connection.DataEntry.HasType(DataEntryConnectionType.File))
                {
                    actions.Add(DefaultEntryAction.Copy);
                    actions.Add(DefaultEntryAction.Save);
                    actions.Add(DefaultEntryAction.Open);
                    
                    if (!this.Connection.DataEntry.HasType(DataEntryConnectionType.LoginAccount) && !this.Connection.DataEntry.HasType(DataEntryConnectionType.PassKey) && !this.Connection.DataEntry.HasType(DataEntryConnectionType.KeyPair))
                    {
                        actions.Add(DefaultEntryAction.Edit);
                    }
                }

                // The entry's default action is one of this version's data entry actions
                // (DataEntryAction), which the list above (another version's actions) doesn't name.
                this.cbDefaultAction.PopulateLocalized<DataEntryAction>(
                    value => value == this.Connection.DataEntry.DefaultAction);

                // Data entries also have their stored username format selected, just like session
                // and credential entries.
                this.cbUsernameFormat.SelectValue<ConnectionUserNameFormat>(value => value == this.Connection.UserNameFormat);
            }

            // Credential entries share cbDefaultAction with groups and data entries but fill it
            // with DefaultEntryAction values.
            if (this.isCredentialEntry)
            {
                this.cbDefaultAction.PopulateLocalized<DefaultEntryAction>(value => value == this.Connection.Credentials.DefaultAction);
                this.cbUsernameFormat.SelectValue<ConnectionUserNameFormat>(value => value == this.Connection.UserNameFormat);
            }
        }

        private void SetControlStates()
        {
            // Each row's label, combo box and override check box are shown or hidden together, so
            // a hidden field cannot be overridden from this page.
            this.lblAllowMultipleConnection.Visible = this.cbAllowMultipleConnection.Visible = this.chkOverrideMultipleConnections.Visible = this.isSessionOrVpn;
            // The username row appears for session or VPN, credential and web data entries.
            this.lblUsernameFormat.Visible = this.cbUsernameFormat.Visible = this.chkOverrideUsernameFormat.Visible = this.isSessionOrVpn || this.isCredentialEntry || this.isWebDataEntry;
            this.lblDefaultAction.Visible = this.cbDefaultAction.Visible = this.chkOverrideDefaultAction.Visible = this.isGroupEntry || this.isCredentialEntry || this.isDataEntry;
        }

        /// <summary>
        /// All three combo boxes are reset from the current check states at once, so one handler
        /// can serve every override check box.
        /// </summary>
        private void OnToggleOverride(object sender, EventArgs args)
        {
            this.cbAllowMultipleConnection.Sensitive = (bool)this.chkOverrideMultipleConnections.Active;
            this.cbUsernameFormat.Sensitive          = (bool)this.chkOverrideUsernameFormat.Active;
            this.cbDefaultAction.Sensitive           = (bool)this.chkOverrideDefaultAction.Active;
        }
    }
}
