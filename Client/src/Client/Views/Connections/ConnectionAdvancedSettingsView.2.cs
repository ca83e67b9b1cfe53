/*
 * Shows an advanced-settings page for one connection: it classifies the entry once into kind
 * flags, fills identifier text boxes and option combo boxes from the connection, then shows only
 * the combos that apply to that kind. The constructor runs these steps in a fixed order, because
 * LoadConnection and SetControlStates both branch on the flags. SaveInConnection reads each
 * visible combo's active row back into the connection, using the enum stored in a shared model
 * column. Button handlers copy a command line or a protocol URI to the clipboard and confirm with
 * a message.
 */
using System;
using CGdk = Gdk;
using Client.Utils;
using Client.Views.DetailViews;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections.Generic;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;


namespace Client.Views.Connections
{
    public class ConnectionAdvancedSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Model column that holds the enum value behind each combo row; SaveInConnection casts
        /// whatever sits in this column, so each combo's model must store the matching enum type
        /// here.
        /// </summary>
        private const Int32 COMBOBOX_COLUMN_VALUE = 1;

        private readonly bool
            isSessionEntry,
            isDataEntry,
            isCredentialEntry,
            isVPNEntry,
            isSyncEntry,
            isPlaylistEntry,
            isGroupEntry,
            isWebDataEntry;

        /// <summary>
        /// True for session or VPN entries unless they are also sync or playlist entries; a sync
        /// entry that also counts as a session type yields false, so it gets no multiple-connection
        /// or username-format controls.
        /// </summary>
        private readonly bool isSessionOrVpn;
        private readonly bool isViewMode;

        private readonly MetaStatisticsView metaStatisticsView;

#pragma warning disable 649
        #region UI Controls
        [UI] private readonly Gtk.Entry txtDatabaseID;
        [UI] private readonly Gtk.Entry txtDataSourceID;
        [UI] private readonly Gtk.Entry txtSessionID;
        [UI] private readonly Gtk.Entry txtCommandLine;

        [UI] private readonly Gtk.Label lblAllowMultipleConnection;
        [UI] private readonly Gtk.ComboBox cbAllowMultipleConnection;
        [UI] private readonly Gtk.Label lblUsernameFormat;
        [UI] private readonly Gtk.ComboBox cbUsernameFormat;
        [UI] private readonly Gtk.Label lblDefaultAction;
        [UI] private readonly Gtk.ComboBox cbDefaultAction;
        [UI] private readonly Gtk.Frame frameMiscellaneous;
        #endregion
#pragma warning restore 649

        /// <summary>
        /// The statistics view is added before LoadConnection, which calls its
        /// LoadConnectionInControls. The kind flags must be computed before LoadConnection and
        /// SetControlStates, since both depend on them.
        /// </summary>
        public ConnectionAdvancedSettingsView(Connection connection) : base(connection, ConnectionEditMode.New)
        {
            Add(metaStatisticsView = new MetaStatisticsView());

            isSessionEntry = ConnectionDefinitionManager.IsSessionType(Connection);
            isDataEntry = ConnectionDefinitionManager.IsDataEntryType(Connection);
            isCredentialEntry = ConnectionDefinitionManager.IsCredentialType(Connection);
            isVPNEntry = ConnectionDefinitionManager.IsVPNType(Connection);
            isSyncEntry = ConnectionDefinitionManager.IsSyncType(Connection);
            isPlaylistEntry = ConnectionDefinitionManager.IsPlaylistType(Connection);
            isGroupEntry = ConnectionDefinitionManager.IsGroupType(Connection);
            isWebDataEntry = ConnectionDefinitionManager.IsWebDataEntry(Connection);

            isSessionOrVpn = (isSessionEntry || isVPNEntry) && !isSyncEntry && !isPlaylistEntry;

            LoadConnection();
            SetControlStates();
        }
        
