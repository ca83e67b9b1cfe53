/*
 * Edits the general settings of a group entry in a Gtk form: its folder and name, the jump label,
 * the add-entry flag and the credential source the group uses. The constructor fills the folder
 * list and the credential source combo, restores either the PAM account or the search string into
 * the shared entry, and ends with SetControlStates. Changing the credential source runs
 * OnCredentialModeChanged, which shows the controls that mode needs and reloads the credential
 * list for the two list-based modes. CredentialDynamicValue and CredentialDynamicDescription are
 * view state shared by the dynamic-parameter link, the clear button and the save. SaveInConnection
 * validates the name, builds the group path, clears every credential field and then writes back
 * only the fields of the current mode.
 */
using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Connections.Settings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using RemoteDesktopManager.Lib;

namespace Client.Views.Connections.GroupSettings
{
    using Business = Daldevel.RemoteDesktopManager.Business;

    public class GroupGeneralSettingsView : BaseGeneralSettingsView
    {
        #region Properties

        /// <summary>
        /// Index of the string column in the folder combo's model; CurrentGroup reads the group
        /// path from it.
        /// </summary>
        private const int COLUMN_TEXT = 0;
        /// <summary>
        /// Index of the column in the credential combo's model that holds the Business.Connection
        /// object; LoadCredentials appends rows as (full name, connection), so column 1 is the
        /// object.
        /// </summary>
        private const int COLUMN_CREDENTIAL_VALUE = 1;
        /// <summary>
        /// Copied from the connection in the constructor, replaced by a successful
        /// dynamic-parameter browse, emptied by the clear button, and saved only in Embedded and
        /// UserPrivateVault modes.
        /// </summary>
        private string CredentialDynamicDescription { get; set; }
        private string CredentialDynamicValue { get; set; }
        /// <summary>
        /// For a new group this is Connection.Group unchanged; for an existing one it is
        /// FileService.GetDirectoryName of it, the parent folder. GetCompleteGroupName joins it
        /// with the name.
        /// </summary>
        private string Group { get; set; }

        /// <summary>
        /// Decides whether the folder combo is editable and whether Group and the folder entry use
        /// the full group path or its directory part.
        /// </summary>
        private bool IsNew { get; set; }

        /// <summary>
        /// Column of the credential source combo's model that holds the CredentialSourceMode value;
        /// it shares index 1 with COLUMN_CREDENTIAL_VALUE but applies to a different model.
        /// </summary>
        private const int COLUMN_CREDENTIAL_SOURCE_VALUE = 1;
        
        /// <summary>
        /// The setter writes the backing field and the search entry together, so in PAM mode
        /// txtUserVaultSearch displays the chosen account name.
        /// </summary>
        private string PamCredentialName
        {
            get => pamCredentialName;
            set => pamCredentialName = txtUserVaultSearch.Text = value;
        }
        
