/*
 * A GTK settings page for one connection entry that shows the entry's read-only identifiers and up
 * to three combo boxes (multiple connections, username format, default action), depending on what
 * kind of entry it is. The constructor classifies the entry once into flags. It then fills the
 * controls from the connection and shows or hides them from those flags. SaveInConnection later
 * uses the same flags to decide which combo selections are written back, reading each enum value
 * from the combo's model. Two button handlers copy either a command line or a protocol-handler URI
 * to the clipboard and confirm it with a message.
 */
using System;
using System.Collections.Generic;

using Gtk;

using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Client.Maui.Utils;
using Client.Utils;

using UI = Client.Utils.UI;
using Client.Views.DetailViews;


namespace Client.Views.Connections
{
    public class ConnectionAdvancedSettingsView : BaseConnectionSettingsView
    {
        #region Variables

        /// <summary>
        /// Model column holding the enum value behind each combo row; every GetValue in
        /// SaveInConnection reads this column and casts the result to the enum the combo was
        /// populated with.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        /// <summary>
        /// Nothing in this class assigns these readonly fields after their null initializers, yet
        /// the constructor dereferences them with the null-forgiving operator, so they must already
        /// be bound to widgets when the constructor body runs.
        /// </summary>
        [UI]
        private readonly Entry? txtDatabaseID = null;
        [UI]
        private readonly Entry? txtDataSourceID = null;
        [UI]
        private readonly Entry? txtSessionID = null;
        [UI]
        private readonly Entry? txtCommandLine = null;

        [UI]
        private readonly Label? lblAllowMultipleConnection;
        [UI]
        private readonly ComboBox? cbAllowMultipleConnection;
        [UI]
        private readonly Label? lblUsernameFormat;
        [UI]
        private readonly ComboBox? cbUsernameFormat;
        [UI]
        private readonly Label? lblDefaultAction;
        [UI]
        private readonly ComboBox? cbDefaultAction;
        [UI]
        private readonly Frame? frameMiscellaneous;

        /// <summary>
        /// Child view added at the top of the constructor and filled at the end of LoadConnection.
        /// </summary>
        private readonly MetaStatisticsView metaStatisticsView;

        /// <summary>
        /// Classification flags set once in the constructor and never recomputed; they decide which
        /// combos are populated, which are visible and which values SaveInConnection writes back.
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

        #endregion

        #region Constructors

        public ConnectionAdvancedSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            // The statistics view must exist before LoadConnection runs, because LoadConnection
            // ends by loading the connection into it.
            Add(metaStatisticsView = new MetaStatisticsView(engine));

            this.isSessionEntry = ConnectionDefinitionManager.IsSessionType(this.Connection, false);
            this.isDataEntry = ConnectionDefinitionManager.IsDataEntryType(this.Connection, false);
            this.isCredentialEntry = ConnectionDefinitionManager.IsCredentialType(this.Connection, false);
            this.isVPNEntry = ConnectionDefinitionManager.IsVPNType(this.Connection, false);
            this.isSyncEntry = ConnectionDefinitionManager.IsSyncType(this.Connection, false);
            this.isPlaylistEntry = ConnectionDefinitionManager.IsPlaylistType(this.Connection, false);
            this.isGroupEntry = ConnectionDefinitionManager.IsGroupType(this.Connection, false);
            this.isWebDataEntry = ConnectionDefinitionManager.IsWebDataEntry(this.Connection, false);

            // Sync and playlist entries are excluded even when the session or VPN checks return
            // true; for example, an entry that is both a session type and a sync type gets false
            // here.
            this.isSessionOrVpn = (this.isSessionEntry || this.isVPNEntry) && !this.isSyncEntry && !this.isPlaylistEntry;

            // Loading comes first, and SetControlStates then derives visibility purely from the
            // flags, not from the loaded values.
            this.LoadConnection();
            this.SetControlStates();
        }

        #endregion

        #region Save

        /// <summary>
        /// Copies the selections of the combos relevant to this entry's type into connectionToSave;
        /// other connection properties are left as they are.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Session
            if (this.isSessionOrVpn)
            {
                // GetActiveIter returns false when no row is selected, in which case the stored
                // value is left unchanged.
                if (this.cbAllowMultipleConnection!.GetActiveIter(out TreeIter allowMultipleConnectionsIter))
                {
                    // The model value is boxed, so this cast only succeeds if the combo was
                    // populated with DefaultBoolean values, which LoadConnection does.
                    connectionToSave.MetaInformation.AllowMultipleConnections = (DefaultBoolean)this.cbAllowMultipleConnection.Model.GetValue(allowMultipleConnectionsIter, COMBOBOX_COLUMN_VALUE)!;
                }

                if (this.cbUsernameFormat!.GetActiveIter(out TreeIter usernameFormatIter))
                {
                    connectionToSave.UserNameFormat = (ConnectionUserNameFormat)this.cbUsernameFormat.Model.GetValue(usernameFormatIter, COMBOBOX_COLUMN_VALUE)!;
                }
            }