        /// <summary>
        /// Each field is written only when its kind flag is set and the combo has an active row;
        /// with no active row the target keeps its old value. If several flags are set, later
        /// branches overwrite UserNameFormat, so the web-data branch wins. The method returns true
        /// in every case.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (isSessionOrVpn)
            {
                if (cbAllowMultipleConnection.GetActiveIter( out var iter))
                    connectionToSave.MetaInformation.AllowMultipleConnections = (DefaultBoolean)cbAllowMultipleConnection.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                if (cbUsernameFormat.GetActiveIter(out var iter2))
                    connectionToSave.UserNameFormat = (ConnectionUserNameFormat)cbUsernameFormat.Model.GetValue(iter2, COMBOBOX_COLUMN_VALUE);
            }

            // Group and data entries share cbDefaultAction; the flag decides whether the value
            // goes to GroupDetails or DataEntry.
            if (isGroupEntry && cbDefaultAction.GetActiveIter(out var iter3))
                connectionToSave.GroupDetails.DefaultAction = (DefaultEntryAction)cbDefaultAction.Model.GetValue(iter3, COMBOBOX_COLUMN_VALUE);
                            
            if (isDataEntry && cbDefaultAction.GetActiveIter(out var iter4))
                connectionToSave.DataEntry.DefaultAction = (DefaultEntryAction) cbDefaultAction.Model.GetValue(iter4, COMBOBOX_COLUMN_VALUE);

            if (isCredentialEntry)
            {
                if (cbDefaultAction.GetActiveIter(out var iter5))
                    connectionToSave.Credentials.DefaultAction = (DefaultEntryAction)cbDefaultAction.Model.GetValue(iter5, COMBOBOX_COLUMN_VALUE);

                if (cbUsernameFormat.GetActiveIter(out var iter6))
                    connectionToSave.UserNameFormat = (ConnectionUserNameFormat)cbUsernameFormat.Model.GetValue(iter6, COMBOBOX_COLUMN_VALUE);
            }

            if (isWebDataEntry && cbUsernameFormat.GetActiveIter(out var iter7))
            {
                connectionToSave.UserNameFormat = (ConnectionUserNameFormat)cbUsernameFormat.Model.GetValue(iter7, COMBOBOX_COLUMN_VALUE);
            }

