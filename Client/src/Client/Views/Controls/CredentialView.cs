/*
 * A GTK panel that lets the user choose where a connection gets its credentials and writes that
 * choice back. The chosen mode is not kept in a field: it is read from the active row of
 * cbCredentialSource each time it is needed. Each mode except the existing-entry choice maps to a
 * fixed ID string, and GetCredentialSource turns such an ID back into a mode. The constructor or a
 * LoadConnectionInControls overload fills the source combo and restores the stored mode.
 * OnCredentialModeChanged and SetControlStates then decide which widgets are visible. Save writes
 * the selection either into the Connection or into CredentialOverrideData, depending on
 * IsCredentialOverride.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Container = Gtk.Container;

namespace Client.Views.Controls
{
    using UIHelper = Client.Helpers.UIHelper;
    using LicenseManager = Daldevel.RemoteDesktopManager.Managers.LicenseManager;

    /// <summary>
    /// Serves as a connection settings page and as an override page. The same widgets and mode
    /// logic feed two save paths, SaveInConnection and SaveConnectionFromControls.
    /// </summary>
    public class CredentialView : Views.Connections.BaseGeneralSettingsView,
        IConnectionSettingPage,
        IEngine,
        IConnectionOverrideSettingPage
    {
        #region ComboBox Columns

        /// <summary>
        /// Column indices shared by both combo boxes. Column 0 holds the shown text. Column 1 holds
        /// the underlying object: a Connection in cbCredentials, or a CredentialSourceMode in
        /// cbCredentialSource.
        /// </summary>
        private const int COMBOBOX_COLUMN_TEXT = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion

        #region Builder Objects

        [Builder.Object] private readonly Box boxCreds;
        [Builder.Object] private readonly Button butClearCredentialDynamicValue;
        [Builder.Object] private readonly Button butCredentialSettings;
        [Builder.Object] private readonly ComboBox cbCredentials;
        [Builder.Object] private readonly ComboBox cbCredentialSource;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtUserVaultSearch;
        [Builder.Object] private readonly SizeGroup sgSessionSpecific;
        [Builder.Object] private readonly Label butCredentialDynamicValue;
        [Builder.Object] private readonly Label lblCredentials;

        #endregion

        /// <summary>
        /// Built lazily by GeneratePasswordEntry. It stays null until the constructor or a load
        /// method runs it, and code that reads Password relies on that having happened.
        /// </summary>
        private PasswordEntry passwordEntry;
        /// <summary>
        /// Holds the PAM selection between a browse or load and the next save. Both save methods
        /// copy these three values only in PAM mode.
        /// </summary>
        private string pamCredentialName;
        private string pamCredentialID;
        private string pamCredentialVaultID;
        /// <summary>
        /// Decides which stored ID LoadCredentials tries to reselect. With None it uses the
        /// Connection's own IDs; with any other value it uses CredentialOverrideData's IDs. It is
        /// set only by the two-argument load methods.
        /// </summary>
        private ConnectionOverrideMode overrideMode;

        /// <summary>
        /// Replaced by LoadConnectionInControls(CredentialOverrideData, ...) and filled by
        /// SaveConnectionFromControls, which first resets every credential field it writes.
        /// </summary>
        public CredentialOverrideData CredentialOverrideData { get; private set; } = new CredentialOverrideData();

        /// <summary>
        ///     Whether to display embedded credentials in the credential source list or not.
        /// </summary>
        public bool ShowEmbeddedCredentials { get; set; } = true;

        /// <summary>
        ///     Whether to display existing credential entries in the credential source list or not.
        /// </summary>
        public bool ShowExistingCredentials { get; set; } = true;

        /// <summary>
        /// The view adds itself to a GTK container wrapped around the native parent pointer. The
        /// rest of the setup runs only when IsCredentialOverride is false at that moment; otherwise
        /// a load method is expected to fill the controls.
        /// </summary>
        public CredentialView(ConnectionEngine engine, Connection connection, IntPtr rawParentContainer) : base(engine, connection)
        {
            Connection = connection;
            var parentContainer = new Container(rawParentContainer);
            parentContainer.Add(this);

            if (!IsCredentialOverride)
            {
                GeneratePasswordEntry();

                CredentialDynamicValue = Connection.CredentialDynamicValue;
                CredentialDynamicDescription = Connection.CredentialDynamicDescription;

                // For multi-remote-desktop connections the source list is left unfilled.
                // SetControlStates then hides the credential widgets, and SaveInConnection leaves
                // such connections untouched.
                if (connection.ConnectionType != ConnectionType.MultiRemoteDesktopConnection)
                {
                    FillCredentialSource(cbCredentialSource);
                }

                // This check must follow FillCredentialSource, because the mode is read back from
                // the combo that call has just filled and selected.
                if (GetCurrentCredentialSourceMode() == CredentialSourceMode.PAM)
                {
                    // Going through the property setter also puts the name into
                    // txtUserVaultSearch, so the search entry shows the PAM entry name.
                    PamCredentialName = Connection.PamCredentialName ?? string.Empty;
                    pamCredentialID = Connection.PamCredentialID;
                    pamCredentialVaultID = Connection.PamCredentialVaultID;
                }
                else
                {
                    txtUserVaultSearch.Text = Connection.CredentialPrivateVaultSearchString ?? string.Empty;
                }
            }

            SetControlStates();
        }

        /// <summary>
        /// The setter below applies the new value at once, to every widget in sgSessionSpecific.
        /// SetControlStates later recomputes their visibility from both this flag and the current
        /// mode.
        /// </summary>
        private bool canShowSessionSpecificFields = true;

        public bool CanShowSessionSpecificFields
        {
            get => canShowSessionSpecificFields;
            set
            {
                canShowSessionSpecificFields = value;

                sgSessionSpecific.Widgets.ForEach(widget => widget.Visible = value);
            }
        }

        private bool canShowPasswordHistory = true;
        public bool CanShowPasswordHistory
        {
            get => canShowPasswordHistory;
            set
            {
                canShowPasswordHistory = value;
                // The entry is rebuilt only when the existing entry's button presence differs from
                // the new value. GeneratePasswordEntry itself returns at once when passwordEntry
                // is already set.
                if (passwordEntry is null || passwordEntry.PasswordButtonBox.HasPasswordHistoryButton != value)
                {
                    GeneratePasswordEntry();
                }
            }
        }

        private bool canGeneratePassword = true;
        public bool CanGeneratePassword
        {
            get => canGeneratePassword;
            set
            {
                canGeneratePassword = value;
                if (passwordEntry is null || passwordEntry.PasswordButtonBox.HasPasswordGeneratorButton != value)
                {
                    GeneratePasswordEntry();
                }
            }
        }

        private bool canRevealPassword = true;
        public bool CanRevealPassword
        {
            get => canRevealPassword;
            set
            {
                canRevealPassword = value;
                if (passwordEntry is null || passwordEntry.PasswordButtonBox.HasPasswordVisibilityButton != value)
                {
                    GeneratePasswordEntry();
                }
            }
        }

        /// <summary>
        ///     Shows or hides the label containing the "Credential" text.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowLabelCredentials
        {
            get => lblCredentials.Visible;
            set => lblCredentials.Visible = value;
        }

        private string PamCredentialName
        {
            get => pamCredentialName;
            // A chained assignment, so the backing field and the search entry text always receive
            // the same string.
            set => pamCredentialName = txtUserVaultSearch.Text = value;
        }
        /// <summary>
        /// Turns the current mode into the ID string that is stored. None gives an empty string.
        /// The default branch covers ExistingCredentialEntry, PamMyPrivilegedAccount and any other
        /// unlisted mode. It returns the ID of the Connection selected in cbCredentials, or null
        /// when no row is active.
        /// </summary>
        private string CredentialConnectionID
        {
            get
            {
                switch (GetCurrentCredentialSourceMode())
                {
                    case CredentialSourceMode.None:
                        return string.Empty;
                    case CredentialSourceMode.EmbeddedCredentialEntry:
                        return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    case CredentialSourceMode.Personal:
                        return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    case CredentialSourceMode.PrivilegedAccount:
                    case CredentialSourceMode.PrivilegedAccountPrompt:
                        return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    case CredentialSourceMode.PrivatePersonalCredential:
                        return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    case CredentialSourceMode.Manual:
                        return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    case CredentialSourceMode.Vault:
                        return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    case CredentialSourceMode.PAM:
                        return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                    default:
                        if (!cbCredentials.GetActiveIter(out var activeIter))
                        {
                            return null;
                        }
                        var selected = cbCredentials.Model.GetValue(activeIter, COMBOBOX_COLUMN_VALUE) as Connection;
                        return selected?.ID.ToString();
                }
            }
        }

        /// <summary>
        /// Loaded from the connection or the override data, and changed by
        /// OnCredentialDynamicParameter and OnClearCredentialDynamicValue. The save methods persist
        /// it only for existing and private personal credential modes.
        /// </summary>
        private string CredentialDynamicDescription { get; set; }
        private string CredentialDynamicValue { get; set; }
        /// <summary>
        /// Unlike CredentialConnectionID, this returns an empty string rather than null when
        /// nothing is selected, or when the row does not hold a Connection.
        /// </summary>
        private string PersonalCredentialConnectionID
        {
            get
            {
                if (!cbCredentials.GetActiveIter(out var activeIter))
                {
                    return string.Empty;
                }
                var selected = cbCredentials.Model.GetValue(activeIter, COMBOBOX_COLUMN_VALUE) as Connection;
                return selected?.ID.ToString() ?? string.Empty;
            }
        }

        public Connection Connection { get; set; }

        public BaseConnectionOverride ConnectionOverride { get; set; }
        /// <summary>
        /// Read in the constructor, to skip the initial load, and in Save, to choose the save path.
        /// </summary>
        public bool IsCredentialOverride { get; set; }
        /// <summary>
        /// An auto-property that starts false. The PAM mode is therefore offered only when this has
        /// been set to true before a fill method runs.
        /// </summary>
        public bool ShowPamCredentials { get; set; }

        /// <summary>
        /// Builds the list of offered modes and selects the one that matches
        /// Connection.CredentialConnectionID. Vault, Manual and PrivilegedAccountPrompt are removed
        /// on every call; the other modes are removed only when their condition applies. For
        /// example, a stored ID of "9F3C3BCF-068A-4927-B996-CA52154CAE3B" makes GetCredentialSource
        /// return Personal, so the Personal row is selected if it is still in the list.
        /// </summary>
        private void FillCredentialSource(ComboBox comboBox)
        {
            var comboBoxCredMode = CredentialTypeManager.CreateCredentialSourceModeDefault(true);
            comboBoxCredMode.Remove(CredentialSourceMode.Vault);
            comboBoxCredMode.Remove(CredentialSourceMode.Manual);
            comboBoxCredMode.Remove(CredentialSourceMode.PrivilegedAccountPrompt);

            if (!ShowEmbeddedCredentials)
            {
                comboBoxCredMode.Remove(CredentialSourceMode.EmbeddedCredentialEntry);
            }

            var dataSource = Engine.DataSource;

            // PAM is removed either when the data source has no valid PAM license, or by the next
            // check. That check needs PAM support, ShowPamCredentials and data-source support for
            // PAM overrides all to be present.
            if (!LicenseManager.HasValidPAMLicense(Engine.DataSource))
            {
                comboBoxCredMode.Remove(CredentialSourceMode.PAM);
            }

            if (!PAMManager.IsSupported(Engine) || (!ShowPamCredentials) || !dataSource.SupportOverrideConnectionCredentialsWithPAM)
            {
                comboBoxCredMode.Remove(CredentialSourceMode.PAM);
            }

            if (!PrivateConnectionManager.IsSupported(Engine))
            {
                comboBoxCredMode.Remove(CredentialSourceMode.PrivatePersonalCredential);
            }

            // Existing credential entries are hidden when the page turns them off. They are also
            // hidden for a private engine whose settings do not allow a credential repository in
            // the private vault.
            if (!ShowExistingCredentials || (Engine.IsPrivate && !Engine.DataSourceSettings.AllowCredentialRepositoryInPrivateVault))
            {
                comboBoxCredMode.Remove(CredentialSourceMode.ExistingCredentialEntry);
            }

            var credMode = GetCredentialSource(Connection.CredentialConnectionID);

            (cbCredentialSource.Model as ListStore)?.Clear();
            
            WidgetUtils.PopulateLocalizedFromList(comboBox, comboBoxCredMode, value => value == credMode);
        }

        /// <summary>
        /// Applies the same filtering as the overload above. The difference is that the mode to
        /// select comes from the override data's CredentialConnectionID.
        /// </summary>
        private void FillCredentialSource(ComboBox comboBox, CredentialOverrideData overrideData)
        {
            var comboBoxCredMode = CredentialTypeManager.CreateCredentialSourceModeDefault(true);
            comboBoxCredMode.Remove(CredentialSourceMode.Vault);
            comboBoxCredMode.Remove(CredentialSourceMode.Manual);
            comboBoxCredMode.Remove(CredentialSourceMode.PrivilegedAccountPrompt);

            if (!ShowEmbeddedCredentials)
            {
                comboBoxCredMode.Remove(CredentialSourceMode.EmbeddedCredentialEntry);
            }

            var dataSource = Engine.DataSource;

            if (!LicenseManager.HasValidPAMLicense(Engine.DataSource))
            {
                comboBoxCredMode.Remove(CredentialSourceMode.PAM);
            }

            if (!PAMManager.IsSupported(Engine) || !ShowPamCredentials || !dataSource.SupportOverrideConnectionCredentialsWithPAM)
            {
                comboBoxCredMode.Remove(CredentialSourceMode.PAM);
            }

            if (!PrivateConnectionManager.IsSupported(Engine))
            {
                comboBoxCredMode.Remove(CredentialSourceMode.PrivatePersonalCredential);
            }

            if (!ShowExistingCredentials || (Engine.IsPrivate && !Engine.DataSourceSettings.AllowCredentialRepositoryInPrivateVault))
            {
                comboBoxCredMode.Remove(CredentialSourceMode.ExistingCredentialEntry);
            }

            var credMode = GetCredentialSource(overrideData.CredentialConnectionID);

            (cbCredentialSource.Model as ListStore)?.Clear();

            WidgetUtils.PopulateLocalizedFromList(comboBox, comboBoxCredMode, value => value == credMode);
        }

        /// <summary>
        /// Maps a stored ID back to a mode. A null or empty ID gives None. Two different IDs both
        /// give PrivilegedAccountPrompt. Any other non-empty string is treated as the ID of a
        /// credential entry and gives ExistingCredentialEntry. The switch compares strings exactly,
        /// including case.
        /// </summary>
        private CredentialSourceMode GetCredentialSource(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return CredentialSourceMode.None;
            }

            switch (id)
            {
                case "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA": return CredentialSourceMode.EmbeddedCredentialEntry;
                case "E2CC9029-CA3A-4308-BA54-16D5029BC8ED":
                case "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF": return CredentialSourceMode.PrivilegedAccountPrompt;
                case "9F3C3BCF-068A-4927-B996-CA52154CAE3B": return CredentialSourceMode.Personal;
                case "245A4245-48E7-4DF5-9C4C-11861D8E1F81": return CredentialSourceMode.PrivatePersonalCredential;
                case "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F": return CredentialSourceMode.Manual;
                case "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC": return CredentialSourceMode.Vault;
                case "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE": return CredentialSourceMode.PAM;
                case "0BCD4B51-1E29-4FCF-9B01-15684E1FA033": return CredentialSourceMode.PamMyPrivilegedAccount;
                default: return CredentialSourceMode.ExistingCredentialEntry;
            }
        }

        /// <summary>
        /// Builds the password entry only once. The view, generate and history buttons are passed
        /// as native objects only when the matching Can... flag is true at that moment; otherwise
        /// they are passed as null.
        /// </summary>
        private void GeneratePasswordEntry()
        {
            if (passwordEntry is not null) return;

            passwordEntry = new PasswordEntry(
                Builder.GetRawOwnedObject("txtPassword"),
                new PasswordbuttonBox(
                    Builder.GetRawOwnedObject("boxPasswordButtons"),
                    CanRevealPassword ? Builder.GetRawOwnedObject("btnViewPassword") : default(IntPtr?),
                    CanGeneratePassword ? Builder.GetRawOwnedObject("btnGeneratePassword") : default(IntPtr?),
                    CanShowPasswordHistory ? Builder.GetRawOwnedObject("btnPasswordHistory") : default(IntPtr?)
                )
            );
        }
        /// <summary>
        /// Asks the PAM manager to pick an entry, then stores its name, entry ID and repository ID
        /// for the next save. The name is written to both the search entry and the field, as the
        /// PamCredentialName setter does.
        /// </summary>
        private void BrowsePAMAccount()
        {
            if (!PAMManager.IsSupported(Engine)) return;

            var result = PAMManager.SelectPAMCredentialFromPrompt(Engine);
            txtUserVaultSearch.Text = result.entryName;
            pamCredentialName = result.entryName;
            pamCredentialID = result.entryID;
            pamCredentialVaultID = result.repositoryID;
        }

        /// <summary>
        /// The browse dialog lists data-source credentials in existing-entry mode and private-vault
        /// credentials otherwise. A chosen entry is activated in cbCredentials only if a row with
        /// the same ID exists. Nothing changes when the dialog returns null, when the model is not
        /// a ListStore, or when the chosen entry is already active.
        /// </summary>
        private void BrowseCredentials()
        {
            var allConnections = GetCurrentCredentialSourceMode() == CredentialSourceMode.ExistingCredentialEntry
                ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries
                : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;

            var selection = ActionManager.BrowseCredentials(Engine, allConnections, false);

            if (selection is not null)
            {
                if (!(cbCredentials.Model is ListStore list)) return;

                if (cbCredentials.GetActiveIter(out var activeIter))
                {
                    var activeCred = (Connection)list.GetValue(activeIter, COMBOBOX_COLUMN_VALUE);
                    if (selection.ID == activeCred.ID) return;
                }

                var currentIter = 0;
                // The post-increment visits rows 0, 1, 2 and so on until IterNthChild fails. If no
                // ID matches, the selection stays as it was.
                while (list.IterNthChild(out var iter, currentIter++))
                {
                    var equalCred = (Connection)list.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                    if (selection.ID != equalCred.ID) continue;
                    cbCredentials.SetActiveIter(iter);
                    break;
                }
            }
        }

        /// <summary>
        /// Edits a clone of the connection, typed as a Credential, so that cancelling leaves
        /// Connection untouched. Only after the editor is accepted are the clone's credentials
        /// copied back into Connection.Credentials.
        /// </summary>
        private void EditEmbeddedCredentialEntry()
        {
            var connection = Connection.Clone(true, false);
            connection.ConnectionType = ConnectionType.Credential;

            // Empty embedded credentials have no credential type yet. The user first picks a
            // session type, and its credential type and subtype seed the clone before the editor
            // opens.
            if (Connection.Credentials.IsEmptyEmbeddedCredentials)
            {
                using var selectTypeWindow = new Windows.AddConnectionWindow(Engine)
                {
                    IsChildLegacy = false,
                    CanLoadImportTypes = false,
                    AddConnectionType = AddConnectionType.SelectSession,
                };

                var selectTypeResult = selectTypeWindow.Run();
                if (selectTypeResult != (int)ResponseType.Accept)
                {
                    return;
                }

                connection.Credentials.CredentialType = selectTypeWindow.SelectedConnection.Credentials.CredentialType;
                connection.Credentials.ConnectionSubType = selectTypeWindow.SelectedConnection.Credentials.ConnectionSubType;
            }

            using var credentialWindow = ConnectionEditorManager.GetEditor(Engine,
                new ConnectionEditorParameters { Connection = connection, ConnectionOverrideMode = ConnectionOverrideMode.RunDataEngine });

            var credentialResult = credentialWindow.Run();
            if (credentialResult != (int)ResponseType.Accept)
            {
                return;
            }

            Connection.Credentials = connection.Credentials;
        }

        /// <summary>
        /// Returns Manual when no source row is active, even though Manual is never placed in the
        /// list. The save methods therefore treat an unselected combo as Manual: SaveInConnection
        /// stores the Manual ID, and SaveConnectionFromControls takes its default branch.
        /// </summary>
        private CredentialSourceMode GetCurrentCredentialSourceMode()
        {
            if (!cbCredentialSource.GetActiveIter(out var activeIter))
            {
                return CredentialSourceMode.Manual;
            }
            return (CredentialSourceMode)cbCredentialSource.Model.GetValue(activeIter, COMBOBOX_COLUMN_VALUE);
        }

        /// <summary>
        /// Reloads cbCredentials for the current mode and reselects the stored entry.
        /// Existing-entry mode passes a null list and true; the other modes pass the user engine's
        /// credential entries and false.
        /// </summary>
        private void LoadCredentials()
        {
            var mode = GetCurrentCredentialSourceMode();
            if (mode == CredentialSourceMode.ExistingCredentialEntry)
            {
                UIHelper.LoadCredentialSessions(Engine.UserEngine, cbCredentials, null, true, Engine.DataSource.IsSealedLinkedCredentialsSupported);
            }
            else
            {
                UIHelper.LoadCredentialSessions(Engine.UserEngine, cbCredentials, Engine.UserEngine.CredentialsAndCredentialDataEntries, false, Engine.DataSource.IsSealedLinkedCredentialsSupported);
            }

            // Private personal mode compares each entry's ID with the stored personal connection
            // ID. Other modes compare IDString with the stored credential connection ID. Each of
            // these IDs is taken from Connection when overrideMode is None, and from
            // CredentialOverrideData otherwise.
            var selected = mode == CredentialSourceMode.PrivatePersonalCredential ?
                new Predicate<Connection>(cred => cred.ID.ToString() == (overrideMode == ConnectionOverrideMode.None ? Connection.PersonalConnectionID : CredentialOverrideData.PersonalCredentialConnectionID)) :
                new Predicate<Connection>(cred => cred.IDString == (overrideMode == ConnectionOverrideMode.None ? Connection.CredentialConnectionID : CredentialOverrideData.CredentialConnectionID));
            WidgetUtils.SelectValue(cbCredentials, selected);
        }

        /// <summary>
        /// After both values are emptied, SetControlStates restores the default link text and keeps
        /// the clear button hidden, because the description is now empty.
        /// </summary>
        private void OnClearCredentialDynamicValue(object sender, EventArgs args)
        {
            CredentialDynamicValue = string.Empty;
            CredentialDynamicDescription = string.Empty;

            SetControlStates();
        }

        /// <summary>
        /// When no row is active, nothing is signalled and the control states are not refreshed.
        /// </summary>
        private void OnCredentialChanged(object sender, EventArgs args)
        {
            if (!cbCredentials.GetActiveIter(out var iter)) return;
            var connection = cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
            OptionChangeManager.SignalChanges(this, "CredentialSession", connection);
            SetControlStates();
        }

        /// <summary>
        /// ConnectBefore runs this handler before GTK's default link handling. Setting RetVal to
        /// true marks the activation as handled, so the default handler never acts on the link's
        /// placeholder URI.
        /// </summary>
        [GLib.ConnectBefore()]
        private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
        {
            args.RetVal = true;
            CredentialDynamicParameterBrowseResult result;

            // In private personal mode the selected entry is looked up in the private vault
            // engine. Every other mode looks up CredentialConnectionID in the data-source engine.
            if (CredentialConnectionID == "245A4245-48E7-4DF5-9C4C-11861D8E1F81")
            {
                result = CredentialTypeManager.BrowseDynamicValue(Engine, Connection, EngineCurrencyManager.PrivateVaultEngine.FindConnection(PersonalCredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription);
            }
            else
            {
                result = CredentialTypeManager.BrowseDynamicValue(Engine, Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription);
            }

            // The stored value and description change only when the browse returns a result whose
            // Result flag is set. A null or declined result leaves them as they were.
            if (result != null && result.Result)
            {
                CredentialDynamicValue = result.Value;
                CredentialDynamicDescription = result.Description;
                SetControlStates();
            }
        }

        /// <summary>
        /// Sets widget visibility from the mode. For example, PAM hides cbCredentials but shows the
        /// search entry, the settings button and boxCreds; None hides all three. The dynamic-value
        /// link is hidden here and may be shown again by SetControlStates. The credential list is
        /// reloaded only for the two modes that use cbCredentials.
        /// </summary>
        private void OnCredentialModeChanged(object sender, EventArgs args)
        {
            var mode = GetCurrentCredentialSourceMode();
            cbCredentials.Visible = mode == CredentialSourceMode.ExistingCredentialEntry || mode == CredentialSourceMode.PrivatePersonalCredential;
            txtUserVaultSearch.Visible = mode == CredentialSourceMode.Vault || mode == CredentialSourceMode.PAM;
            butCredentialSettings.Visible = mode == CredentialSourceMode.EmbeddedCredentialEntry ||
                                            mode == CredentialSourceMode.ExistingCredentialEntry ||
                                            mode == CredentialSourceMode.Personal ||
                                            mode == CredentialSourceMode.PrivatePersonalCredential ||
                                            mode == CredentialSourceMode.PAM ||
                                            mode == CredentialSourceMode.PamMyPrivilegedAccount;
            butCredentialDynamicValue.Visible = false;
            boxCreds.Visible = cbCredentials.Visible || txtUserVaultSearch.Visible;

            if (mode == CredentialSourceMode.ExistingCredentialEntry || mode == CredentialSourceMode.PrivatePersonalCredential)
            {
                LoadCredentials();
            }
            OptionChangeManager.SignalChanges(this, nameof(CredentialConnectionID), mode);

            SetControlStates();
        }

        /// <summary>
        /// Dispatches the settings button to the action for the current mode. Modes that are not
        /// listed, such as None or Vault, do nothing.
        /// </summary>
        private void OnCredentialSettings(object sender, EventArgs args)
        {
            switch (GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.ExistingCredentialEntry:
                case CredentialSourceMode.PrivatePersonalCredential:
                    BrowseCredentials();
                    break;
                case CredentialSourceMode.EmbeddedCredentialEntry:
                    EditEmbeddedCredentialEntry();
                    break;
                case CredentialSourceMode.Personal:
                    ActionManager.EditMyPersonalCredentials(Engine);
                    break;
                case CredentialSourceMode.PAM:
                    BrowsePAMAccount();
                    break;
                case CredentialSourceMode.PamMyPrivilegedAccount:
                    ActionManager.EditMyPrivilegedAccount(Engine);
                    break;
            }
        }

        /// <summary>
        /// Hides the clear button first, so that it is shown again only when a dynamic description
        /// applies.
        /// </summary>
        private void SetControlStates()
        {
            butClearCredentialDynamicValue.Visible = false;

            // Multi-remote-desktop connections hide the label, both combos and the settings
            // button, and skip every other check.
            if (Connection.ConnectionType == ConnectionType.MultiRemoteDesktopConnection)
            {
                lblCredentials.Visible = cbCredentials.Visible = cbCredentialSource.Visible = butCredentialSettings.Visible = false;
                return;
            }

            var mode = GetCurrentCredentialSourceMode();

            // The session-specific widgets appear only when the page allows them and the mode is
            // None.
            sgSessionSpecific.Widgets.ForEach(widget => widget.Visible = CanShowSessionSpecificFields && mode == CredentialSourceMode.None);

            // With no selected Connection this returns early and leaves the dynamic-value link's
            // visibility as it was.
            var connection = cbCredentials.GetSelectedValue<Connection>();
            if (connection == null)
            {
                return;
            }
            // Dynamic values are offered only in existing-entry mode, by checking
            // CredentialConnectionID with false, or in private personal mode, by checking the
            // selected entry's ID with true.
            var support = (mode == CredentialSourceMode.ExistingCredentialEntry &&
                            CredentialTypeManager.SupportCredentialDynamicValue(
                                Engine, CredentialConnectionID, false)) ||
                           (mode == CredentialSourceMode.PrivatePersonalCredential &&
                            CredentialTypeManager.SupportCredentialDynamicValue(Engine, connection.ID.ToString(), true));

            butCredentialDynamicValue.Visible = support;

            var desc = UIResources.butCredentialDynamicValue;
            if (!string.IsNullOrEmpty(CredentialDynamicDescription) && support)
            {
                // The description is XML-escaped so that characters such as < or & cannot break
                // the link markup built below.
                desc = System.Security.SecurityElement.Escape(CredentialDynamicDescription);
                butClearCredentialDynamicValue.Visible = true;
            }
            // Wrapping the text in an anchor makes the label render as a clickable link. The href
            // is only a placeholder.
            butCredentialDynamicValue.Markup = "<a href=\"dummy\">" + desc + "</a>";
        }

        /// <summary>
        /// Reuses the overrideMode kept from the last two-argument load, or the enum's default
        /// value if no such load has run.
        /// </summary>
        public bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            return LoadConnectionInControls(connectionOverride, overrideMode);
        }

        /// <summary>
        /// The order of steps matters. The password entry must exist before Password is set, and
        /// the source combo must be filled before the mode is read. The one-argument
        /// FillCredentialSource selects its mode from Connection.CredentialConnectionID.
        /// </summary>
        public bool LoadConnectionInControls(BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
        {
            ConnectionOverride = connectionOverride;
            this.overrideMode = overrideMode;

            GeneratePasswordEntry();

            CredentialDynamicValue = ConnectionOverride.CredentialDynamicValue;
            CredentialDynamicDescription = ConnectionOverride.CredentialDynamicDescription;

            FillCredentialSource(cbCredentialSource);

            if (CanShowSessionSpecificFields)
            {
                txtDomain.Text = ConnectionOverride.Domain;
                txtUsername.Text = ConnectionOverride.UserName;
                passwordEntry.Password = ConnectionOverride.Password;
            }

            if (GetCurrentCredentialSourceMode() == CredentialSourceMode.PAM)
            {
                PamCredentialName = ConnectionOverride.PamCredentialName ?? string.Empty;
                pamCredentialID = ConnectionOverride.PamCredentialId;
                pamCredentialVaultID = ConnectionOverride.PamCredentialVaultId;
            }
            else
            {
                // Outside PAM mode the search entry is emptied rather than filled from the
                // override.
                txtUserVaultSearch.Text = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Mirrors the overload above, but reads every value from the given override data. It fills
        /// the combo from overrideData's own CredentialConnectionID.
        /// </summary>
        public bool LoadConnectionInControls(CredentialOverrideData overrideData, ConnectionOverrideMode overrideMode)
        {
            CredentialOverrideData = overrideData;
            this.overrideMode = overrideMode;

            GeneratePasswordEntry();

            CredentialDynamicValue = CredentialOverrideData.CredentialDynamicValue;
            CredentialDynamicDescription = CredentialOverrideData.CredentialDynamicDescription;

            FillCredentialSource(cbCredentialSource, overrideData);

            if (CanShowSessionSpecificFields)
            {
                txtDomain.Text = CredentialOverrideData.Domain;
                txtUsername.Text = CredentialOverrideData.UserName;
                passwordEntry.Password = CredentialOverrideData.Password;
            }

            if (GetCurrentCredentialSourceMode() == CredentialSourceMode.PAM)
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
        /// Writes the page into CredentialOverrideData. Every field is reset to empty first, so
        /// values from a previously chosen mode never survive a mode change.
        /// </summary>
        public bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
        {
            // The page's sensitivity is recorded as the override flag even when the method returns
            // false below.
            CredentialOverrideData.OverrideCredential = Sensitive;

            CredentialOverrideData.Domain = string.Empty;
            CredentialOverrideData.UserName = string.Empty;
            CredentialOverrideData.Password = string.Empty;
            // Only the PrivatePersonalCredential ID and existing credential entries keep the
            // view's dynamic value and description. Every other selection clears them here.
            if (CredentialConnectionID != "245A4245-48E7-4DF5-9C4C-11861D8E1F81" &&
                GetCurrentCredentialSourceMode() != CredentialSourceMode.ExistingCredentialEntry)
            {
                // The view's own values are cleared too, so a later save in the same session sees
                // them empty.
                CredentialDynamicValue = string.Empty;
                CredentialDynamicDescription = string.Empty;
            }

            CredentialOverrideData.CredentialConnectionID = string.Empty;
            CredentialOverrideData.PersonalCredentialConnectionID = string.Empty;
            CredentialOverrideData.CredentialConnectionGroup = string.Empty;
            CredentialOverrideData.CredentialDynamicValue = string.Empty;
            CredentialOverrideData.CredentialDynamicDescription = string.Empty;

            // PAM
            CredentialOverrideData.PamCredentialId = string.Empty;
            CredentialOverrideData.PamCredentialVaultId = string.Empty;
            CredentialOverrideData.PamCredentialName = string.Empty;

            // A disabled override page saves nothing beyond the cleared fields and reports false.
            if (IsCredentialOverride && !Sensitive)
            {
                return false;
            }

            switch (GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.EmbeddedCredentialEntry:
                    CredentialOverrideData.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    break;
                case CredentialSourceMode.Personal:
                    CredentialOverrideData.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    break;
                case CredentialSourceMode.PrivatePersonalCredential:
                    CredentialOverrideData.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    CredentialOverrideData.PersonalCredentialConnectionID = PersonalCredentialConnectionID;
                    CredentialOverrideData.CredentialDynamicValue = CredentialDynamicValue;
                    CredentialOverrideData.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                case CredentialSourceMode.ExistingCredentialEntry:
                    CredentialOverrideData.CredentialConnectionID = CredentialConnectionID;
                    CredentialOverrideData.CredentialDynamicValue = CredentialDynamicValue;
                    CredentialOverrideData.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                case CredentialSourceMode.PAM:
                    CredentialOverrideData.CredentialConnectionID = "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                    CredentialOverrideData.PamCredentialId = pamCredentialID;
                    CredentialOverrideData.PamCredentialVaultId = pamCredentialVaultID;
                    CredentialOverrideData.PamCredentialName = pamCredentialName;
                    break;
                case CredentialSourceMode.PamMyPrivilegedAccount:
                    CredentialOverrideData.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
                    break;
                // The default branch covers None, Manual (no row active), PrivilegedAccount, Vault
                // and any unlisted mode. It stores the typed domain, user name and password with
                // an empty credential ID.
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
        /// Writes the selection into a connection after clearing every credential field and setting
        /// inheritance to NoInheritance. Each mode then fills only its own fields.
        /// Multi-remote-desktop connections are returned unchanged, with true.
        /// </summary>
        public bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave.ConnectionType == ConnectionType.MultiRemoteDesktopConnection)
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
            connectionToSave.CredentialInheritedMode = CredentialInheritedMode.NoInheritance;

            // PAM
            connectionToSave.PamCredentialID = string.Empty;
            connectionToSave.PamCredentialName = string.Empty;
            connectionToSave.PamCredentialVaultID = string.Empty;

            switch (GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.EmbeddedCredentialEntry:
                    connectionToSave.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    break;
                case CredentialSourceMode.Personal:
                    connectionToSave.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    break;
                case CredentialSourceMode.Manual:
                    connectionToSave.CredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    break;
                case CredentialSourceMode.PrivilegedAccount:
                case CredentialSourceMode.PrivilegedAccountPrompt:
                    connectionToSave.CredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    break;
                case CredentialSourceMode.PrivatePersonalCredential:
                    connectionToSave.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    if (cbCredentials.GetActiveIter(out var iterPrivate))
                    {
                        connectionToSave.PersonalConnectionID = (cbCredentials.Model.GetValue(iterPrivate, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString() ?? string.Empty;
                    }
                    connectionToSave.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                case CredentialSourceMode.Vault:
                    connectionToSave.CredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    connectionToSave.CredentialPrivateVaultSearchString = txtUserVaultSearch.Text;
                    break;
                case CredentialSourceMode.ExistingCredentialEntry:
                    // If no entry row is active, the credential ID and saved path stay empty,
                    // while the dynamic value is still written.
                    if (cbCredentials.GetActiveIter(out var iterExisting))
                    {
                        var selected = cbCredentials.Model.GetValue(iterExisting, COMBOBOX_COLUMN_VALUE) as Connection;
                        connectionToSave.CredentialConnectionID = selected?.ID.ToString() ?? string.Empty;
                        // The saved path is the entry's full name as resolved by the engine, or an
                        // empty string when no Connection is selected.
                        connectionToSave.CredentialConnectionSavedPath = selected?.GetNameFull(Engine) ?? string.Empty;
                    }
                    connectionToSave.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                case CredentialSourceMode.PAM:
                    connectionToSave.CredentialConnectionID = "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                    connectionToSave.PamCredentialID = pamCredentialID;
                    connectionToSave.PamCredentialName = pamCredentialName;
                    connectionToSave.PamCredentialVaultID = pamCredentialVaultID;
                    break;
                case CredentialSourceMode.PamMyPrivilegedAccount:
                    connectionToSave.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
                    break;
                // In None mode the typed credentials are stored only for RDPConfigured
                // connections, and only when the session fields are shown. Other connection types
                // keep only the cleared fields.
                case CredentialSourceMode.None:
                    if (CanShowSessionSpecificFields)
                    {
                        if (connectionToSave.ConnectionType == ConnectionType.RDPConfigured)
                        {
                            connectionToSave.RDP.Password = passwordEntry.Password;
                            connectionToSave.RDP.Domain = txtDomain.Text;
                            connectionToSave.RDP.UserName = txtUsername.Text;
                        }
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// The connection path always returns true. The override path returns false only when an
        /// override page is disabled.
        /// </summary>
        public bool Save()
        {
            // The view writes into the connection unless it is an override page, which writes
            // into the override data.
            return !IsCredentialOverride ? SaveInConnection(Connection) : SaveConnectionFromControls(ConnectionOverride);
        }
    }
}