            // Group
            if (this.isGroupEntry && this.cbDefaultAction!.GetActiveIter(out TreeIter defaultActionIter))
            {
                connectionToSave.GroupDetails.DefaultAction = (GroupEntryAction)this.cbDefaultAction.Model.GetValue(defaultActionIter, COMBOBOX_COLUMN_VALUE)!;
            }

            // Data Entry
            if (this.isDataEntry && this.cbDefaultAction!.GetActiveIter(out TreeIter dataEntryDefaultActionIter))
            {
                connectionToSave.DataEntry.DefaultAction = (DataEntryAction)this.cbDefaultAction.Model.GetValue(dataEntryDefaultActionIter, COMBOBOX_COLUMN_VALUE)!;
            }

            // Credential
            if (this.isCredentialEntry)
            {
                if (this.cbDefaultAction!.GetActiveIter(out TreeIter credentialDefaultActionIter))
                {
                    // Credentials use DefaultEntryAction, matching the enum passed to
                    // PopulateLocalized in the credential branch of LoadConnection.
                    connectionToSave.Credentials.DefaultAction = (DefaultEntryAction)this.cbDefaultAction.Model.GetValue(credentialDefaultActionIter, COMBOBOX_COLUMN_VALUE)!;
                }

                if (this.cbUsernameFormat!.GetActiveIter(out TreeIter credentialUsernameFormatIter))
                {
                    connectionToSave.UserNameFormat = (ConnectionUserNameFormat)this.cbUsernameFormat.Model.GetValue(credentialUsernameFormatIter, COMBOBOX_COLUMN_VALUE)!;
                }
            }

            // WebDataEntry
            if (this.isWebDataEntry)
            {
                if (this.cbUsernameFormat!.GetActiveIter(out TreeIter webDataEntryUsernameFormatIter))
                {
                    connectionToSave.UserNameFormat = (ConnectionUserNameFormat)this.cbUsernameFormat.Model.GetValue(webDataEntryUsernameFormatIter, COMBOBOX_COLUMN_VALUE)!;
                }
            }