        /// <summary>
        /// Maps the current source mode to the identifier the credential lookup uses: fixed-string
        /// modes return their constant and None returns empty. Modes without a case, Embedded among
        /// them, read the ID of the selected credential row, or return null when nothing is
        /// selected.
        /// </summary>
        private string CredentialConnectionID
        {
            get
            {
                switch (GetCurrentCredentialSourceMode())
                {
                    case CredentialSourceMode.None:
                        return string.Empty;
                    case CredentialSourceMode.GatewayTenantAccessKey:
                        return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    case CredentialSourceMode.UserKeeper:
                        return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    case CredentialSourceMode.UserDelinea:
                    case CredentialSourceMode.UserSecretServer:
                        return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    case CredentialSourceMode.UserPrivateVault:
                        return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    case CredentialSourceMode.UserPersonalHubServiceCredentials:
                        return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    case CredentialSourceMode.UserPrivateVaultSearch:
                        return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    case CredentialSourceMode.UserPAM:
                        return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                    default:
                    {
                        // Here the identifier comes from the credential list itself rather than
                        // from a fixed string.
                        TreeIter iter;
                        if (!cbCredentials.GetActiveIter(out iter))
                        {
                            return null;
                        }
                        var cred = cbCredentials.Model.GetValue(iter, COLUMN_CREDENTIAL_VALUE) as Business.Connection;
                        return cred?.ID.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the selected credential row whatever the mode, returning empty instead of null
        /// when nothing is selected or the value is not a Business.Connection;
        /// OnCredentialDynamicParameter looks it up in the private vault engine.
        /// </summary>
        private string PersonalCredentialConnectionID
        {
            get
            {
                TreeIter iter;
                if (!cbCredentials.GetActiveIter(out iter))
                {
                    return string.Empty;
                }
                var cred = cbCredentials.Model.GetValue(iter, COLUMN_CREDENTIAL_VALUE) as Business.Connection;
                return cred?.ID.ToString() ?? string.Empty;
            }
        }

        #endregion
        
        #region Control

        /// <summary>
        /// Builder.Object fields are filled from the Gtk builder UI definition by field name.
        /// </summary>
        [Builder.Object] private readonly Box boxCreds;
        [Builder.Object] private readonly Button butClearCredentialDynamicValue;
        /// <summary>
        /// A Label used as a link: SetControlStates sets its markup and visibility, and clicks on
        /// it reach OnCredentialDynamicParameter.
        /// </summary>
        [Builder.Object] private readonly Label butCredentialDynamicValue;
        [Builder.Object] private readonly Button butCredentialSettings;
        [Builder.Object] private readonly Button btnJump;
        [Builder.Object] private readonly ComboBox cbFolderList;
        [Builder.Object] private readonly ComboBox cbCredentials;
        [Builder.Object] private readonly ComboBox cbCredentialSource;
        [Builder.Object] private readonly CheckButton chkAllowCredsReveal;
        [Builder.Object] private readonly CheckButton chkAllowAddEntryInGroup;
        /// <summary>
        /// Serves two modes: it holds the search string in UserPrivateVaultSearch and displays the
        /// account name in UserPAM.
        /// </summary>
        [Builder.Object] private readonly Entry txtUserVaultSearch;

        /// <summary>
        /// PAM selection state, loaded from the connection in the constructor when PAM mode is
        /// active or set by BrowsePAMAccount, and saved only in PAM mode.
        /// </summary>
        private string pamCredentialName;
        private string pamCredentialID;
        private string pamCredentialVaultID;
        #endregion

        /// <summary>
        /// Passes a null engine to the main constructor; the base class receives it unchanged.
        /// </summary>
        public GroupGeneralSettingsView(Business.Connection connection, ConnectionEditMode connectionEditMode,
            bool isNew) : this(null, connection, connectionEditMode, isNew)
        {
        }

        public GroupGeneralSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode,
            bool isNew) : base(engine, connection, connectionEditMode)
        {

            IsNew = isNew;
            // Wraps the builder's native combo handle in an AutoCompleteComboBox and replaces the
            // field; this must come before LoadGroups fills the model and sets the entry text.
            cbFolderList = new AutoCompleteComboBox(cbFolderList.OwnedHandle);
            CredentialDynamicValue = Connection.CredentialDynamicValue;
            CredentialDynamicDescription = Connection.CredentialDynamicDescription;
            // Example: an existing group whose Group is the path of its parent folder plus its own
            // segment keeps only the directory part, while a new group keeps the whole value.
            Group = isNew ? connection.Group : FileService.GetDirectoryName(connection.Group);
            // The folder can only be chosen while the group is new.
            cbFolderList.Sensitive = isNew;

            // Result blocks until the security check completes before the checkbox is set.
            chkAllowAddEntryInGroup.Active = Engine.Security.CanAddInGroup(connection.Group).Result;
            
            // Relies on IsNew already being set and on the combo already being wrapped; it also
            // records OldGroup.
            LoadGroups();

            switch (connection.Jump.JumpType)
            {
                case JumpType.Disabled:
                    btnJump.Label = UIResources.lblOff;
                    break;
                case JumpType.Inherit:
                    btnJump.Label = UIResources.lblInherited;
                    break;
                // For any other jump type the label shows the expanded name of the jump target
                // found in the current UI engine, falling back to the generic session label when
                // it is not found.
                default:
                    var jumpConnection = EngineCurrencyManager.CurrentUIEngine.FindConnection(connection.Jump.ConnectionID);
                    btnJump.Label = jumpConnection?.GetNameExpanded() ?? UIResources.lblSession;;
                    break;
            }
            
            
            // The source combo must be filled before GetCurrentCredentialSourceMode is used,
            // otherwise that method falls back to UserPersonalHubServiceCredentials.
            FillCredentialSource(cbCredentialSource);

            // Only one of the PAM account name or the private vault search string is put into the
            // shared entry, chosen by the loaded mode.
            if (GetCurrentCredentialSourceMode() == CredentialSourceMode.UserPAM)
            {
                PamCredentialName = Connection.PamCredentialName ?? string.Empty;
                pamCredentialID = Connection.PamCredentialID;
                pamCredentialVaultID = Connection.PamCredentialVaultID;
            }
            else
            {
                txtUserVaultSearch.Text = Connection.CredentialPrivateVaultSearchString ?? string.Empty;
            }

            // Run last so the dynamic-value link and the clear button reflect the loaded
            // credential and description.
            SetControlStates();
        }

        public override string CurrentGroup
        {
            get
            {
                TreeIter iter;
                // Returns empty when the combo has no active row, for example when the entry text
                // matches no row.
                return cbFolderList.GetActiveIter(out iter) ? cbFolderList.Model?.GetValue(iter, COLUMN_TEXT) as string : string.Empty;
            }
        }
        
        /// <summary>
        /// Uses the folder entry's typed text, not CurrentGroup. Example: folder "Servers" and name
        /// "Web\ " give "Servers\Web" after TrimName; an empty folder gives just "Web" at the root.
        /// </summary>
        private string GroupName
        {
            get
            {
                string name = TrimName(bkm.Text);
                string folderName = cbFolderList.Entry.Text;
                if (!string.IsNullOrEmpty(folderName))
                    folderName += "\\";
                return folderName + name;
            }
        }

        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // The raw text is checked before trimming, so a trailing backslash is also rejected
            // here.
            if (bkm.Text.Contains(";"))
            {
                UIManager.ShowValidationMessage(string.Format(MsgResources.TheGroupNameContainsTheFollowingInvalidCharacters, "';'"));
                return false;
            }

            if (bkm.Text.Contains("\\"))
            {
                UIManager.ShowValidationMessage(string.Format(MsgResources.TheGroupNameContainsTheFollowingInvalidCharacters, "'\\'"));
                return false;
            }

            // Group is set before the duplicate check because IsDuplicate inspects
            // connectionToSave; on any later failure the object keeps this new Group.
            connectionToSave.Group = GroupName;

            // A duplicate returns false without a message of its own here.
            if (GroupConnectionTypeManager.IsDuplicate(connectionToSave, false, false))
            {
                return false;
            }

            // Checked after the character tests, so a name made only of spaces is reported as
            // required.
            if (string.IsNullOrEmpty(TrimName(bkm.Text)))
            {
                UIManager.ShowValidationMessage(MsgResources.GroupNameIsRequired);
                return false;
            }

            if (!CanSaveInGroup(connectionToSave.Group, IsNewButNotDuplicate))
            {
                return false;
            }

            // The image panel writes its own fields before the name fields are set.
            ImagePanel.SaveConnectionFromControls(connectionToSave);

            if (IsTemplateOrDefaultSettingsMode)
            {
                connectionToSave.TemplateName = TrimName(bkm.Text);
                // Invalid to have Name = Templatename
                connectionToSave.Name = string.Empty;
            }
            else
            {
                connectionToSave.TemplateName = string.Empty;
                connectionToSave.Name = TrimName(bkm.Text);
            }

            // Every credential field is reset first so values from a previously selected mode do
            // not remain; the switch then sets only the current mode's fields.
            connectionToSave.PersonalConnectionID = string.Empty;

            // Clear value from other modes
            connectionToSave.CredentialConnectionSavedPath = string.Empty;
            connectionToSave.CredentialConnectionID = string.Empty;
            connectionToSave.CredentialConnectionSavedPath = string.Empty;
            connectionToSave.CredentialConnectionGroup = string.Empty;
            connectionToSave.PersonalConnectionID = string.Empty;
            connectionToSave.CredentialDynamicValue = string.Empty;
            connectionToSave.CredentialDynamicDescription = string.Empty;
            connectionToSave.CredentialPrivateVaultSearchString = string.Empty;
            connectionToSave.CredentialInheritedMode = CredentialInheritedMode.None;
            connectionToSave.PamCredentialID = string.Empty;
            connectionToSave.PamCredentialName = string.Empty;
            connectionToSave.PamCredentialVaultID = string.Empty;

            // Modes without a case here, such as None, leave every credential field cleared.
            switch (GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.GatewayTenantAccessKey:
                    connectionToSave.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    break;
                case CredentialSourceMode.UserKeeper:
                    connectionToSave.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    break;
                case CredentialSourceMode.UserPersonalHubServiceCredentials:
                    connectionToSave.CredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    break;
                case CredentialSourceMode.UserDelinea:
                case CredentialSourceMode.UserSecretServer:
                    connectionToSave.CredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    break;
                case CredentialSourceMode.UserPrivateVault:
                    connectionToSave.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    // This iter is declared in the UserPrivateVault section but is also used by
                    // the Embedded section, because a switch's sections share one scope.
                    TreeIter iter;
                    if (cbCredentials.GetActiveIter(out iter))
                    {
                        var credEntry = cbCredentials.Model.GetValue(iter, COLUMN_CREDENTIAL_VALUE) as Business.Connection;
                        connectionToSave.PersonalConnectionID = credEntry?.ID.ToString() ?? string.Empty;
                    }
                    connectionToSave.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                case CredentialSourceMode.UserPrivateVaultSearch:
                    connectionToSave.CredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    connectionToSave.CredentialPrivateVaultSearchString = txtUserVaultSearch.Text;
                    break;
                // Embedded saves both the entry ID and its full name; LoadCredentials later
                // reselects the row by that saved full name.
                case CredentialSourceMode.Embedded:
                    if (cbCredentials.GetActiveIter(out iter))
                    {
                        var credEntry = cbCredentials.Model.GetValue(iter, COLUMN_CREDENTIAL_VALUE) as Business.Connection;
                        connectionToSave.CredentialConnectionID = credEntry?.ID.ToString() ?? string.Empty;
                        connectionToSave.CredentialConnectionSavedPath = credEntry?.GetNameFull() ?? string.Empty;
                    }
                    connectionToSave.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                case CredentialSourceMode.UserPAM:
                    connectionToSave.CredentialConnectionID = "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                    connectionToSave.PamCredentialID = pamCredentialID;
                    connectionToSave.PamCredentialName = PamCredentialName;
                    connectionToSave.PamCredentialVaultID = pamCredentialVaultID;
                    break;
                // This mode has a fixed identifier here even though the CredentialConnectionID
                // property has no case for it.
                case CredentialSourceMode.UserPrivilegedAccount:
                    connectionToSave.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
                    break;
            }

            return true;
        }

        /// <summary>
        /// View-only mode also puts the image panel into view mode.
        /// </summary>
        public override void SetViewOnly()
        {
            base.SetViewOnly();
            ImagePanel.IsViewMode = true;
        }

        protected override Daldevel.Drawing.Image GetDefaultLargeImage()
        {
            return ImageManager.GetDefaultLargeImage(Connection.GroupDetails.GroupType, Connection.GroupDetails.ConnectionSubType);
        }

        /// <summary>
        /// Returns silently when PAM is not supported. The prompt's tuple supplies the ID as Item1,
        /// the name as Item2 and the vault ID as Item3. The data source is cast with as, so a data
        /// source of another type is passed as null.
        /// </summary>
        private void BrowsePAMAccount()
        {
            if (!PAMManager.IsSupported())
            {
                return;
            }

            var accountInfo = PAMManager.SelectPAMCredentialFromPrompt(ConnectionManager.DataSource as RDMSConnectionDataSource, false);

            txtUserVaultSearch.Text = accountInfo.Item2;
            pamCredentialName = accountInfo.Item2;
            pamCredentialID = accountInfo.Item1;
            pamCredentialVaultID = accountInfo.Item3;
        }
        
        #region Helper Method

        /// <summary>
        /// Example: "A\B\\ " becomes "A\B\\" after the first TrimEnd, then "A\B" after Trim('\\').
        /// Leading spaces survive because only the end is whitespace-trimmed.
        /// </summary>
        private static string TrimName(string name)
        {
            return name.NullToEmpty().TrimEnd().Trim('\\').TrimEnd();
        }

        #region Methods

        /// <summary>
        /// The browse list comes from the current UI engine in Embedded mode and from the private
        /// vault engine otherwise. A chosen entry is only selected if a row with the same ID
        /// already exists in the combo; if it is already active, nothing changes.
        /// </summary>
        private void BrowseCredentials()
        {
            var newCred = ActionManager.BrowseCredentials(GetCurrentCredentialSourceMode() == CredentialSourceMode.Embedded ?
                EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries);
            
            if (newCred != null)
            {
                if (!(cbCredentials.Model is ListStore model))
                {
                    return;
                }

                TreeIter activeIter;
                if (cbCredentials.GetActiveIter(out activeIter))
                {
                    var currentCredential = model.GetValue(activeIter, COLUMN_CREDENTIAL_VALUE) as Business.Connection;
                    if (newCred.ID == currentCredential.ID)
                    {
                        return;
                    }
                }

                var i = 0;
                // IterNthChild with i++ walks rows 0, 1, 2 and so on until it returns false past
                // the last row; the loop stops at the first ID match.
                while (model.IterNthChild(out var iter, i++))
                {
                    var entry = model.GetValue(iter, COLUMN_CREDENTIAL_VALUE) as Business.Connection;
                    if (newCred.ID == entry.ID)
                    {
                        cbCredentials.SetActiveIter(iter);
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Example: Group "A" and Name "B" give "A\B"; when Group equals the trimmed name the name
        /// is returned alone, avoiding "B\B"; an empty Group gives "B".
        /// </summary>
        private string GetCompleteGroupName()
        {
            var strGroup = Group;
            if (strGroup == TrimName(Connection.Name))
            {
                return TrimName(Connection.Name);
            }
            if (!string.IsNullOrEmpty(strGroup))
                strGroup += "\\";
            return strGroup + TrimName(Connection.Name);
        }

        /// <summary>
        /// Maps a mode to its identifier string, with Embedded giving the text of Guid.Empty and
        /// any mode without a case giving an empty string.
        /// </summary>
        private string GetCredentialID(CredentialSourceMode mode)
        {
            switch (mode)
            {
                case CredentialSourceMode.GatewayTenantAccessKey:
                    return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                case CredentialSourceMode.UserSecretServer:
                    return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                case CredentialSourceMode.UserKeeper:
                    return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                case CredentialSourceMode.UserPersonalHubServiceCredentials:
                    return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                case CredentialSourceMode.UserDelinea:
                    return "E2CC9029-CA3A-4308-BA54-16D5029BC8ED";
                case CredentialSourceMode.UserPrivateVault:
                    return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                case CredentialSourceMode.UserPrivateVaultSearch:
                    return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                case CredentialSourceMode.Embedded:
                    return Guid.Empty.ToString();
                case CredentialSourceMode.UserPAM:
                    return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reads the mode from the active source row; with no active row it returns
        /// UserPersonalHubServiceCredentials.
        /// </summary>
        private CredentialSourceMode GetCurrentCredentialSourceMode()
        {
            TreeIter activeIter;
            return cbCredentialSource.GetActiveIter(out activeIter) ? 
                (CredentialSourceMode) cbCredentialSource.Model.GetValue(activeIter, COLUMN_CREDENTIAL_SOURCE_VALUE) : 
                CredentialSourceMode.UserPersonalHubServiceCredentials;
        }

        /// <summary>
        /// Clears the list and refills it from all credentials in Embedded mode or from personal
        /// credentials otherwise. The saved selection is matched by PersonalConnectionID in
        /// UserPrivateVault mode and by the saved full name in other modes.
        /// </summary>
        private void LoadCredentials(CredentialSourceMode mode)
        {
            var model = cbCredentials.Model as ListStore;
            model?.Clear();
            var availableCredentials = mode == CredentialSourceMode.Embedded ? Helpers.UIHelper.GetAvailableCredentials() : Helpers.UIHelper.GetAvailablePersonalCredentials();
            var first = true;
            Predicate<Business.Connection> match = mode == CredentialSourceMode.UserPrivateVault
                ? ((cred) => cred.ID.ToString() == Connection.PersonalConnectionID)
                : (cred) => cred.GetNameFull() == Connection.CredentialConnectionSavedPath;
            foreach (var cred in availableCredentials)
            {
                var iter = model?.AppendValues(cred.GetNameFull(), cred) ?? TreeIter.Zero;
                // The first row is always selected as a default; each later match overrides it, so
                // the last matching row stays active.
                if (first || match(cred))
                {
                    cbCredentials.SetActiveIter(iter);
                }
                first = false;
            }
        }

        
        /// <summary>
        /// With virtual groups allowed, the list is the distinct group list of all connections.
        /// Otherwise it is the sorted distinct main groups available for this connection, with an
        /// empty root entry appended at the end when the root is allowed and missing.
        /// </summary>
        private void LoadGroups()
        {
            var connections = EngineCurrencyManager.CurrentUIEngine.Connections;
            object[] distinctGroups;
            if (ConnectionManager.DataSourceSettings.AllowVirtualGroups)
            {
                distinctGroups = (ConnectionManager.DistinctGroupList(connections)).Cast<object>().ToArray();
            }
            else
            {
                distinctGroups = GroupConnectionManager.GetAvailableGroups(connections, Connection, Engine)
                    .Select(c => c.GroupMain)
                    .Distinct()
                    .OrderBy(s => s)
                    .Cast<object>()
                    .ToArray();
                if (!distinctGroups.Contains(string.Empty) && RootConnectionManager.CanAddInRoot)
                {
                    distinctGroups = distinctGroups.Concat(new object[] { string.Empty }).ToArray();
                }
            }

            foreach (var group in distinctGroups)
            {
                (cbFolderList.Model as ListStore)?.AppendValues(group);
            }

            // Same rule as the Group field, but the directory part comes from FileManager here;
            // OldGroup then records CurrentGroup as loaded.
            cbFolderList.Entry.Text = IsNew ? Connection.Group : FileManager.GetDirectoryName(Connection.Group);
            OldGroup = CurrentGroup;
        }

        #endregion

        /// <summary>
        /// Emptying both values hides the clear button again on the SetControlStates pass.
        /// </summary>
        private void OnClearCredentialDynamicValue(object sender, EventArgs args)
        {
            CredentialDynamicValue = string.Empty;
            CredentialDynamicDescription = string.Empty;
            SetControlStates();
        }

        private void OnConfigureJump(object sender, EventArgs args)
        {
        }

        private void OnCredentialChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// The credential combo is shown for the two list modes, the shared entry for search and
        /// PAM, and the settings button for the modes OnCredentialSettings handles. boxCreds hides
        /// when neither input is shown. The change is signalled under the key
        /// "CredentialConnectionID".
        /// </summary>
        private void OnCredentialModeChanged(object sender, EventArgs args)
        {
            var mode = GetCurrentCredentialSourceMode();
            cbCredentials.Visible = mode == CredentialSourceMode.Embedded || mode == CredentialSourceMode.UserPrivateVault;
            txtUserVaultSearch.Visible = mode == CredentialSourceMode.UserPrivateVaultSearch || mode == CredentialSourceMode.UserPAM;
            butCredentialSettings.Visible = mode == CredentialSourceMode.Embedded || mode == CredentialSourceMode.GatewayTenantAccessKey
                                            || mode == CredentialSourceMode.UserKeeper || mode == CredentialSourceMode.UserPrivateVault
                                            || mode == CredentialSourceMode.UserPAM || mode == CredentialSourceMode.UserPrivilegedAccount;

            boxCreds.Visible = cbCredentials.Visible || txtUserVaultSearch.Visible;

            if (mode == CredentialSourceMode.Embedded || mode == CredentialSourceMode.UserPrivateVault)
            {
                LoadCredentials(mode);
            }
            
            OptionChangeManager.SignalChanges(this, "CredentialConnectionID", mode);
            SetControlStates();
        }

        /// <summary>
        /// ConnectBefore makes this run before the label's default link handling, and RetVal true
        /// marks the link as handled so the dummy href is not opened.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
        {
            args.RetVal = true;
            CredentialDynamicParameterBrowseResult browseResult = null;
            // The private vault identifier means the credential lives in the private vault engine
            // and is found by PersonalCredentialConnectionID; any other value is looked up in the
            // current UI engine.
            if (this.CredentialConnectionID == "245A4245-48E7-4DF5-9C4C-11861D8E1F81")
            {
                browseResult = CredentialTypeManager.BrowseDynamicValue(Connection,
                                                                        EngineCurrencyManager.PrivateVaultEngine.FindConnection(this.PersonalCredentialConnectionID),
                                                                        CredentialDynamicValue,
                                                                        CredentialDynamicDescription);
            }
            else
            {
                browseResult = CredentialTypeManager.BrowseDynamicValue(Connection,
                                                                        EngineCurrencyManager.CurrentUIEngine.FindConnection(this.CredentialConnectionID),
                                                                        CredentialDynamicValue,
                                                                        CredentialDynamicDescription);
            }


            // A null result or a cancelled browse keeps the current value and description.
            if (browseResult == null || !browseResult.Result)
                return;

            CredentialDynamicValue = browseResult.Value;
            CredentialDynamicDescription = browseResult.Description;
            SetControlStates();
        }

        private void OnCredentialSettings(object sender, EventArgs args)
        {
            // Modes without a case here, such as None or UserPrivateVaultSearch, do nothing when
            // the button is clicked.
            switch (GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.Embedded:
                case CredentialSourceMode.UserPrivateVault:
                    BrowseCredentials();
                    break;
                case CredentialSourceMode.GatewayTenantAccessKey:
                    EditEmbeddedCredentialEntry();
                    break;
                case CredentialSourceMode.UserKeeper:
                    ActionManager.EditMyPersonalCredentials();
                    break;
                case CredentialSourceMode.UserPAM:
                    BrowsePAMAccount();
                    break;
                case CredentialSourceMode.UserPrivilegedAccount:
                    ActionManager.EditMyPrivilegedAccount();
                    break;
            }
        }

        /// <summary>
        /// The clear button is hidden first and shown again only when a description exists. The
        /// early returns leave the link's visibility and markup unchanged when no credential is
        /// selected.
        /// </summary>
        private void SetControlStates()
        {
            butClearCredentialDynamicValue.Visible = false;
            
            TreeIter iter;

            if (!cbCredentials.GetActiveIter(out iter))
            {
                return;
            }

            var selectedEntry = cbCredentials.Model.GetValue(iter, COLUMN_CREDENTIAL_VALUE) as Business.Connection;

            if (selectedEntry == null)
            {
                return;
            }

            var mode = GetCurrentCredentialSourceMode();

            // Embedded asks about CredentialConnectionID, which in this mode is the selected
            // entry's ID; UserPrivateVault asks about the selected entry's ID with the extra true
            // argument.
            var showCredentialDynamicValue = (mode == CredentialSourceMode.Embedded && CredentialTypeManager.SupportCredentialDynamicValue(this.CredentialConnectionID))
                                             || (mode == CredentialSourceMode.UserPrivateVault && CredentialTypeManager.SupportCredentialDynamicValue(selectedEntry.ID.ToString(), true));
            
            // CredentialDynamicActions
            this.butCredentialDynamicValue.Visible = showCredentialDynamicValue;

            string labelValue = UIResources.butCredentialDynamicValue;
            if (!string.IsNullOrEmpty(CredentialDynamicDescription) && showCredentialDynamicValue)
            {
                // Escaping keeps characters such as < or & in the description from breaking the
                // markup; for example "X & Y" becomes "X &amp; Y".
                labelValue = System.Security.SecurityElement.Escape(this.CredentialDynamicDescription);
                butClearCredentialDynamicValue.Visible = true;
            }

            // The href is never followed, because OnCredentialDynamicParameter handles the click
            // and sets RetVal.
            this.butCredentialDynamicValue.Markup = "<a href=\"dummy\">" + labelValue + "</a>";
        }

        #endregion
    }
}
