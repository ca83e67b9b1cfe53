/*
 * Batch-edit page for a connection's advanced options: allowing multiple connections, the username
 * format and the default action. The constructor sorts the connection into entry-kind flags
 * through ConnectionDefinitionManager. LoadConnection then fills the combo boxes, and
 * SetControlStates shows only the rows those flags allow. Both read the flags, so the flags must
 * be set first. SaveInConnection copies a combo value into the target connection only when its
 * override check box is active and the entry kind matches. OnToggleOverride makes each combo
 * editable from its check box.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Connections;
using Gtk;
using System.Collections.Generic;
using System.Linq;

namespace Client.Views.BatchEditViews
{
    public class BatchEditConnectionAdvancedSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Model column that SaveInConnection reads back and casts to the enum value of the
        /// selected row.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Label lblAllowMultipleConnection;
        [Builder.Object] private readonly ComboBox cbAllowMultipleConnection;

        [Builder.Object] private readonly Label lblUsernameFormat;
        [Builder.Object] private readonly ComboBox cbUsernameFormat;

        [Builder.Object] private readonly Label lblDefaultAction;
        [Builder.Object] private readonly ComboBox cbDefaultAction;

        [Builder.Object] private readonly CheckButton chkOverrideMultipleConnections;
        [Builder.Object] private readonly CheckButton chkOverrideUsernameFormat;
        [Builder.Object] private readonly CheckButton chkOverrideDefaultAction;

        /// <summary>
        /// Entry-kind flags are computed once in the constructor and read by LoadConnection,
        /// SetControlStates and SaveInConnection.
        /// </summary>
        private bool isCredentialEntry;
        private bool isDataEntry;
        private bool isGroupEntry;
        private bool isPlaylistEntry;
        private bool isSessionEntry;
        private bool isSessionOrVpn;
        private bool isSyncEntry;
        private bool isViewMode;
        private bool isVPNEntry;
        private bool isWebDataEntry;

        public BatchEditConnectionAdvancedSettingsView(Connection connection) : base(connection)
        {
            isSessionEntry = ConnectionDefinitionManager.IsSessionType(Connection, false);
            isDataEntry = ConnectionDefinitionManager.IsDataEntryType(Connection, false);
            isCredentialEntry = ConnectionDefinitionManager.IsCredentialType(Connection, false);
            isVPNEntry = ConnectionDefinitionManager.IsVPNType(Connection, false);
            isSyncEntry = ConnectionDefinitionManager.IsSyncType(Connection, false);
            isPlaylistEntry = ConnectionDefinitionManager.IsPlaylistType(Connection, false);
            isGroupEntry = ConnectionDefinitionManager.IsGroupType(Connection, false);
            isWebDataEntry = ConnectionDefinitionManager.IsWebDataEntry(Connection, false);

            // Session and VPN entries count only when they are not also sync or playlist entries.
            // For example, a VPN entry that is also a sync entry gives false, which hides the
            // multiple-connection row and skips saving it.
            isSessionOrVpn = (isSessionEntry || isVPNEntry) && !isSyncEntry && !isPlaylistEntry;

            // Loading must come before visibility is applied, and both must come after the flags
            // above are assigned.
            LoadConnection();
            SetControlStates();
        }

        /// <summary>
        /// Each setting is written only when its override box is active and its combo has a
        /// selected row. Otherwise the target's field is left as it was. The method always returns
        /// true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The username format is written whenever its box is checked and a row is selected.
            // Unlike the other two settings, it has no entry-kind check.
            if (chkOverrideUsernameFormat.Active && cbUsernameFormat.GetActiveIter(out TreeIter iter))
            {
                connectionToSave.UserNameFormat = (ConnectionUserNameFormat)cbUsernameFormat.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            if (chkOverrideMultipleConnections.Active && isSessionOrVpn && cbAllowMultipleConnection.GetActiveIter(out TreeIter iter2))
            {
                connectionToSave.MetaInformation.AllowMultipleConnections = (DefaultBoolean)cbAllowMultipleConnection.Model.GetValue(iter2, COMBOBOX_COLUMN_VALUE);
            }

            // One combo serves group, data-entry and credential entries. Each matching flag writes
            // the same selected value into its own section, so a connection with several of these
            // flags gets the value in each.
            if (chkOverrideDefaultAction.Active)
            {
                if (isGroupEntry && cbDefaultAction.GetActiveIter(out TreeIter iter3))
                {
                    connectionToSave.GroupDetails.DefaultAction = (DefaultEntryAction)cbDefaultAction.Model.GetValue(iter3, COMBOBOX_COLUMN_VALUE);
                }

                if (isDataEntry && cbDefaultAction.GetActiveIter(out TreeIter iter4))
                {
                    connectionToSave.DataEntry.DefaultAction = (DefaultEntryAction)cbDefaultAction.Model.GetValue(iter4, COMBOBOX_COLUMN_VALUE);
                }

                if (isCredentialEntry && cbDefaultAction.GetActiveIter(out TreeIter iter5))
                {
                    connectionToSave.Credentials.DefaultAction = (DefaultEntryAction)cbDefaultAction.Model.GetValue(iter5, COMBOBOX_COLUMN_VALUE);
                }
            }

            return true;
        }

        private void LoadConnection()
        {
            // The Default row's label adds the global AllowMultipleConnectionPerSession setting in
            // parentheses, so the user can see what Default resolves to.
            WidgetUtils.PopulateLocalized<DefaultBoolean>(cbAllowMultipleConnection, value => value == DefaultBoolean.Default,
                null,
                new Dictionary<DefaultBoolean, string>()
                {
                        {DefaultBoolean.Default, BusinessResources.DefaultBoolean_Default + " (" + LocalizationManager.GetEnumText(OptionManager.Options.AllowMultipleConnectionPerSession)+ ")" }
                });

            // NoChange is shown with the no-change label. The lambda initially matches it, so an
            // untouched combo asks for no change.
            WidgetUtils.PopulateLocalized<ConnectionUserNameFormat>(cbUsernameFormat, value => value == ConnectionUserNameFormat.NoChange,
                null,
                new Dictionary<ConnectionUserNameFormat, string>()
                {
                    { ConnectionUserNameFormat.NoChange, UIResources.lblNoChange }
                });

            // Only session or VPN entries replace the initial Default and NoChange matches with
            // the connection's own current values.
            if (isSessionOrVpn)
            {
                WidgetUtils.SetValue<DefaultBoolean>(cbAllowMultipleConnection, value => value == Connection.MetaInformation.AllowMultipleConnections);
                WidgetUtils.SetValue<ConnectionUserNameFormat>(cbUsernameFormat, value => value == Connection.UserNameFormat);
            }

            if (isGroupEntry)
            {
                WidgetUtils.PopulateLocalized<DefaultEntryAction>(cbDefaultAction, value => value == Connection.GroupDetails.DefaultAction, null,
                    null);
            }

            if (isDataEntry)
            {
                var dataEntryActionChoices = new List<DefaultEntryAction>();

                // Command and script data entries get an empty choice list. Other data entries get
                // the three clipboard actions, plus OpenUri unless the entry is Email, Url or SSH.
                // For example, an Email entry gets three choices and a plain entry gets four.
                if (!Connection.DataEntry.HasType(DataEntryConnectionType.Command) && !Connection.DataEntry.HasType(DataEntryConnectionType.Script))
                {
                    dataEntryActionChoices.Add(DefaultEntryAction.Clipboard);
                    dataEntryActionChoices.Add(DefaultEntryAction.CopyToClipboard);
                    dataEntryActionChoices.Add(DefaultEntryAction.Clipboard_FollowDataEntryKey);

                    if (!Connection.DataEntry.HasType(DataEntryConnectionType.Email) && !Connection.DataEntry.HasType(DataEntryConnectionType.Url) && !Connection.DataEntry.HasType(DataEntryConnectionType.SSH))
                    {
                        dataEntryActionChoices.Add(DefaultEntryAction.OpenUri);
                    }
                }

                WidgetUtils.PopulateLocalized(cbDefaultAction, value => value == Connection.DataEntry.DefaultAction, dataEntryActionChoices.ToArray());

                // The username combo is set to the connection's value here, but SetControlStates
                // shows that row for a data entry only when another flag also applies.
                WidgetUtils.SetValue<ConnectionUserNameFormat>(cbUsernameFormat, value => value == Connection.UserNameFormat);
            }

            if (isCredentialEntry)
            {
                WidgetUtils.PopulateLocalized<DefaultEntryAction>(cbDefaultAction, value => value == Connection.Credentials.DefaultAction);
                WidgetUtils.SetValue<ConnectionUserNameFormat>(cbUsernameFormat, value => value == Connection.UserNameFormat);
            }
        }

        private void SetControlStates()
        {
            // Chained assignments give the label, combo and override box of one row the same
            // visibility.
            lblAllowMultipleConnection.Visible = cbAllowMultipleConnection.Visible = chkOverrideMultipleConnections.Visible = isSessionOrVpn;
            // Web data entries show the username row even though LoadConnection sets no value for
            // them. The combo keeps its initial NoChange match.
            lblUsernameFormat.Visible = cbUsernameFormat.Visible = chkOverrideUsernameFormat.Visible = isSessionOrVpn || isCredentialEntry || isWebDataEntry;
            lblDefaultAction.Visible = cbDefaultAction.Visible = chkOverrideDefaultAction.Visible = isGroupEntry || isCredentialEntry || isDataEntry;
        }

        /// <summary>
        /// Each combo is editable only while its override box is checked. This matches the checks
        /// SaveInConnection applies before writing.
        /// </summary>
        private void OnToggleOverride(object sender, EventArgs args)
        {
            cbAllowMultipleConnection.Sensitive = chkOverrideMultipleConnections.Active;
            cbUsernameFormat.Sensitive = chkOverrideUsernameFormat.Active;
            cbDefaultAction.Sensitive = chkOverrideDefaultAction.Active;
        }
    }
}