            // Always reports success; an unselected combo simply means no change.
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the identifier entries, populates the combos and preselects the connection's
        /// stored values; run once from the constructor.
        /// </summary>
        private void LoadConnection()
        {
            this.txtDataSourceID!.Text = ConnectionManager.DataSource.ID.ToString();
            this.txtDatabaseID!.Text = Engine.DataSource.DBID;

            this.txtSessionID!.Text = this.Connection.ID.ToString();
            // Builds a launch command from the current data source ID, the repository ID and the
            // entry ID, in the form remotedesktopmanager /DataSource:<id> /Repository:<id>
            // /Session:<id>.
            this.txtCommandLine!.Text = $"remotedesktopmanager /DataSource:{ConnectionManager.DataSource.ID} /Repository:{this.Connection.RepositoryID} /Session:{this.Connection.ID}";

            // Both combos are populated for every entry type, with the Default row relabeled to
            // also show the global option value in parentheses; the predicate preselects Default
            // until SelectValue below picks the stored value.
            WidgetUtils.PopulateLocalized(
                this.cbAllowMultipleConnection!,
                value => value == DefaultBoolean.Default,
                null,
                new Dictionary<DefaultBoolean, string>()
                {
                    { DefaultBoolean.Default, $"{BusinessResources.DefaultBoolean_Default} ({LocalizationManager.GetEnumText(OptionManager.Options.AllowMultipleConnectionPerSession)})" }
                });

            WidgetUtils.PopulateLocalized(
                this.cbUsernameFormat!,
                value => value == ConnectionUserNameFormat.None,
                null,
                new Dictionary<ConnectionUserNameFormat, string>()
                {
                    { ConnectionUserNameFormat.None, UIResources.lblNoChange }
                });

            // Only session and VPN entries override the initial selection; for other types these
            // combos stay on the Default/None row unless a later branch selects a value.
            if (this.isSessionOrVpn)
            {
                WidgetUtils.SelectValue<DefaultBoolean>(this.cbAllowMultipleConnection!, value => value == this.Connection.MetaInformation.AllowMultipleConnections);
                WidgetUtils.SelectValue<ConnectionUserNameFormat>(this.cbUsernameFormat!, value => value == this.Connection.UserNameFormat);
            }

            if (this.isGroupEntry)
            {
                WidgetUtils.PopulateLocalized<GroupEntryAction>(this.cbDefaultAction!, value => value == this.Connection.GroupDetails.DefaultAction);
            }

            if (this.isDataEntry)
            {
                // Filter actions that do not apply
                List<DefaultEntryAction> ignoreActions = new List<DefaultEntryAction>();
                if (!this.Connection.DataEntry.HasType(DataEntryConnectionType.KeeperRecord)
                    && !this.Connection.DataEntry.HasType(DataEntryConnectionType.BitwardenItem))
                {
                    ignoreActions.Add(DefaultEntryAction.ShowPassword);
                    ignoreActions.Add(DefaultEntryAction.CopyUserName);
                    ignoreActions.Add(DefaultEntryAction.CopyPassword);

                    if (!this.Connection.DataEntry.HasType(DataEntryConnectionType.KeeperFile)
                        && !this.Connection.DataEntry.HasType(DataEntryConnectionType.OnePassWordFile)
                        && !this.Connection.DataEntry.HasType(DataEntryConnectionType.OnePassWordSshKey))
                    {
                        ignoreActions.Add(DefaultEntryAction.ShowNotes);
                    }
                };

                // The entry's default action is one of this version's data entry actions
                // (DataEntryAction), which the list above (another version's actions) doesn't name.
                WidgetUtils.PopulateLocalized<DataEntryAction>(this.cbDefaultAction!, value => value == this.Connection.DataEntry.DefaultAction);
                WidgetUtils.SelectValue<ConnectionUserNameFormat>(this.cbUsernameFormat!, value => value == this.Connection.UserNameFormat);
            }

            if (this.isCredentialEntry)
            {
                // The credential branch repopulates cbDefaultAction with DefaultEntryAction and
                // selects the stored username format, both of which SaveInConnection reads back
                // for credentials.
                WidgetUtils.PopulateLocalized<DefaultEntryAction>(this.cbDefaultAction!, value => value == this.Connection.Credentials.DefaultAction);
                WidgetUtils.SelectValue<ConnectionUserNameFormat>(this.cbUsernameFormat!, value => value == this.Connection.UserNameFormat);
            }

            this.metaStatisticsView.LoadConnectionInControls(this.Connection);
        }

        /// <summary>
        /// Labels share their combo's visibility, so each pair is shown or hidden together.
        /// </summary>
        private void SetControlStates()
        {
            this.lblAllowMultipleConnection!.Visible = this.cbAllowMultipleConnection!.Visible = this.isSessionOrVpn;
            this.lblUsernameFormat!.Visible = this.cbUsernameFormat!.Visible = this.isSessionOrVpn || this.isCredentialEntry || this.isWebDataEntry;
            this.lblDefaultAction!.Visible = this.cbDefaultAction!.Visible = this.isGroupEntry || this.isCredentialEntry || this.isDataEntry;
            // The frame is hidden when none of its combos is visible; for example, a sync entry
            // that is not a credential, web data, group or data entry ends up with all three
            // combos hidden and therefore no frame.
            this.frameMiscellaneous!.Visible = (this.cbAllowMultipleConnection!.Visible || this.cbUsernameFormat!.Visible || this.cbDefaultAction!.Visible);
        }

        #endregion

        #region Events

        private void OnCommandLine(object sender, EventArgs args)
        {
            // Copies whatever text the entry currently holds, which LoadConnection set to the
            // generated command line.
            ClipboardManager.SetText(this.txtCommandLine!.Text);
            UIManager.ShowMessage(MsgResources.CommandLineCopiedToClipboard + "\n" + this.txtCommandLine.Text);
        }

        private void OnCreateDesktopAlias(object sender, EventArgs args)
        {
        }

        private void OnCreateWebUrl(object sender, EventArgs args)
        {
            // Asks the protocol handler manager for a URI using automatic action detection; the
            // message appends the URI directly to the resource text, with no separator, unlike the
            // command-line message.
            string url = ProtocolHandlerManager.GenerateUri(this.Engine, this.Connection, ProtocolHandlerAction.AutoDetect)!;
            ClipboardManager.SetText(url!);
            UIManager.ShowMessage(MsgResources.CopyWebProtocolHandler + url);
        }

        #endregion
    }
}
