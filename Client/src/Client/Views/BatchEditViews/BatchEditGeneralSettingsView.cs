/*
 * Provides the batch-edit form for a connection's general settings. Each section (folder, image,
 * display, credentials, host, jump) has an override check button, and SaveInConnection writes only
 * the checked sections into the target connection. The constructor reads the template Connection,
 * fills each combo with rows of display text plus a value, selects the stored values and then
 * calls SetControlStates. Change handlers read the combos back through the private properties,
 * report the change to OptionChangeManager and call SetControlStates again, so visibility and
 * sensitivity always follow the current selections. The credential dynamic value, its description
 * and the PAM selection are kept in fields and properties between browsing and saving.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Connections;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectionDisplayMode = Daldevel.RemoteDesktopManager.ConnectionDisplayMode;
using DisplayMonitor = Daldevel.RemoteDesktopManager.DisplayMonitor;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.BatchEditViews
{
    public partial class BatchEditGeneralSettingsView : BaseGeneralSettingsView
    {
        #region Constants

        /// <summary>
        /// Column layout of the enum and credential combos read here: column 0 holds the display
        /// text and column 1 the value, either an enum member or a Connection. cbHostSession is
        /// read with a literal 1 and cbFolderList with a literal 0, which follow the same layout.
        /// </summary>
        private const int COMBOBOX_COLUMN_TEXT = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        /// <summary>
        /// Fixed identifiers written to CredentialConnectionID for sources that are not one
        /// specific repository entry. CredentialConnectionID and SaveInConnection map each source
        /// mode to one of them, while repository and personal-vault entries are identified by their
        /// own Connection ID instead.
        /// </summary>
        private const string EMBEDDED_CREDENTIAL_ID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
        private const string MY_PERSONAL_CREDENTIAL_ID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
        private const string INHERITED_CREDENTIAL_ID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
        private const string PERSONAL_VAULT_CREDENTIAL_ID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
        private const string AZURE_VAULT_CREDENTIAL_ID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
        private const string PRIVATE_VAULT_CREDENTIAL_ID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
        private const string PAM_CREDENTIAL_ID = "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
        private const string PRIVILEGED_ACCOUNT_CREDENTIAL_ID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";

        #endregion

        #region Fields

        /// <summary>
        /// The widgets and stores below are bound by the Gtk builder to objects of the same name in
        /// the UI definition, so this class reads them but never creates them.
        /// </summary>
        [Builder.Object]
        private readonly Box boxCreds;
        [Builder.Object]
        private readonly Button butClearCredentialDynamicValue;
        [Builder.Object]
        private readonly Button butCredentialSettings;
        [Builder.Object]
        private readonly Button btnJump;
        [Builder.Object]
        private readonly Button butHostSession;
        [Builder.Object]
        private readonly CheckButton chkOverrideFolder;
        [Builder.Object]
        private readonly CheckButton chkOverrideJump;
        [Builder.Object]
        private readonly CheckButton chkOverrideImage;
        [Builder.Object]
        private readonly CheckButton chkOverrideDisplay;
        [Builder.Object]
        private readonly CheckButton chkOverrideCredentials;
        [Builder.Object]
        private readonly CheckButton chkOverrideHost;
        [Builder.Object]
        private readonly ComboBox cbFolderList;
        [Builder.Object]
        private readonly ComboBox cbCredentials;
        [Builder.Object]
        private readonly ComboBox cbCredentialSource;
        [Builder.Object]
        private readonly ComboBox cbDisplayMode;
        [Builder.Object]
        private readonly ComboBox cbDisplayMonitor;
        [Builder.Object]
        private readonly ComboBox cbHostMode;
        [Builder.Object]
        private readonly ComboBox cbHostSession;
        /// <summary>
        /// This is a Label even though its name reads like a button. SetControlStates gives it link
        /// markup, and OnCredentialDynamicParameter handles a click on that link.
        /// </summary>
        [Builder.Object]
        private readonly Label butCredentialDynamicValue;
        [Builder.Object]
        private readonly Label lblHost;
        [Builder.Object]
        private readonly ListStore folderStore;
        [Builder.Object]
        private readonly Entry txtUserVaultSearch;
        /// <summary>
        /// Each size group gathers the widgets of one overridable section, so OnOverrideToggle can
        /// enable or disable the whole section by walking the group's widgets.
        /// </summary>
        [Builder.Object]
        private readonly SizeGroup sgFolder;
        [Builder.Object]
        private readonly SizeGroup sgJump;
        [Builder.Object]
        private readonly SizeGroup sgDisplay;
        [Builder.Object]
        private readonly SizeGroup sgCredentials;
        [Builder.Object]
        private readonly SizeGroup sgHost;

        /// <summary>
        /// PAM selection, filled by the constructor or BrowsePAMAccount and written out by
        /// SaveInConnection. The name is also shown in txtUserVaultSearch, but the save reads these
        /// fields and not the entry text.
        /// </summary>
        private string pamCredentialName;
        private string pamCredentialID;
        private string pamCredentialVaultID;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes a null engine to the main constructor.
        /// </summary>
        public BatchEditGeneralSettingsView(Connection connection, string selectedGroup = null)
            : this(null, connection, selectedGroup)
        {
        }

        /// <summary>
        /// The order of steps matters. The dynamic value and description are copied first so
        /// SetControlStates can show the stored description. The combos are filled before the
        /// credential source is read below. SetControlStates runs last because it reads the state
        /// of every combo.
        /// </summary>
        public BatchEditGeneralSettingsView(ConnectionEngine engine, Connection connection, string selectedGroup = null)
            : base(engine, connection, ConnectionEditMode.Batch)
        {
            CredentialDynamicValue = Connection.CredentialDynamicValue;
            CredentialDynamicDescription = Connection.CredentialDynamicDescription;
            LoadGroups(connection, selectedGroup);

            // The image button gets its default image from GetDefaultLargeImage, which uses the
            // template connection's type and subtype.
            butConnectionImage.OnGetDefaultLargeImage += GetDefaultLargeImage;
            this.butConnectionImage.LoadConnectionInControls(Connection, ConnectionTypeManager.Descriptors);

            // The jump label only reflects the stored setting. Off and Inherit get fixed labels.
            // Any other jump type looks up the jump connection by ID in the current UI engine and
            // shows its expanded name, or the generic session label when that ID is not found.
            switch (connection.Jump.JumpType)
            {
                case (JumpType.Off):
                    {
                        this.btnJump.Label = UIResources.lblOff;
                    } break;
                case (JumpType.Inherit):
                    {
                        this.btnJump.Label = UIResources.lblInherited;
                    } break;
                default:
                    {
                        var connectionId = connection.Jump.ConnectionID;
                        var jumpConnection = EngineCurrencyManager.CurrentUIEngine.FindConnection(connectionId);
                        this.btnJump.Label = jumpConnection?.GetNameExpanded() ?? UIResources.lblSession;
                    } break;
            }

            // Each Fill call preselects the row that matches the template connection's stored
            // value. FillHostSource also tries to select the stored host session through the
            // HostConnectionID setter.
            FillDisplayMode();
            FillDisplayMonitor();
            FillCredentialSource(this.cbCredentialSource);
            FillHostSource();

            // A view-start PAM source loads the stored PAM name and ID; any other source loads the
            // private-vault search text. Both go into txtUserVaultSearch, so only one can be
            // shown. The PAM vault ID is loaded along with the PAM name and ID.
            if (GetCurrentCredentialSourceMode() == CredentialSourceMode.PAMAccount)
            {
                // Set through the property so the PAM name also appears in txtUserVaultSearch. The
                // ID fields are assigned directly because no control shows them.
                PamCredentialName = Connection.PamCredentialName ?? string.Empty;
                pamCredentialID = Connection.PamCredentialID;
                pamCredentialVaultID = Connection.PamCredentialVaultID;
            }
            else
            {
                this.txtUserVaultSearch.Text = Connection.CredentialPrivateVaultSearchString ?? string.Empty;
            }

            SetControlStates();
        }
        #endregion

        #region Methods
        #endregion

        #region Properties

        /// <summary>
        /// Text of the active cbFolderList row, or an empty string when no row is active. The empty
        /// row that LoadGroups appends also yields an empty string, so the root folder and "nothing
        /// active" read the same.
        /// </summary>
        public override string CurrentGroup
        {
            get
            {
                TreeIter treeIter;

                if (cbFolderList.GetActiveIter(out treeIter))
                {
                    return cbFolderList.Model?.GetValue(treeIter, 0) as string;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Reports whether the folder section should be saved. SaveInConnection checks the same
        /// check button directly.
        /// </summary>
        public bool OverrideGroup => chkOverrideFolder.Active;

        private string PamCredentialName
        {
            get => pamCredentialName;
            // Writes both the backing field and the search entry. A chained assignment evaluates
            // to value, so both receive the same string.
            set => pamCredentialName = txtUserVaultSearch.Text = value;
        }

        /// <summary>
        /// Maps the selected credential source to the identifier kept in CredentialConnectionID.
        /// Every mode without its own case, such as CredentialRepository, goes to the default
        /// branch. That branch returns the active cbCredentials row's Connection ID, or null when
        /// no row is active.
        /// </summary>
        private string CredentialConnectionID
        {
            get
            {
                switch (GetCurrentCredentialSourceMode())
                {
                    case CredentialSourceMode.None:
                        return string.Empty;
                    case CredentialSourceMode.Embedded:
                        return EMBEDDED_CREDENTIAL_ID;
                    case CredentialSourceMode.My:
                        return MY_PERSONAL_CREDENTIAL_ID;
                    case CredentialSourceMode.Inherited:
                    case CredentialSourceMode.Default:
                        // both should share same GUID
                        return INHERITED_CREDENTIAL_ID;
                    case CredentialSourceMode.PersonalVault:
                        return PERSONAL_VAULT_CREDENTIAL_ID;
                    case CredentialSourceMode.AzureVault:
                        return AZURE_VAULT_CREDENTIAL_ID;
                    case CredentialSourceMode.UserPrivateVault:
                        return PRIVATE_VAULT_CREDENTIAL_ID;
                    case CredentialSourceMode.PAMAccount:
                        return PAM_CREDENTIAL_ID;
                    default:
                        TreeIter treeIter;
                        // For example, with CredentialRepository selected and a row holding a
                        // credential entry active, the result is that entry's ID as a string. If
                        // the row's value is not a Connection, the result is null.
                        if (cbCredentials.GetActiveIter(out treeIter))
                        {
                            return (cbCredentials.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString();
                        }
                        return null;
                }
            }
        }

        /// <summary>
        /// The dynamic value and description start from the template connection.
        /// OnCredentialDynamicParameter replaces them and OnClearCredentialDynamicValue empties
        /// them. SaveInConnection stores them only for the CredentialRepository and PersonalVault
        /// sources.
        /// </summary>
        private string CredentialDynamicDescription { get; set; }

        private string CredentialDynamicValue { get; set; }

        private ConnectionDisplayMode DisplayMode
        {
            get
            {
                TreeIter treeIter;

                if (cbDisplayMode.GetActiveIter(out treeIter))
                {
                    // The value in column 1 was stored by PopulateLocalizedFromList as a
                    // ConnectionDisplayMode, so the unboxing cast matches it.
                    return (ConnectionDisplayMode)cbDisplayMode.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE);
                }

                // Falls back to Session when nothing is active. Session is not among the modes
                // FillDisplayMode offers.
                return ConnectionDisplayMode.Session;
            }
        }

        /// <summary>
        /// The getter returns an empty string for None and Inherited. For any other mode it returns
        /// the active host session's ID, or null when no host row is active. The setter ignores
        /// null or empty input.
        /// </summary>
        private string HostConnectionID
        {
            get
            {
                HostSourceMode hostSourceMode = HostSourceMode;
                if (hostSourceMode == HostSourceMode.None || hostSourceMode == HostSourceMode.Inherited)
                {
                    return String.Empty;
                }

                return this.HostSession?.ID.ToString();
            }
            set
            {
                if (String.IsNullOrEmpty(value)) return;

                // The setter selects a host row in two passes. The first pass matches by saved
                // path, and the second matches by ID. If neither finds a row, a validation message
                // warns that the setting will be lost, and the active row is left as it was.
                bool connectionSelected = false;

                // Try first with savedPath, when value is the connection's own saved host
                if (!String.IsNullOrEmpty(Connection.HostConnectionSavedPath) && String.Equals(value, Connection.HostConnectionID, StringComparison.OrdinalIgnoreCase))
                {
                    // This first pass compares each row's full name with the connection's saved
                    // path, and column 1 holds the Connection. Returning true ends the Foreach at
                    // the first match.
                    this.cbHostSession.Model.Foreach((model, path, iter) =>
                    {
                        if ((this.cbHostSession.Model.GetValue(iter, 1) as Connection)?.GetNameFull() == this.Connection.HostConnectionSavedPath)
                        {
                            this.cbHostSession.SetActiveIter(iter);
                            connectionSelected = true;
                            return true;
                        }

                        return false;
                    });

                    if (connectionSelected) return;
                }

                // Fall back using ID
                this.cbHostSession.Model.Foreach((model, path, iter) =>
                {
                    // Both sides are upper-cased, so the ID match ignores case. A lower-case ID
                    // string therefore still selects the row whose Connection ID prints in upper
                    // case.
                    if ((this.cbHostSession.Model.GetValue(iter, 1) as Connection)?.ID.ToString().ToUpper() == value.ToUpper())
                    {
                        this.cbHostSession.SetActiveIter(iter);
                        connectionSelected = true;
                        return true;
                    }

                    return false;
                });

                if (!connectionSelected)
                {
                    UIManager.ShowValidationMessage(MsgResources.UnableToFindTheHostSessionThisSettingWillBeLost);
                }
            }
        }

        /// <summary>
        /// The Connection stored in column 1 of the active host row, or null when no row is active
        /// or the value is not a Connection.
        /// </summary>
        private Connection HostSession
        {
            get
            {
                TreeIter treeIter;

                if (this.cbHostSession.GetActiveIter(out treeIter))
                {
                    return this.cbHostSession.Model.GetValue(treeIter, 1) as Connection;
                }

                return null;
            }
        }

        /// <summary>
        /// Reports None when no host-mode row is active.
        /// </summary>
        private HostSourceMode HostSourceMode
        {
            get
            {
                TreeIter treeIter;
                if (this.cbHostMode.GetActiveIter(out treeIter))
                {
                    return (HostSourceMode)cbHostMode.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE);
                }

                return HostSourceMode.None;
            }
        }

        /// <summary>
        /// Unlike CredentialConnectionID's default branch, this returns an empty string rather than
        /// null when there is no active row or no Connection in it.
        /// </summary>
        private string PersonalCredentialConnectionID
        {
            get
            {
                TreeIter treeIter;

                if (!cbCredentials.GetActiveIter(out treeIter))
                {
                    return string.Empty;
                }

                return (cbCredentials.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// In HostRepository mode this is true only when a host row is active. Every other mode is
        /// true unless it is None, so Inherited gives true.
        /// </summary>
        private bool UseHostRepository
        {
            get
            {
                var hostSourceMode = this.HostSourceMode;

                if (this.HostSourceMode == HostSourceMode.HostRepository)
                {
                    return this.HostSession != null;
                }

                return hostSourceMode != HostSourceMode.None;
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// The base save runs first, and if it fails nothing in this method is written. After that,
        /// each section is written only when its override box is checked. Unchecked sections keep
        /// connectionToSave's existing values, which lets one form be applied to many connections.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!base.SaveInConnection(connectionToSave))
            {
                return false;
            }

            if (this.chkOverrideFolder.Active)
            {
                var group = this.CurrentGroup;
                connectionToSave.Group = group == String.Empty ? String.Empty : group;
            }

            if (this.chkOverrideImage.Active)
            {
                this.butConnectionImage.SaveConnectionFromControls(connectionToSave, true);
            }

            if (this.chkOverrideDisplay.Active)
            {
                connectionToSave.DisplayMode = this.DisplayMode;
                TreeIter treeIter;

                // When no monitor row is active the save reports failure. By then the folder,
                // image and display mode have already been written to connectionToSave.
                if (!cbDisplayMonitor.GetActiveIter(out treeIter)) return false;
                connectionToSave.DisplayMonitor = (DisplayMonitor)this.cbDisplayMonitor.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE);
            }

            // Every credential field is cleared first, so values from an earlier source cannot
            // survive a source change (for example, an old PAM ID when switching to Embedded).
            // Each case then sets only the fields its source uses.
            if (this.chkOverrideCredentials.Active)
            {
                connectionToSave.CredentialConnectionID = string.Empty;
                connectionToSave.CredentialConnectionSavedPath = string.Empty;
                connectionToSave.CredentialConnectionGroup = string.Empty;
                connectionToSave.PersonalConnectionID = string.Empty;
                connectionToSave.CredentialDynamicValue = string.Empty;
                connectionToSave.CredentialDynamicDescription = string.Empty;
                connectionToSave.CredentialPrivateVaultSearchString = string.Empty;
                connectionToSave.CredentialInheritedMode = CredentialInheritedMode.Off;
                connectionToSave.PamCredentialID = string.Empty;
                connectionToSave.PamCredentialName = string.Empty;
                connectionToSave.PamCredentialVaultID = string.Empty;

                TreeIter treeIter;

                switch (GetCurrentCredentialSourceMode())
                {
                    case CredentialSourceMode.None:
                        break;

                    case CredentialSourceMode.Embedded:
                        connectionToSave.CredentialConnectionID = EMBEDDED_CREDENTIAL_ID;
                        break;

                    case CredentialSourceMode.My:
                        connectionToSave.CredentialConnectionID = MY_PERSONAL_CREDENTIAL_ID;
                        break;

                    case CredentialSourceMode.AzureVault:
                        connectionToSave.CredentialConnectionID = AZURE_VAULT_CREDENTIAL_ID;
                        break;

                    case CredentialSourceMode.Inherited:
                    case CredentialSourceMode.Default:
                        connectionToSave.CredentialConnectionID = INHERITED_CREDENTIAL_ID;
                        break;

                    case CredentialSourceMode.PersonalVault:
                        connectionToSave.CredentialConnectionID = PERSONAL_VAULT_CREDENTIAL_ID;

                        // PersonalConnectionID is filled only when a credential row is active.
                        // Otherwise it keeps the empty value from the reset above.
                        if (cbCredentials.GetActiveIter(out treeIter))
                        {
                            connectionToSave.PersonalConnectionID = (cbCredentials.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString() ?? string.Empty;
                        }

                        connectionToSave.CredentialDynamicValue = CredentialDynamicValue;
                        connectionToSave.CredentialDynamicDescription = CredentialDynamicDescription;
                        break;

                    case CredentialSourceMode.UserPrivateVault:
                        connectionToSave.CredentialConnectionID = PRIVATE_VAULT_CREDENTIAL_ID;
                        connectionToSave.CredentialPrivateVaultSearchString = txtUserVaultSearch.Text;
                        break;

                    // A repository entry is saved by its own ID and full-name path.
                    // LoadCredentials later matches rows against that saved path to reselect the
                    // entry.
                    case CredentialSourceMode.CredentialRepository:
                        if (cbCredentials.GetActiveIter(out treeIter))
                        {
                            var connection = cbCredentials.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) as Connection;

                            connectionToSave.CredentialConnectionID = connection?.ID.ToString() ?? string.Empty;
                            connectionToSave.CredentialConnectionSavedPath = connection?.GetNameFull() ?? string.Empty;
                        }

                        connectionToSave.CredentialDynamicValue = CredentialDynamicValue;
                        connectionToSave.CredentialDynamicDescription = CredentialDynamicDescription;
                        break;

                    case CredentialSourceMode.MyPrivilegedAccount:
                        connectionToSave.CredentialConnectionID = PRIVILEGED_ACCOUNT_CREDENTIAL_ID;
                        break;

                    // The values come from the fields set by the constructor or BrowsePAMAccount,
                    // not from the text currently in txtUserVaultSearch.
                    case CredentialSourceMode.PAMAccount:
                        connectionToSave.CredentialConnectionID = PAM_CREDENTIAL_ID;
                        connectionToSave.PamCredentialID = pamCredentialID;
                        connectionToSave.PamCredentialName = pamCredentialName;
                        connectionToSave.PamCredentialVaultID = pamCredentialVaultID;
                        break;
                }
            }

            // The host ID is reset first, so only HostRepository stores one. Any mode other than
            // None clears the connection's literal host through SetHost with an empty string.
            if (this.chkOverrideHost.Active)
            {
                connectionToSave.HostConnectionID = String.Empty;
                connectionToSave.HostSourceMode = this.HostSourceMode;

                if (this.HostSourceMode == HostSourceMode.HostRepository)
                {
                    connectionToSave.HostConnectionID = this.HostConnectionID;
                }

                if (connectionToSave.HostSourceMode != HostSourceMode.None)
                {
                    connectionToSave.SetHost(String.Empty);
                }
            }

            return true;
        }

        #endregion

        #region Virtual

        /// <summary>
        /// The default large image depends only on the template connection's type and subtype.
        /// </summary>
        protected override Image GetDefaultLargeImage()
        {
            return ImageManager.GetDefaultLargeImage(Connection.ConnectionType, Connection.ConnectionSubType);
        }
        #endregion

        #region Events

        /// <summary>
        /// Returns early when there is no data source. The data source is passed through an
        /// as-cast, so a data source of another type reaches the prompt as null. The returned tuple
        /// carries the PAM ID in Item1, the name in Item2 and the vault ID in Item3.
        /// </summary>
        private void BrowsePAMAccount()
        {
            if (ConnectionManager.DataSource == null) return;

            var result = PAMManager.SelectPAMCredentialFromPrompt(ConnectionManager.DataSource as RDMSConnectionDataSource, false);
            this.txtUserVaultSearch.Text = result.Item2;
            this.pamCredentialName = result.Item2;
            this.pamCredentialID = result.Item1;
            this.pamCredentialVaultID = result.Item3;
        }

        private void BrowseCredentials()
        {
            // The list to browse depends on the source. CredentialRepository browses the data
            // source engine's entries, and any other mode browses the private vault engine's
            // entries.
            var credential = ActionManager.BrowseCredentials(this.GetCurrentCredentialSourceMode() == CredentialSourceMode.CredentialRepository ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries);

            if (credential == null) return;
            var size = cbCredentials.Model as Gtk.ListStore;

            if (size == null) return;

            TreeIter tIter;
            if (cbCredentials.GetActiveIter(out tIter))
            {
                Connection c = (Connection)size.GetValue(tIter, COMBOBOX_COLUMN_VALUE);
                if (credential.ID == c.ID)
                {
                    //no need to continue because the combox active item is same as selected credential
                    return;
                }
            }

            // Scans the rows by index until IterNthChild fails and selects the first row whose
            // Connection ID matches. If the chosen credential is not in the combo, the selection
            // stays unchanged.
            int i = 0;
            while (size.IterNthChild(out tIter, i++))
            {
                Connection c = (Connection)size.GetValue(tIter, COMBOBOX_COLUMN_VALUE);
                if (credential.ID == c.ID)
                {
                    cbCredentials.SetActiveIter(tIter);
                    break;
                }
            }
        }

        /// <summary>
        /// RecordingVNC is never offered as a host source. Setting HostConnectionID afterwards
        /// tries to select the stored host in cbHostSession. An empty stored ID is ignored by the
        /// setter, and an ID with no matching row triggers its validation message.
        /// </summary>
        private void FillHostSource()
        {
            List<HostSourceMode> exclude = new List<HostSourceMode>()
            {
                HostSourceMode.RecordingVNC
            };

            cbHostMode.PopulateLocalized<HostSourceMode>(v => v == Connection.HostSourceMode, excludedValues: exclude.ToArray());

            this.HostConnectionID = Connection.HostConnectionID;
        }

        private void FillDisplayMode()
        {
            // Default is always offered; Embedded and External only when the entry's type supports them.
            var possibleDisplayModes = new List<ConnectionDisplayMode> { ConnectionDisplayMode.Default };
            if (Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.SupportEmbedded(this.Connection))
            {
                possibleDisplayModes.Add(ConnectionDisplayMode.Embedded);
            }

            if (Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.SupportExternal(this.Connection))
            {
                possibleDisplayModes.Add(ConnectionDisplayMode.External);
            }

            WidgetUtils.PopulateLocalizedFromList(this.cbDisplayMode, possibleDisplayModes, value => value == this.Connection.DisplayMode);
        }

        private void FillDisplayMonitor()
        {
            // WithWindow is left out of the monitor choices, and the template's stored monitor is
            // preselected.
            cbDisplayMonitor.PopulateLocalized<DisplayMonitor>(v => v == Connection.DisplayMonitor, excludedValues: new DisplayMonitor[] { DisplayMonitor.WithWindow });
        }

        /// <summary>
        /// Reads the credential source from column 1 of the active row. When no row is active it
        /// reports AzureVault, so every caller then acts as if AzureVault were selected.
        /// </summary>
        private CredentialSourceMode GetCurrentCredentialSourceMode()
        {
            TreeIter tIter;
            if (!this.cbCredentialSource.GetActiveIter(out tIter))
            {
                return CredentialSourceMode.AzureVault;
            }
            return (CredentialSourceMode)this.cbCredentialSource.Model.GetValue(tIter, COMBOBOX_COLUMN_VALUE);
        }

        /// <summary>
        /// Rebuilds the credential rows for the current source. The predicate matches the
        /// template's stored credential: by ID for PersonalVault, and by full-name path for the
        /// other list modes.
        /// </summary>
        private void LoadCredentials()
        {
            var credSourceMode = this.GetCurrentCredentialSourceMode();

            Gtk.ListStore size = cbCredentials.Model as Gtk.ListStore;
            size?.Clear();

            var credentialsList = credSourceMode == CredentialSourceMode.CredentialRepository ? Helpers.UIHelper.GetAvailableCredentials() : Helpers.UIHelper.GetAvailablePersonalCredentials();

            Predicate<Connection> excludeCredPredicate = null;

            if (credSourceMode == CredentialSourceMode.PersonalVault)
            {
                excludeCredPredicate = cred => cred.ID.ToString() == this.Connection.PersonalConnectionID;
            }
            else
            {
                excludeCredPredicate = cred => cred.GetNameFull() == this.Connection.CredentialConnectionSavedPath;
            }

            // The first row is made active, and then each row matching the predicate becomes
            // active, so the last match wins. For example, with rows A, B and C where only B
            // matches, A is selected first and then B. If nothing matches, A stays selected.
            bool firstVal = true;
            foreach (var connectionCredential in credentialsList)
            {
                var treeIter = size?.AppendValues(connectionCredential.GetNameFull(), connectionCredential) ?? TreeIter.Zero;
                if (firstVal || excludeCredPredicate(connectionCredential))
                {
                    cbCredentials.SetActiveIter(treeIter);
                    firstVal = false;
                }
            }
        }

        /// <summary>
        /// When groups are disabled, the combo holds one row for selectedGroup and is made
        /// insensitive. Otherwise it lists the available groups and selects selectedGroup, then
        /// appends an empty row last. That empty row is selected when the template's group is
        /// empty, which replaces any earlier selection.
        /// </summary>
        private void LoadGroups(Connection connection, string selectedGroup)
        {
            Gtk.ListStore size = cbFolderList.Model as Gtk.ListStore;

            if (!IsGroupEnabled)
            {
                var tIter = size?.AppendValues(selectedGroup) ?? TreeIter.Zero;
                cbFolderList.SetActiveIter(tIter);
                cbFolderList.Sensitive = false;
            }
            else
            {
                var connections = PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.Connections : EngineCurrencyManager.CurrentUIEngine.Connections;

                foreach (var group in GroupConnectionManager.GetAvailableGroups(connections, connection, Engine))
                {
                    var tIter = folderStore.AppendValues(group.Group);
                    if (group.Group == selectedGroup)
                    {
                        cbFolderList.SetActiveIter(tIter);
                    }
                }

                var iter = size?.AppendValues(string.Empty) ?? TreeIter.Zero;

                if (connection.Group == String.Empty)
                {
                    cbFolderList.SetActiveIter(iter);
                }
            }

            // OldGroup records the folder selected at load time.
            this.OldGroup = CurrentGroup;
        }

        /// <summary>
        /// Rebuilds the host rows from the data source engine's Hosts and makes the first host
        /// active. A null host list leaves the combo empty.
        /// </summary>
        private void LoadHosts()
        {
            var listStore = cbHostSession.Model as ListStore;
            listStore?.Clear();

            var hosts = EngineCurrencyManager.DataSourceEngine.Hosts;
            if (hosts == null) return;

            bool firstVal = true;
            foreach (var host in hosts)
            {
                TreeIter iter = listStore?.AppendValues(host.GetNameFull(), host) ?? TreeIter.Zero;
                if (firstVal)
                {
                    this.cbHostSession.SetActiveIter(iter);
                }
                firstVal = false;
            }
        }

        /// <summary>
        /// Opens the group picker at the current folder. On OK, the sanitized group is looked up in
        /// folderStore and selected, and nothing changes if the group is not listed. Nothing
        /// happens when no folder row is active.
        /// </summary>
        private void OnBrowseFolder(object sender, EventArgs args)
        {
            var sourceList = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.Connections : ConnectionManager.Connections;

            if (!cbFolderList.GetActiveIter(out var tIter)) return;

            var selectGroupWindow = new SelectGroupWindow(false, false, false, true);

            var group = folderStore.GetValue(tIter, 0) as string;

            selectGroupWindow.LoadConnectionList(group, ConnectionManager.DataSourceSettings.AllowVirtualGroups ? sourceList : GroupConnectionManager.GetAvailableGroups(sourceList, this.Connection, Engine), true, false, true, ConnectionViewMode.Folder);
            
            try
            {
                if (selectGroupWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                group = GroupConnectionTypeManager.SanitizeGroup(selectGroupWindow.CurrentGroup);
            }
            finally
            {
                selectGroupWindow.Dispose();
            }

            if (!ConnectionManager.DataSource.Filters.Departments.IsNullOrEmpty())
            {
                // With department filters set, empty segments are dropped and the rest are
                // rejoined. Because the seed is an empty string, each kept part is prefixed with a
                // semicolon: "A;;B" splits to A, empty and B, and aggregates to ";A;B".
                var filteredGroupArray = group.Split(';');
                group = filteredGroupArray.Where(g => !string.IsNullOrEmpty(g)).Aggregate(string.Empty, (p, n) => p + ';' + n);
            }
            
            this.folderStore.Foreach((model, path, iter) =>
            {
                var groupModel = model.GetValue(iter, 0) as string;
                if (groupModel == null || !groupModel.Equals(group)) return false;

                cbFolderList.SetActiveIter(iter);
                return true;
            });
        }

        private void OnClearCredentialDynamicValue(object sender, EventArgs args)
        {
            // Clearing both values and refreshing makes the link fall back to its default label
            // and hides the clear button.
            CredentialDynamicValue = string.Empty;
            CredentialDynamicDescription = string.Empty;
            SetControlStates();
        }

        private void OnConfigureJump(object sender, EventArgs args)
        {
        }

        private void OnCredentialChanged(object sender, EventArgs args)
        {
            // Acts only when a credential row is active. A row without a Connection still signals
            // a change, passing null.
            TreeIter treeIter;

            if (cbCredentials.GetActiveIter(out treeIter))
            {
                var credentialConnection = cbCredentials.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) as Connection;
                OptionChangeManager.SignalChanges(this, "CredentialSession", credentialConnection);
                SetControlStates();
            }
        }

        /// <summary>
        /// ConnectBefore runs this ahead of the label's default link handling. Setting RetVal to
        /// true marks the link as handled, so the placeholder href is never opened.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
        {
            args.RetVal = true;
            CredentialDynamicParameterBrowseResult result;

            // Personal-vault credentials are looked up in the private vault engine, and every
            // other source in the data source engine. A null or cancelled result keeps the current
            // dynamic value and description.
            if (this.CredentialConnectionID == PERSONAL_VAULT_CREDENTIAL_ID)
            {
                result = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.PrivateVaultEngine.FindConnection(PersonalCredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription);
            }
            else
            {
                result = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription);
            }

            if (result == null || !result.Result) return;

            this.CredentialDynamicValue = result.Value;
            this.CredentialDynamicDescription = result.Description;

            SetControlStates();
        }

        /// <summary>
        /// Shows the input that fits the selected mode. PAMAccount, for example, shows the search
        /// entry and the settings button but hides the credential combo, and boxCreds is visible
        /// when either input is. The dynamic-value link is hidden here, and SetControlStates shows
        /// it again when it applies.
        /// </summary>
        private void OnCredentialModeChanged(object sender, EventArgs args)
        {
            CredentialSourceMode mode = this.GetCurrentCredentialSourceMode();

            this.cbCredentials.Visible = mode == CredentialSourceMode.CredentialRepository || mode == CredentialSourceMode.PersonalVault;
            this.txtUserVaultSearch.Visible = mode == CredentialSourceMode.UserPrivateVault || mode == CredentialSourceMode.PAMAccount;
            this.butCredentialSettings.Visible = mode == CredentialSourceMode.CredentialRepository || mode == CredentialSourceMode.Embedded || mode == CredentialSourceMode.My || mode == CredentialSourceMode.PersonalVault || mode == CredentialSourceMode.PAMAccount || mode == CredentialSourceMode.MyPrivilegedAccount;
            this.butCredentialDynamicValue.Visible = false;
            this.boxCreds.Visible = this.cbCredentials.Visible || this.txtUserVaultSearch.Visible;

            // Only the two list-based modes need their rows rebuilt. The other modes leave
            // cbCredentials hidden with its old rows.
            if (mode == CredentialSourceMode.CredentialRepository || mode == CredentialSourceMode.PersonalVault)
            {
                LoadCredentials();
            }

            OptionChangeManager.SignalChanges(this, "CredentialConnectionID", mode);

            SetControlStates();
        }

        private void OnCredentialSettings(object sender, EventArgs args)
        {
            // None, Inherited, Default, AzureVault and UserPrivateVault have no case here, so the
            // settings button does nothing for them.
            switch (GetCurrentCredentialSourceMode())
            {
                case (CredentialSourceMode.CredentialRepository):
                case (CredentialSourceMode.PersonalVault):
                    BrowseCredentials();
                    break;

                case (CredentialSourceMode.Embedded):
                    EditEmbeddedCredentialEntry();
                    break;

                case (CredentialSourceMode.My):
                    ActionManager.EditMyPersonalCredentials();
                    break;

                case (CredentialSourceMode.PAMAccount):
                    BrowsePAMAccount();
                    break;

                case (CredentialSourceMode.MyPrivilegedAccount):
                    ActionManager.EditMyPrivilegedAccount();
                    break;
            }
        }

        /// <summary>
        /// Reports the new display mode and refreshes state, which re-evaluates whether the monitor
        /// combo is editable.
        /// </summary>
        private void OnDisplayModeChanged(object sender, EventArgs args)
        {
            OptionChangeManager.SignalChanges(this, "DisplayMode", DisplayMode);

            SetControlStates();
        }

        private void OnHostModeChanged(object sender, EventArgs args)
        {
            // Switching to HostRepository reloads the hosts, and that makes the first host active
            // in place of any earlier selection.
            if (this.HostSourceMode == HostSourceMode.HostRepository)
            {
                this.LoadHosts();
            }

            OptionChangeManager.SignalChanges(this, "UseHostRepository", this.UseHostRepository);

            SetControlStates();
        }

        /// <summary>
        /// The picked host is selected by ID. The setter's saved-path pass applies only when this
        /// ID equals the template's stored host ID.
        /// </summary>
        private void OnHostSession(object sender, EventArgs args)
        {
            var session = ActionManager.BrowseHosts(null);

            if (session == null) return;

            this.HostConnectionID = session.ID.ToString();
        }

        /// <summary>
        /// Each override box enables or disables its section's size-group widgets. The image
        /// section instead toggles the image button's view mode.
        /// </summary>
        private void OnOverrideToggle(object sender, EventArgs args)
        {
            if (sender is CheckButton chkButton)
            {
                if (ReferenceEquals(chkButton, chkOverrideFolder))
                {
                    this.sgFolder.Widgets.ForEach(widget => widget.Sensitive = chkButton.Active);
                }
                else if (ReferenceEquals(chkButton, chkOverrideJump))
                {
                    this.sgJump.Widgets.ForEach(widget => widget.Sensitive = chkButton.Active);
                }
                else if (ReferenceEquals(chkButton, chkOverrideImage))
                {
                    this.butConnectionImage.IsViewMode = !chkButton.Active;
                }
                else if (ReferenceEquals(chkButton, chkOverrideDisplay))
                {
                    this.sgDisplay.Widgets.ForEach(widget => widget.Sensitive = chkButton.Active);
                }
                else if (ReferenceEquals(chkButton, chkOverrideCredentials))
                {
                    this.sgCredentials.Widgets.ForEach(widget => widget.Sensitive = chkButton.Active);
                }
                else if (ReferenceEquals(chkButton, chkOverrideHost))
                {
                    this.sgHost.Widgets.ForEach(widget => widget.Sensitive = chkButton.Active);
                }
            }
        }

        /// <summary>
        /// Updates, in order, the monitor combo's sensitivity, the host controls' visibility and
        /// the dynamic-value link. The clear button is hidden first. The early returns leave the
        /// dynamic-value link's visibility as it was.
        /// </summary>
        private void SetControlStates()
        {
            // The monitor can be edited only when the display override is on and the mode is not
            // Standalone.
            cbDisplayMonitor.Sensitive = (this.DisplayMode != ConnectionDisplayMode.Standalone && this.chkOverrideDisplay.Active);

            bool isHostValid = ConnectionTypeManager.SupportHostRepository(Connection.ConnectionType, Connection.ConnectionSubType);
            this.chkOverrideHost.Visible = isHostValid;
            this.cbHostMode.Visible = isHostValid;
            this.lblHost.Visible = isHostValid;
            // Both host-session controls get the same flag. The non-short-circuit & on two bools
            // gives the same result as && here.
            this.butHostSession.Visible = this.cbHostSession.Visible = (this.HostSourceMode == HostSourceMode.HostRepository) & isHostValid;

            this.butClearCredentialDynamicValue.Visible = false;

            TreeIter tIter;
            if (!cbCredentials.GetActiveIter(out tIter))
            {
                return;
            }

            Connection credentialConnection = cbCredentials.Model.GetValue(tIter, COMBOBOX_COLUMN_VALUE) as Connection;

            if (credentialConnection == null)
            {
                return;
            }

            CredentialSourceMode selectedCredentialSource = GetCurrentCredentialSourceMode();
            // Dynamic values are offered only for a repository entry or a personal-vault entry
            // that supports them. The repository check passes the entry ID through
            // CredentialConnectionID, and the vault check passes the row's Connection ID with the
            // flag set to true.
            bool credentialDynamicSupported = (selectedCredentialSource == CredentialSourceMode.CredentialRepository && CredentialTypeManager.SupportCredentialDynamicValue(CredentialConnectionID, false)) ||
                                              (selectedCredentialSource == CredentialSourceMode.PersonalVault && CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection.ID.ToString(), true));
            this.butCredentialDynamicValue.Visible = credentialDynamicSupported;

            string dynamicValueDisplayed = UIResources.butCredentialDynamicValue;

            // A stored description replaces the default link text only when dynamic values are
            // supported, and only then is the clear button shown.
            if (!string.IsNullOrEmpty(CredentialDynamicDescription) && credentialDynamicSupported)
            {
                dynamicValueDisplayed = System.Security.SecurityElement.Escape(this.CredentialDynamicDescription);
                this.butClearCredentialDynamicValue.Visible = true;
            }

            // The stored description is escaped before it is put into markup; the link target is a
            // placeholder handled by OnCredentialDynamicParameter.
            this.butCredentialDynamicValue.Markup = "<a href=\"dummy\">" + dynamicValueDisplayed + "</a>";
        }
        #endregion
    }
}