            return true;
        }
        
        private void LoadConnection()
        {
            // Shown for reference; these identifiers also feed the command line built below.
            txtDataSourceID.Text = ConnectionManager.DataSource.ID.ToString();
            txtDatabaseID.Text = DataSourceService.DBID;

            txtSessionID.Text = Connection.ID.ToString();
            // The command line combines the data source, repository and connection IDs;
            // OnCommandLine copies exactly this text.
            txtCommandLine.Text = $"remotedesktopmanager /DataSource:{ConnectionManager.DataSource.ID} /Repository:{Connection.RepositoryID} /Session:{Connection.ID}";

            // The Default row's label has the global AllowMultipleConnectionPerSession option text
            // appended, so the user sees what Default resolves to.
            WidgetUtils.PopulateLocalized<DefaultBoolean>(cbAllowMultipleConnection, value => value == DefaultBoolean.Default, null, new Dictionary<DefaultBoolean, string>()
                {
                    { DefaultBoolean.Default, BusinessResources.DefaultBoolean_Default + " (" + LocalizationManager.GetEnumText(OptionManager.Options.AllowMultipleConnectionPerSession) + ")" }
                });

            // Both shared combos are filled for every entry kind, even when SetControlStates later
            // hides them. The None row is relabelled with the "no change" text.
            WidgetUtils.PopulateLocalized<ConnectionUserNameFormat>(cbUsernameFormat, value => value == ConnectionUserNameFormat.None, null, new Dictionary<ConnectionUserNameFormat, string>()
                {
                    { ConnectionUserNameFormat.None, UIResources.lblNoChange }
                });

            // The stored values are selected only for session or VPN entries. Otherwise the combo
            // keeps the row chosen by the predicate passed to PopulateLocalized.
            if(isSessionOrVpn)
            {
                WidgetUtils.SetValue<DefaultBoolean>(cbAllowMultipleConnection, value => value == Connection.MetaInformation.AllowMultipleConnections);
                WidgetUtils.SetValue<ConnectionUserNameFormat>(cbUsernameFormat, value => value == Connection.UserNameFormat);
            }

            if (isGroupEntry)
            {
                WidgetUtils.PopulateLocalized<DefaultEntryAction>(cbDefaultAction, value => value == Connection.GroupDetails.DefaultAction);
            }

            // The default-action list is narrowed to the actions the data entry's types can
            // perform.
            if (isDataEntry)
            {
                List<DefaultEntryAction> excludedDefaultEntryAction = new List<DefaultEntryAction>();

                // With neither KBDLayout nor FormFiller, the three send actions are dropped. If
                // CommandCopy, ShellExecution and URLCopy are also absent, ExecuteAction is
                // dropped as well. For example, an entry with only ShellExecution loses the send
                // actions but keeps ExecuteAction. An entry with FormFiller keeps every action.
                if (!Connection.DataEntry.HasType(DataEntryConnectionType.KBDLayout)
                    &&
                    !Connection.DataEntry.HasType(DataEntryConnectionType.FormFiller))
                {
                    excludedDefaultEntryAction.Add(DefaultEntryAction.SendToClipboard);
                    excludedDefaultEntryAction.Add(DefaultEntryAction.SendToKeyboard);
                    excludedDefaultEntryAction.Add(DefaultEntryAction.SendToScreen);

                    if (!Connection.DataEntry.HasType(DataEntryConnectionType.CommandCopy)
                    &&
                    !Connection.DataEntry.HasType(DataEntryConnectionType.ShellExecution)
                    &&
                    !Connection.DataEntry.HasType(DataEntryConnectionType.URLCopy))
                    {
                        excludedDefaultEntryAction.Add(DefaultEntryAction.ExecuteAction);
                    }
                }

                WidgetUtils.PopulateLocalized<DefaultEntryAction>(cbDefaultAction, value => value == Connection.DataEntry.DefaultAction, excludedDefaultEntryAction.ToArray());

                WidgetUtils.SetValue<ConnectionUserNameFormat>(cbUsernameFormat, value => value == Connection.UserNameFormat);
            }

            // Credential entries get both a default action and a username format, matching the
            // credential branch in SaveInConnection.
            if (isCredentialEntry)
            {
                WidgetUtils.PopulateLocalized<DefaultEntryAction>(cbDefaultAction, value => value == Connection.Credentials.DefaultAction);
                WidgetUtils.SetValue<ConnectionUserNameFormat>(cbUsernameFormat, value => value == Connection.UserNameFormat);
            }

            metaStatisticsView.LoadConnectionInControls(Connection);
        }

        private void SetControlStates()
        {
            // Visibility follows the same flags that SaveInConnection uses to decide what to
            // write. The frame hides itself when all three combos are hidden, for example for an
            // entry that matches none of these kinds.
            lblAllowMultipleConnection.Visible = cbAllowMultipleConnection.Visible = isSessionOrVpn;
            lblUsernameFormat.Visible = cbUsernameFormat.Visible = isSessionOrVpn || isCredentialEntry || isWebDataEntry;
            lblDefaultAction.Visible = cbDefaultAction.Visible = isGroupEntry || isCredentialEntry || isDataEntry;
            frameMiscellaneous.Visible = cbAllowMultipleConnection.Visible || cbUsernameFormat.Visible || cbDefaultAction.Visible;
        }
        #region UI Events

        /// <summary>
        /// Copies the text box contents, not a freshly built string, and repeats the copied text in
        /// the confirmation message.
        /// </summary>
        private void OnCommandLine(System.Object sender, EventArgs args)
        {
            ClipboardManager.SetText(txtCommandLine.Text);
            UIManager.ShowMessage($"{MsgResources.CommandLineCopiedToClipboard}\n{txtCommandLine.Text}");
        }

        private void OnCreateDesktopAlias(System.Object sender, EventArgs args)
        {
        }

        private void OnCreateWebUrl(System.Object sender, EventArgs args)
        {
            // The URI comes from ProtocolHandlerManager for the Open action; it is copied first
            // and then appended to the message.
            string uri = ProtocolHandlerManager.GenerateUri(Connection, ProtocolHandlerAction.Open);
            ClipboardManager.SetText(uri);
            UIManager.ShowMessage(MsgResources.CopyWebProtocolHandler + uri);
        }
        #endregion
    }
}
