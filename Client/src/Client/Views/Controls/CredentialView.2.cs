/*
 * A GTK settings page for choosing where a connection gets its credentials. The selected row of
 * cbCredentialSource holds a CredentialSourceMode, and that mode drives the rest. Depending on the
 * mode, the user also picks a stored credential entry, types a vault search string, chooses a PAM
 * account, or types a domain, user name and password. Values are loaded from the Connection in the
 * constructor, or from override objects through LoadConnectionInControls. OnCredentialModeChanged
 * and SetControlStates keep the visible widgets in step with the mode. Save sends the result
 * either to the connection or to CredentialOverrideData, and both save paths first blank every
 * credential field and then write only the ones the current mode uses.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Connections;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UI.CommonFramework;
using Daldevel.Utils;
using GLib;
using Gtk;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Client.Views.Controls
{
    /// <summary>
    /// Serves both as a connection settings page and as an override page; IsCredentialOverride
    /// decides which target Save writes.
    /// </summary>
    public class CredentialView : BaseGeneralSettingsView, IConnectionSettingPage, ISettingPage, IConnectionOverrideSettingPage
    {
        /// <summary>
        /// Column index of the display text in both combo models; LoadCredentials stores each
        /// entry's full name here.
        /// </summary>
        private const int COMBOBOX_COLUMN_TEXT = 0;

        /// <summary>
        /// Column index of the stored value: a CredentialSourceMode in cbCredentialSource and a
        /// Connection in cbCredentials.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        /// <summary>
        /// Replaced by the CredentialOverrideData overload of LoadConnectionInControls and filled
        /// by SaveConnectionFromControls; LoadCredentials also reads its IDs to preselect a row.
        /// </summary>
        public CredentialOverrideData CredentialOverrideData { get; private set; } = new CredentialOverrideData();

        /// <summary>
        /// Read only inside FillCredentialSource, so a change takes effect at the next fill and
        /// decides whether the Assign choice is offered.
        /// </summary>
        public bool ShowExistingCredentials { get; set; } = true;

        /// <summary>
        /// Maps the current source mode to the ID string that is stored for it. For example,
        /// Inherit and InheritReverse both give InheritID, and a mode with no built-in ID, such as
        /// Assign, uses the ID of the entry selected in cbCredentials.
        /// </summary>
        private string CredentialConnectionID
        {
            get
            {
                switch (GetCurrentCredentialSourceMode())
                {
                    case CredentialSourceMode.None:
                        return string.Empty;

                    case CredentialSourceMode.EmbeddedCredential:
                        return Shared.CredentialsBuiltInIDs.EmbeddedID;

                    case CredentialSourceMode.CredentialBundle:
                        return Shared.CredentialsBuiltInIDs.CredentialBundle;

                    case CredentialSourceMode.Inherit:
                    case CredentialSourceMode.InheritReverse:
                        return Shared.CredentialsBuiltInIDs.InheritID;

                    case CredentialSourceMode.PersonalCredential:
                        return Shared.CredentialsBuiltInIDs.PersonalCredentialID;

                    case CredentialSourceMode.UsePreviousCredential:
					    return Shared.CredentialsBuiltInIDs.UsePreviousID;

                    case CredentialSourceMode.Private:
                        return Shared.CredentialsBuiltInIDs.PrivateVaultSearchID;

                    case CredentialSourceMode.PAMCredential:
                        return Shared.CredentialsBuiltInIDs.PAMCredentialBuiltInID;
                }

                // Modes not matched above fall through to here. If no credential row is active the
                // result is null, unlike None, which gives an empty string.
                if (!cbCredentials.GetActiveIter(out var iter))
                {
                    return null;
                }

                if (!(cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Connection connection))
                {
                    return null;
                }

                return connection.ID.ToString();
            }
        }

        /// <summary>
        /// Holds the dynamic parameter's description and value between loading, the browse dialog
        /// and saving; SetControlStates shows the description as the link text.
        /// </summary>
        private string CredentialDynamicDescription { get; set; }

        private string CredentialDynamicValue { get; set; }

        /// <summary>
        /// Gives the ID of the credential selected in cbCredentials whatever the source mode is,
        /// with an empty string instead of null when nothing usable is selected; used for the
        /// personal-credential paths.
        /// </summary>
        private string PersonalCredentialConnectionID
        {
            get
            {
                if (!cbCredentials.GetActiveIter(out var iter))
                {
                    return string.Empty;
                }

                if (!(cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Connection connection))
                {
                    return string.Empty;
                }

                return connection.ID.ToString() ?? string.Empty;
            }
        }

        public Connection Connection { get; set; }

        public BaseConnectionOverride ConnectionOverride { get; set; }

        /// <summary>
        /// Chooses the save target in Save and, when true, lets SaveConnectionFromControls return
        /// false for an insensitive page.
        /// </summary>
        public bool IsCredentialOverride { get; set; } = false;

        private bool canShowSessionSpecificFields = true;
        /// <summary>
        /// The setter shows or hides every widget in sgSessionSpecific at once; SetControlStates
        /// later hides them again unless the mode is None.
        /// </summary>
        public bool CanShowSessionSpecificFields
        {
            get
            {
                return canShowSessionSpecificFields;
            }
            set
            {
                canShowSessionSpecificFields = value;
                // A plain loop over the size group's widgets, so widgets added to the group later
                // are affected the next time this runs.
                sgSessionSpecific.Widgets.ForEach(widget => widget.Visible = value);
            }
        }

        private bool canShowPasswordHistory = true;
        /// <summary>
        /// If no password entry exists yet, the null-conditional comparison is true, so the entry
        /// is built here with the button flags as they stand.
        /// </summary>
        public bool CanShowPasswordHistory
        {
            get
            {
                return canShowPasswordHistory;
            }
            set
            {
                canShowPasswordHistory = value;
                if (passwordEntry?.PasswordButtonBox.HasPasswordHistoryButton != value)
                {
                    GeneratePasswordEntry();
                }
            }
        }

        private bool canGeneratePassword = true;
        /// <summary>
        /// Same pattern as CanShowPasswordHistory, for the generator button's presence.
        /// </summary>
        public bool CanGeneratePassword
        {
            get
            {
                return canGeneratePassword;
            }
            set
            {
                canGeneratePassword = value;
                if (passwordEntry?.PasswordButtonBox.HasPasswordGeneratorButton != value)
                {
                    GeneratePasswordEntry();
                }
            }
        }

        private bool canRevealPassword = true;
        /// <summary>
        /// Same pattern again, for the reveal button that toggles password visibility.
        /// </summary>
        public bool CanRevealPassword
        {
            get
            {
                return canRevealPassword;
            }
            set
            {
                canRevealPassword = value;
                if (passwordEntry?.PasswordButtonBox.HasPasswordVisibilityButton != value)
                {
                    GeneratePasswordEntry();
                }
            }
        }

        /// <summary>
        /// Widgets marked with Builder.Object are bound from the builder file by field name, so
        /// renaming a field requires the same change in the UI definition.
        /// </summary>
        [Builder.Object]
        private readonly Box boxCreds;

        [Builder.Object]
        private readonly Button butClearCredentialDynamicValue;

        [Builder.Object]
        private readonly Button butCredentialSettings;

        [Builder.Object]
        private readonly ComboBox cbCredentials;

        [Builder.Object]
        private readonly ComboBox cbCredentialSource;

        [Builder.Object]
        private readonly Entry txtDomain;

        [Builder.Object]
        private readonly Entry txtUsername;

        [Builder.Object]
        private readonly Entry txtUserVaultSearch;

        [Builder.Object]
        private readonly Label butCredentialDynamicValue;

        [Builder.Object]
        private readonly Label lblCredentials;

        [Builder.Object]
        private readonly SizeGroup sgSessionSpecific;

        /// <summary>
        /// Created lazily by GeneratePasswordEntry; it must exist before any load or save touches
        /// its Password.
        /// </summary>
        private PasswordEntry passwordEntry;

        /// <summary>
        /// The PAM account's name; the other PAM values sit in pamCredentialID and
        /// pamCredentialVaultID and are saved together with it.
        /// </summary>
        private string pamCredentialName;

        [DefaultValue(false)]
        public bool ShowLabelCredentials
        {
            get
            {
                return lblCredentials.Visible;
            }
            set
            {
                lblCredentials.Visible = value;
            }
        }

        /// <summary>
        /// The setter keeps the field and the shared search text box equal, because the same text
        /// box shows either a vault search string or a PAM account name.
        /// </summary>
        private string PamCredentialName
        {
            get
            {
                return pamCredentialName;
            }

            set
            {
                pamCredentialName = txtUserVaultSearch.Text = value;
            }
        }

		/// <summary>
		/// Filled by loading or by BrowsePAMAccount, and written out only when the mode is
		/// PAMCredential.
		/// </summary>
		private string pamCredentialID;
		private string pamCredentialVaultID;

        /// <summary>
        /// Tells LoadCredentials whether to preselect from Connection or from
        /// CredentialOverrideData; the single-argument LoadConnectionInControls reuses the last
        /// value stored here.
        /// </summary>
        private ConnectionOverrideMode overrideMode;
        /// <summary>
        /// Attaches this view to a native parent container given as a raw handle, then loads the
        /// connection's credential settings into the widgets.
        /// </summary>
        public CredentialView(Connection connection, IntPtr rawParentContainer) : base(connection, ConnectionEditMode.None)
        {
            Connection = connection;

            // Wraps the raw handle so this widget can be added as a child of the existing native
            // container.
            Container hostContainer = new Container(rawParentContainer);
            hostContainer.Add(this);

            // The property initializer leaves this false, and an object initializer would run only
            // after the constructor, so this branch runs on every construction.
            if (IsCredentialOverride is false)
            {
                GeneratePasswordEntry();

                CredentialDynamicValue = Connection.CredentialDynamicValue;
                CredentialDynamicDescription = Connection.CredentialDynamicDescription;

                // Application catalog connections get no source list; SetControlStates also hides
                // the source widgets for them.
                if (connection.ConnectionType != ConnectionType.ApplicationCatalog)
                {
                    FillCredentialSource(cbCredentialSource);
                }

                // FillCredentialSource has already chosen the active mode, so this check sees the
                // mode stored on the connection; the text box then shows either the PAM name or
                // the vault search string.
                if (GetCurrentCredentialSourceMode() == CredentialSourceMode.PAMCredential)
                {
                    PamCredentialName = Connection.PamCredentialName ?? string.Empty;
                    pamCredentialID = Connection.PamCredentialID;
                    pamCredentialVaultID = Connection.PamCredentialVaultID;
                }
                else
                {
                    txtUserVaultSearch.Text = Connection.CredentialPrivateVaultSearchString ?? string.Empty;
                }
            }

            // Runs after the fields are set so the dynamic-value link and session widgets match
            // the loaded mode.
            SetControlStates();
        }

        /// <summary>
        /// Builds the list of modes that can be offered in this context, in a fixed order, and
        /// selects the one matching the connection's stored credential ID.
        /// </summary>
        private void FillCredentialSource(ComboBox comboBox)
        {
            var lstCredChoices = new List<CredentialSourceMode>();

            // Inherit is offered only when ParentLegacy is null.
            if (Connection.ParentLegacy == null)
            {
                lstCredChoices.Add(CredentialSourceMode.Inherit);
            }

            if (Connection.ConnectionType == ConnectionType.FromExistingHost)
            {
                lstCredChoices.Add(CredentialSourceMode.InheritReverse);
            }

            // The private-vault search choice needs a private vault that is supported but is not
            // the current source.
            if (!PrivateConnectionService.IsCurrent && PrivateConnectionService.IsSupported())
            {
                lstCredChoices.Add(CredentialSourceMode.Private);
            }

            // Existing credential entries can be assigned only when allowed: outside the private
            // vault, or inside it when the data source settings allow the credential repository
            // there.
            if (ShowExistingCredentials && (!PrivateConnectionService.IsCurrent || ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault))
            {
                lstCredChoices.Add(CredentialSourceMode.Assign);
            }

            if (!PrivateConnectionService.IsCurrent)
            {
                lstCredChoices.Add(CredentialSourceMode.PersonalCredential);
            }

            // PAM is offered only when the connection passes the PAM support check with Success.
            if (PAMManager.ConnectionSupportsPamCredentials(Connection) == PamApplicationContextVerificationResult.Success)
			{
				lstCredChoices.Add(CredentialSourceMode.PAMCredential);
			}

            // These four modes are offered in every context; None, EmbeddedCredential,
            // CredentialBundle, UsePreviousCredential and PrivilegedAccess are never added to this
            // list.
            lstCredChoices.Add(CredentialSourceMode.Prompt);
            lstCredChoices.Add(CredentialSourceMode.UserDefault);
            lstCredChoices.Add(CredentialSourceMode.InvokeApp);
            lstCredChoices.Add(CredentialSourceMode.Search);

            // Selection always comes from Connection.CredentialConnectionID, even when the call
            // comes from loading override data.
            var credMode = GetCredentialSource(Connection.CredentialConnectionID);

            (comboBox.Model as ListStore)?.Clear();
            // The predicate marks the row whose mode equals credMode. For example, an empty stored
            // ID gives None, which is not in the list built above.
            comboBox.PopulateLocalized(value => value == credMode, lstCredChoices.ToArray());
        }

        /// <summary>
        /// Reverse of CredentialConnectionID. Null or empty gives None, each built-in ID gives its
        /// mode, and any other string is taken as a credential entry's ID and gives Assign.
        /// </summary>
        private CredentialSourceMode GetCredentialSource(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return CredentialSourceMode.None;
            }

            switch (id)
            {
                case Shared.CredentialsBuiltInIDs.EmbeddedID:
                    return CredentialSourceMode.EmbeddedCredential;

                case Shared.CredentialsBuiltInIDs.InheritID:
                    return CredentialSourceMode.Inherit;

                // This literal ID reads back as InheritReverse. Saving InheritReverse writes
                // InheritID, which reads back as Inherit.
                case "E2CC9029-CA3A-4308-BA54-16D5029BC8ED":
                    return CredentialSourceMode.InheritReverse;

                case Shared.CredentialsBuiltInIDs.UsePreviousID:
                    return CredentialSourceMode.UsePreviousCredential;

                case Shared.CredentialsBuiltInIDs.PersonalCredentialID:
                    return CredentialSourceMode.PersonalCredential;

                case Shared.CredentialsBuiltInIDs.PASMAccess:
                    return CredentialSourceMode.PrivilegedAccess;

                case Shared.CredentialsBuiltInIDs.PrivateVaultSearchID:
                    return CredentialSourceMode.Private;

                case Shared.CredentialsBuiltInIDs.CredentialBundle:
                    return CredentialSourceMode.CredentialBundle;

                case Shared.CredentialsBuiltInIDs.PAMCredentialBuiltInID:
                    return CredentialSourceMode.PAMCredential;

                // For example, the ID string of a stored credential entry lands here and selects
                // Assign.
                default:
                    return CredentialSourceMode.Assign;
            }
        }

        /// <summary>
        /// Builds the password entry only once; later calls return at once, so the button flags are
        /// captured at the first call.
        /// </summary>
        private void GeneratePasswordEntry()
        {
            if (passwordEntry != null)
            {
                return;
            }

            // A button's builder object is passed only when its flag is set, and null otherwise,
            // so PasswordbuttonBox receives just the buttons that are enabled.
            passwordEntry = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPasswordButtons"), CanRevealPassword ? Builder.GetRawOwnedObject("btnViewPassword") : null, CanGeneratePassword ? Builder.GetRawOwnedObject("btnGeneratePassword") : null, CanShowPasswordHistory ? Builder.GetRawOwnedObject("btnPasswordHistory") : null));
        }

        /// <summary>
        /// Shows the PAM account picker and stores the chosen name, ID and vault ID for saving; it
        /// does nothing when PAM is unsupported.
        /// </summary>
        private void BrowsePAMAccount()
        {
            if (PAMManager.IsSupported() is false)
            {
                return;
            }

            // The result is a tuple of name, id and vaultID, which are copied into the text box
            // and the three PAM fields below.
            var selectedIDs = PAMManager.SelectPAMCredentialFromPrompt((BaseConnectionDataSource)ConnectionManager.DataSource as RDMSConnectionDataSource);

            txtUserVaultSearch.Text = selectedIDs.name;

            pamCredentialName = selectedIDs.name;
			pamCredentialID = selectedIDs.id;
			pamCredentialVaultID = selectedIDs.vaultID;
		}

        /// <summary>
        /// Opens the credential browser and selects the entry the user chose in cbCredentials,
        /// provided that entry is already in the list.
        /// </summary>
        private void BrowseCredentials()
        {
            // Assign browses the data source engine's credentials; every other mode that reaches
            // here, such as PersonalCredential, browses the private vault engine's.
            var conn = ActionManager.BrowseCredentials(GetCurrentCredentialSourceMode() == CredentialSourceMode.Assign ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries);

            if (conn != null)
            {
                if (!(cbCredentials.Model is ListStore list))
                {
                    return;
                }

                // If the chosen entry is already active, nothing changes, so no changed signal is
                // raised.
                if (cbCredentials.GetActiveIter(out var activeIter))
                {
                    var selectedConn = (Connection)list.GetValue(activeIter, COMBOBOX_COLUMN_VALUE);

                    if (conn.ID == selectedConn.ID)
                    {
                        return;
                    }
                }

                int i = 0;

                // Linear scan by index; IterNthChild returns false past the last row. If the
                // chosen entry is not in the list, the selection stays as it was.
                while (list.IterNthChild(out var iter, i++))
                {
                    var iterConn = (Connection)list.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                    if (conn.ID == iterConn.ID)
                    {
                        cbCredentials.SetActiveIter(iter);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Edits the embedded credentials on a deep clone, so cancelling either dialog leaves
        /// Connection unchanged.
        /// </summary>
        private void EditEmbeddedCredentialEntry()
        {
            var clone = Connection.Clone(true);
            // Switching the clone to a credential entry type makes the editor show credential
            // fields rather than session fields.
            clone.ConnectionType = ConnectionType.CredentialEntry;

            // When no embedded credential exists yet, the user first picks a credential type in a
            // quick add window; the type and subtype are copied onto the clone.
            if (Connection.Credentials.IsEmptyEmbeddedCredentials)
            {
                using var addWindow = new AddConnectionWindow { IsChildLegacy = false, CanLoadImportTypes = false, AddConnectionType = AddConnectionType.Quick };

                if (addWindow.Run() != (int)ResponseType.Accept)
                {
                    return;
                }

                clone.Credentials.CredentialType = addWindow.SelectedConnection.Credentials.CredentialType;
                clone.Credentials.ConnectionSubType = addWindow.SelectedConnection.Credentials.ConnectionSubType;
            }

            using var editor = ConnectionEditorManager.GetEditor(clone, ConnectionEditMode.None, ConnectionEditMethod.CredentialEntryLegacy, canSchedule: false, parentIsWindow: false, showHost: true);

            if (editor.Run() != (int)ResponseType.Accept)
            {
                return;
            }

            // Reached only when the editor is accepted; only the credentials are copied back, not
            // the rest of the clone.
            Connection.Credentials = clone.Credentials;
        }

        /// <summary>
        /// Reads the mode stored in the active source row. With no active row it returns
        /// UsePreviousCredential, which CredentialConnectionID turns into UsePreviousID.
        /// </summary>
        private CredentialSourceMode GetCurrentCredentialSourceMode()
        {
            if (!cbCredentialSource.GetActiveIter(out TreeIter iter))
            {
                return CredentialSourceMode.UsePreviousCredential;
            }

            return (CredentialSourceMode)cbCredentialSource.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
        }

        /// <summary>
        /// Refills cbCredentials for Assign or PersonalCredential and picks a default row.
        /// </summary>
        private void LoadCredentials()
        {
            var mode = GetCurrentCredentialSourceMode();

            var list = cbCredentials.Model as ListStore;
            list?.Clear();

            // Assign lists the shared credentials; every other mode, in practice
            // PersonalCredential, lists the personal ones.
            var credentials = mode == CredentialSourceMode.Assign ? UIHelper.GetAvailableCredentials() : UIHelper.GetAvailablePersonalCredentials();

            // Personal entries are matched by id. Assigned ones are matched by full name on the
            // connection and by id in the override data. Each reads from the connection or from
            // the override data, depending on overrideMode.
            var defaultSelectionMatch = mode == CredentialSourceMode.PersonalCredential ? new Predicate<Connection>(cred => cred.ID.ToString() == (overrideMode == ConnectionOverrideMode.Connection ? Connection.PersonalConnectionID : CredentialOverrideData.PersonalCredentialConnectionID)) : new Predicate<Connection>(cred => overrideMode == ConnectionOverrideMode.Connection ? cred.GetNameFull() == Connection.CredentialConnectionSavedPath : cred.ID.ToString() == CredentialOverrideData.CredentialConnectionID);
            // The first row is always activated, and every later match re-activates, so the last
            // match wins. For example, with rows A, B and C and only B matching, A and then B is
            // set, so B ends up active; with no match, A stays.
            bool first = true;

            foreach (var connection in credentials)
            {
                // With no ListStore model nothing is appended and TreeIter.Zero is used instead.
                var iter = list?.AppendValues(connection.GetNameFull(), connection) ?? TreeIter.Zero;

                if (first || defaultSelectionMatch(connection))
                {
                    cbCredentials.SetActiveIter(iter);
                    first = false;
                }
            }
        }
        
        /// <summary>
        /// Clears both dynamic values and refreshes, which hides the clear button and restores the
        /// default link label.
        /// </summary>
        private void OnClearCredentialDynamicValue(object sender, EventArgs args)
        {
            CredentialDynamicValue = string.Empty;
            CredentialDynamicDescription = string.Empty;
            SetControlStates();
        }

        /// <summary>
        /// Raises the option change with the newly selected entry, then refreshes the dynamic-value
        /// link for it.
        /// </summary>
        private void OnCredentialChanged(object sender, EventArgs args)
        {
            if (!cbCredentials.GetActiveIter(out TreeIter iter))
            {
                return;
            }

            var connection = cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;

            OptionChangeManager.SignalChanges(this, "CredentialSession", connection);
            SetControlStates();
        }

        /// <summary>
        /// ConnectBefore runs this before the label's default link handling.
        /// </summary>
        [ConnectBefore]
        private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
        {
            // Marks the activate-link signal as handled so the placeholder href in the markup is
            // not opened.
            args.RetVal = true;
            // WIthin the Personal Vault, we need to load the Dynamic Parameters from private vault too
            var result = CredentialConnectionID == Shared.CredentialsBuiltInIDs.PersonalCredentialID ? CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.PrivateVaultEngine.FindConnection(PersonalCredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription) : CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription);

            // A null result, or a Result that is not true, keeps the previous values.
            if (result?.Result is not true)
            {
                return;
            }

            CredentialDynamicValue = result.Value;
            CredentialDynamicDescription = result.Description;

            SetControlStates();
        }

        /// <summary>
        /// Updates visibility for the new mode, reloads the credential list where one is needed,
        /// and announces the change.
        /// </summary>
        private void OnCredentialModeChanged(object sender, EventArgs args)
        {
            var mode = GetCurrentCredentialSourceMode();
            // The credential list is shown only for modes that pick a stored entry; the shared
            // text box only for the vault search and PAM modes.
            cbCredentials.Visible = mode == CredentialSourceMode.Assign || mode == CredentialSourceMode.PersonalCredential;
            txtUserVaultSearch.Visible = mode == CredentialSourceMode.Private || mode == CredentialSourceMode.PAMCredential;
            butCredentialSettings.Visible = mode == CredentialSourceMode.Assign || mode == CredentialSourceMode.EmbeddedCredential || mode == CredentialSourceMode.CredentialBundle || mode == CredentialSourceMode.PersonalCredential || mode == CredentialSourceMode.PAMCredential || mode == CredentialSourceMode.PrivilegedAccess;

            // Hidden here and shown again by SetControlStates only when the selected entry
            // supports dynamic values.
            butCredentialDynamicValue.Visible = false;
            // The surrounding box is hidden when neither of its two children is visible.
            boxCreds.Visible = cbCredentials.Visible || txtUserVaultSearch.Visible;

            // Loaded before SetControlStates so that the selected entry it reads belongs to the
            // new mode's list.
            if (mode == CredentialSourceMode.Assign || mode == CredentialSourceMode.PersonalCredential)
            {
                LoadCredentials();
            }

            OptionChangeManager.SignalChanges(this, "CredentialConnectionID", mode);
            SetControlStates();
        }

        /// <summary>
        /// The settings button's action depends on the mode; modes without a case do nothing, and
        /// the button is hidden for them by OnCredentialModeChanged.
        /// </summary>
        private void OnCredentialSettings(object sender, EventArgs args)
        {
            switch (GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.Assign:
                case CredentialSourceMode.PersonalCredential:
                    BrowseCredentials();
                    break;

                case CredentialSourceMode.EmbeddedCredential:
                    EditEmbeddedCredentialEntry();
                    break;

                case CredentialSourceMode.CredentialBundle:
                    ActionManager.EditMyPersonalCredentials();
                    break;

                case CredentialSourceMode.PAMCredential:
                    BrowsePAMAccount();
                    break;

                case CredentialSourceMode.PrivilegedAccess:
                    ActionManager.EditMyPrivilegedAccount();
                    break;
            }
        }

        /// <summary>
        /// Refreshes visibility and the dynamic-value link from the current mode and selection;
        /// called after every load and change.
        /// </summary>
        private void SetControlStates()
        {
            // Reset first, so the clear button stays hidden on every early return below.
            butClearCredentialDynamicValue.Visible = false;

            if (Connection.ConnectionType == ConnectionType.ApplicationCatalog)
            {
                // Chained assignment hides all four source widgets in one statement.
                cbCredentialSource.Visible = cbCredentials.Visible = lblCredentials.Visible = butCredentialSettings.Visible = false;
                return;
            }

            var mode = GetCurrentCredentialSourceMode();
            // Session fields show only when allowed and when the mode is None, meaning the values
            // are typed into this page.
            sgSessionSpecific.Widgets.ForEach(widget => widget.Visible = CanShowSessionSpecificFields && mode == CredentialSourceMode.None);

            var connection = cbCredentials.GetSelectedValue<Connection>(COMBOBOX_COLUMN_VALUE);

            // With no selected entry the link keeps its current visibility, which
            // OnCredentialModeChanged has already set to hidden.
            if (connection == null)
            {
                return;
            }

            // Assign checks the entry by CredentialConnectionID; PersonalCredential checks the
            // selected entry's own ID with the second argument set to true.
            var showDynamicParameterButton = ((mode == CredentialSourceMode.Assign && CredentialTypeManager.SupportCredentialDynamicValue(CredentialConnectionID)) || (mode == CredentialSourceMode.PersonalCredential && CredentialTypeManager.SupportCredentialDynamicValue(connection.ID.ToString(), true)));
            butCredentialDynamicValue.Visible = showDynamicParameterButton;

            var label = UIResources.butCredentialDynamicValue;

            // A saved description replaces the default label and brings up the clear button, but
            // only while the link is shown.
            if (!string.IsNullOrEmpty(CredentialDynamicDescription) && showDynamicParameterButton)
            {
                label = System.Security.SecurityElement.Escape(CredentialDynamicDescription);
                butClearCredentialDynamicValue.Visible = true;
            }

            // The description is escaped before it is placed into Pango markup.
            butCredentialDynamicValue.Markup = "<a href=\"dummy\">" + label + "</a>";
        }

        /// <summary>
        /// Reuses the override mode stored by an earlier load; on a first call the field still
        /// holds its default enum value.
        /// </summary>
        public bool LoadConnectionInControls(BaseConnectionOverride connectionOverride) => LoadConnectionInControls(connectionOverride, overrideMode);
        /// <summary>
        /// Loads from a connection override. The password entry must exist before its Password is
        /// set below.
        /// </summary>
        public bool LoadConnectionInControls(BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
        {
            ConnectionOverride = connectionOverride;
            this.overrideMode = overrideMode;
            GeneratePasswordEntry();

            CredentialDynamicValue = ConnectionOverride.CredentialDynamicValue;
            CredentialDynamicDescription = ConnectionOverride.CredentialDynamicDescription;

            // The source list is rebuilt and selected from Connection's stored ID, not the
            // override's.
            FillCredentialSource(cbCredentialSource);

            // Session values are copied in only when those fields can be shown; otherwise the
            // widgets keep their earlier text.
            if (CanShowSessionSpecificFields)
            {
                txtDomain.Text = ConnectionOverride.Domain;
                txtUsername.Text = ConnectionOverride.UserName;
                passwordEntry.Password = ConnectionOverride.Password;
            }

            // Like the constructor, but the search text box is cleared for modes other than PAM,
            // not filled with a vault search string.
            if (GetCurrentCredentialSourceMode() == CredentialSourceMode.PAMCredential)
            {
                PamCredentialName = ConnectionOverride.PamCredentialName ?? string.Empty;
                pamCredentialID = ConnectionOverride.PamCredentialId;
                pamCredentialVaultID = ConnectionOverride.PamCredentialVaultId;
            }
            else
            {
                txtUserVaultSearch.Text = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Same sequence as the override overload, reading from CredentialOverrideData, which also
        /// replaces the current instance.
        /// </summary>
        public bool LoadConnectionInControls(CredentialOverrideData overrideData, ConnectionOverrideMode overrideMode)
        {
            CredentialOverrideData = overrideData;
            this.overrideMode = overrideMode;
            GeneratePasswordEntry();

            CredentialDynamicValue = CredentialOverrideData.CredentialDynamicValue;
            CredentialDynamicDescription = CredentialOverrideData.CredentialDynamicDescription;

            FillCredentialSource(cbCredentialSource);

            if (CanShowSessionSpecificFields)
            {
                txtDomain.Text = CredentialOverrideData.Domain;
                txtUsername.Text = CredentialOverrideData.UserName;
                passwordEntry.Password = CredentialOverrideData.Password;
            }

            if (GetCurrentCredentialSourceMode() == CredentialSourceMode.PAMCredential)
            {
                PamCredentialName = CredentialOverrideData.PamCredentialName ?? string.Empty;
                pamCredentialID = CredentialOverrideData.PamCredentialId;
                pamCredentialVaultID = CredentialOverrideData.PamCredentialVaultId;
            }
            else
            {
                txtUserVaultSearch.Text = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Writes the page into CredentialOverrideData. Every field is blanked first, so only
        /// values belonging to the current mode survive. It returns false only for an override page
        /// that is disabled.
        /// </summary>
        public bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
        {
            // Sensitive is the widget's enabled state; it records whether the override is active.
            CredentialOverrideData.OverrideCredential = Sensitive;
            CredentialOverrideData.Domain = string.Empty;
            CredentialOverrideData.UserName = string.Empty;
            CredentialOverrideData.Password = string.Empty;

            // Dynamic values are kept only for the personal-credential and assign cases.
            // CredentialConnectionID returns the personal built-in id only in PersonalCredential
            // mode.
            if (CredentialConnectionID != Shared.CredentialsBuiltInIDs.PersonalCredentialID && GetCurrentCredentialSourceMode() != CredentialSourceMode.Assign)
            {
                // These clear the view's own values too, so after saving in another mode the link
                // falls back to its default label.
                CredentialDynamicValue = string.Empty;
                CredentialDynamicDescription = string.Empty;
            }

            CredentialOverrideData.CredentialConnectionID = string.Empty;
            CredentialOverrideData.PersonalCredentialConnectionID = string.Empty;
            CredentialOverrideData.CredentialConnectionGroup = string.Empty;
            CredentialOverrideData.CredentialDynamicValue = string.Empty;
			CredentialOverrideData.CredentialDynamicDescription = string.Empty;
			CredentialOverrideData.PamCredentialId = string.Empty;
			CredentialOverrideData.PamCredentialVaultId = string.Empty;
			CredentialOverrideData.PamCredentialName = string.Empty;

			// Returns after the blanking, so a disabled override page leaves empty override data.
			if (IsCredentialOverride && !Sensitive)
            {
                return false;
            }

            switch (GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.EmbeddedCredential:
                    CredentialOverrideData.CredentialConnectionID = Shared.CredentialsBuiltInIDs.EmbeddedID;
                    break;

                case CredentialSourceMode.CredentialBundle:
                    CredentialOverrideData.CredentialConnectionID = Shared.CredentialsBuiltInIDs.CredentialBundle;
                    break;

                case CredentialSourceMode.PersonalCredential:
                    CredentialOverrideData.CredentialConnectionID = Shared.CredentialsBuiltInIDs.PersonalCredentialID;
                    CredentialOverrideData.PersonalCredentialConnectionID = PersonalCredentialConnectionID;
                    CredentialOverrideData.CredentialDynamicValue = CredentialDynamicValue;
                    CredentialOverrideData.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;

                case CredentialSourceMode.Assign:
                    CredentialOverrideData.CredentialConnectionID = CredentialConnectionID;
                    CredentialOverrideData.CredentialDynamicValue = CredentialDynamicValue;
                    CredentialOverrideData.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;

                case CredentialSourceMode.PAMCredential:
                    CredentialOverrideData.CredentialConnectionID = Shared.CredentialsBuiltInIDs.PAMCredentialBuiltInID;
					CredentialOverrideData.PamCredentialId = pamCredentialID;
					CredentialOverrideData.PamCredentialVaultId = pamCredentialVaultID;
					CredentialOverrideData.PamCredentialName = pamCredentialName;
					break;

                case CredentialSourceMode.PrivilegedAccess:
                    CredentialOverrideData.CredentialConnectionID = Shared.CredentialsBuiltInIDs.PASMAccess;
                    break;

                // Reached by None, Inherit, Prompt and the other modes without a case; only these
                // keep the typed domain, user name and password.
                default:
                    CredentialOverrideData.Domain = txtDomain.Text;
                    CredentialOverrideData.UserName = txtUsername.Text;
                    CredentialOverrideData.Password = passwordEntry.Password;
                    CredentialOverrideData.CredentialConnectionID = string.Empty;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Writes the page into a connection. Every credential field is blanked first, so values
        /// from an earlier mode never remain.
        /// </summary>
        public bool SaveInConnection(Connection connectionToSave)
        {
            // Application catalog connections are left as they are, matching the hidden source
            // widgets.
            if (connectionToSave.ConnectionType == ConnectionType.ApplicationCatalog)
            {
                return true;
            }

            connectionToSave.CredentialConnectionID = string.Empty;
            connectionToSave.CredentialConnectionSavedPath = string.Empty;
            connectionToSave.CredentialConnectionGroup = string.Empty;
            connectionToSave.PersonalConnectionID = string.Empty;
            connectionToSave.CredentialDynamicValue = string.Empty;
            connectionToSave.CredentialDynamicDescription = string.Empty;
            connectionToSave.CredentialPrivateVaultSearchString = string.Empty;
            // Set on every save except for application catalog connections.
            connectionToSave.CredentialInheritedMode = CredentialInheritedMode.Overridden;
            connectionToSave.PamCredentialID = string.Empty;
            connectionToSave.PamCredentialName = string.Empty;
            connectionToSave.PamCredentialVaultID = string.Empty;

            switch (GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.EmbeddedCredential:
                    connectionToSave.CredentialConnectionID = Shared.CredentialsBuiltInIDs.EmbeddedID;
                    break;

                case CredentialSourceMode.PrivilegedAccess:
                    connectionToSave.CredentialConnectionID = Shared.CredentialsBuiltInIDs.PASMAccess;
                    break;

                case CredentialSourceMode.UsePreviousCredential:
					connectionToSave.CredentialConnectionID = Shared.CredentialsBuiltInIDs.UsePreviousID;
					break; 

                case CredentialSourceMode.CredentialBundle:
                    connectionToSave.CredentialConnectionID = Shared.CredentialsBuiltInIDs.CredentialBundle;
                    break;

                case CredentialSourceMode.Inherit:
                case CredentialSourceMode.InheritReverse:
                    connectionToSave.CredentialConnectionID = Shared.CredentialsBuiltInIDs.InheritID;
                    break;

                case CredentialSourceMode.PersonalCredential:
                    connectionToSave.CredentialConnectionID = Shared.CredentialsBuiltInIDs.PersonalCredentialID;
                    // Without an active row, PersonalConnectionID stays empty while the personal
                    // built-in ID is still saved.
                    if (cbCredentials.GetActiveIter(out TreeIter personalIter))
                    {
                        var connection = cbCredentials.Model.GetValue(personalIter, COMBOBOX_COLUMN_VALUE) as Connection;
                        connectionToSave.PersonalConnectionID = connection?.ID.ToString() ?? string.Empty;
                    }

                    connectionToSave.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;

                case CredentialSourceMode.Private:
                    connectionToSave.CredentialConnectionID = Shared.CredentialsBuiltInIDs.PrivateVaultSearchID;
                    connectionToSave.CredentialPrivateVaultSearchString = txtUserVaultSearch.Text;
                    break;

                case CredentialSourceMode.Assign:
                    // Both the ID and the full path of the selected entry are saved;
                    // LoadCredentials later matches the path when reading from the connection.
                    if (cbCredentials.GetActiveIter(out TreeIter iter))
                    {
                        var connection = cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
                        connectionToSave.CredentialConnectionID = connection?.ID.ToString() ?? string.Empty;
                        connectionToSave.CredentialConnectionSavedPath = connection?.GetNameFull() ?? string.Empty;
                    }

                    connectionToSave.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                 
                case CredentialSourceMode.PAMCredential:
                    connectionToSave.CredentialConnectionID = Shared.CredentialsBuiltInIDs.PAMCredentialBuiltInID;
					connectionToSave.PamCredentialID = pamCredentialID;
					connectionToSave.PamCredentialName = pamCredentialName;
					connectionToSave.PamCredentialVaultID = pamCredentialVaultID;
					break;

                // Typed values are stored only for configured RDP connections, and only when the
                // session fields are allowed. Prompt, UserDefault, InvokeApp and Search have no
                // case, so they leave every blanked field empty.
                case CredentialSourceMode.None:
                    if (CanShowSessionSpecificFields && connectionToSave.ConnectionType == ConnectionType.RDPConfigured)
                    {
                        connectionToSave.RDP.Password = passwordEntry.Password;
                        connectionToSave.RDP.Domain = txtDomain.Text;
                        connectionToSave.RDP.UserName = txtUsername.Text;
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// A normal view saves into the connection. An override page saves into the override
        /// data.
        /// </summary>
        public bool Save()
        {
            // The connection path always returns true; the override path returns false for a
            // disabled override page.
            if (!IsCredentialOverride)
            {
                return SaveInConnection(Connection);
            }

            return SaveConnectionFromControls(ConnectionOverride);
        }
    }
}
