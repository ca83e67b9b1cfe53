/*
 * Edits the root connection's general settings: its displayed name, its default username, password
 * and domain, and where credentials come from. The constructor wraps the password widgets, loads
 * the name and credentials, then fills the credential-source combo with the modes allowed in the
 * current vault context. Changing the source mode shows only the widgets that mode uses, and for
 * the repository and password-list modes it refills the credential combo. On save, every
 * credential field on the connection is cleared and then set from the chosen mode and credential,
 * and the root username, password and domain are copied from the entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.RootSettings
{
    public class RootGeneralSettingsView : BaseGeneralSettingsView
    {
        /// <summary>
        /// Column 1 of the cbCredentials rows holds the Connection object, and column 0 holds its
        /// full name as appended in LoadCredentials.
        /// </summary>
        private const int COLUMN_CREDENTIAL_VALUE = 1;
        /// <summary>
        /// Same column index as above; GetCurrentCredentialSourceMode reads the source enum from
        /// column 1 using the literal value.
        /// </summary>
        private const int COLUMN_CREDENTIAL_SOURCE_VALUE = 1;

        [UI] private readonly Box boxCreds = null;
        [UI] private readonly Button butCredentialSettings = null;
        [UI] private readonly ComboBox cbCredentials = null;
        [UI] private readonly ComboBox cbCredentialSource = null;
        [UI] private readonly Entry txtUserVaultSearch = null;
        [UI] private readonly Frame frameDefault = null;
        [UI] private readonly Entry txtDomain = null;
        [UI] private readonly Entry txtUsername = null;
        /// <summary>
        /// Not bound by the builder attribute: the constructor creates it around the raw
        /// txtPassword object, so it stays null until then.
        /// </summary>
        private readonly PasswordEntry txtPassword = null;

        public RootGeneralSettingsView(Connection connection, ConnectionEditMode connectionEditMode, bool isNew) : this(null, connection, connectionEditMode, isNew)
        {
        }

        public RootGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, bool isNew) : base(engine, connection, connectionEditMode)
        {
            var passwordVisibilityButton = new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butShowPassword"));
            txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), this.Builder.GetObject("butShowPassword") as Button);
            var passwordStrengthEntry = new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

            // Must run after txtPassword is created, because LoadSettings writes
            // txtPassword.Password.
            LoadSettings();
            FillCredentialSource();

            this.txtUserVaultSearch.Text = this.Connection.CredentialPrivateVaultSearchString;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // When the base page rejects the save, this returns false before any field of
            // connectionToSave is changed.
            if (!base.SaveInConnection(connectionToSave))
            {
                return false;
            }

            // Every credential field is reset first so that values from a previously chosen mode
            // do not remain; the switch below then sets only the fields the current mode uses, and
            // a mode with no case keeps these empty values.
            connectionToSave.Group = string.Empty;
            connectionToSave.ConnectionType = ConnectionType.Stuff;
            connectionToSave.CredentialConnectionID = string.Empty;
            connectionToSave.CredentialConnectionSavedPath = string.Empty;
            connectionToSave.CredentialConnectionGroup = string.Empty;
            connectionToSave.PersonalConnectionID = string.Empty;
            connectionToSave.CredentialDynamicValue = string.Empty;
            connectionToSave.CredentialDynamicDescription = string.Empty;
            connectionToSave.CredentialPrivateVaultSearchString = string.Empty;
            connectionToSave.CredentialInheritedMode = CredentialInheritedMode.Specific;
            connectionToSave.PamCredentialID = string.Empty;
            connectionToSave.PamCredentialName = string.Empty;

            switch (this.GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.CredentialEntry:
                    connectionToSave.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    break;
                case CredentialSourceMode.MyPersonalCredentials:
                    connectionToSave.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    break;
                case CredentialSourceMode.Inherited:
                    connectionToSave.CredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    break;
                case CredentialSourceMode.PasswordList:
                    connectionToSave.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    // Password list: besides the fixed ID, the chosen credential's ID goes to
                    // PersonalConnectionID; with no active row, or a row without a Connection, it
                    // stays empty.
                    if (this.cbCredentials.GetActiveIter(out var iter))
                    {
                        var selectedCredential = this.cbCredentials.Model.GetValue(iter, COLUMN_CREDENTIAL_VALUE) as Connection;
                        connectionToSave.PersonalConnectionID = selectedCredential?.ID.ToString() ?? string.Empty;
                    }
                    break;
                case CredentialSourceMode.Username:
                    connectionToSave.CredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    connectionToSave.CredentialPrivateVaultSearchString = this.txtUserVaultSearch.Text;
                    break;
                case CredentialSourceMode.CredentialRepository:
                    // Credential repository: the chosen credential's own ID and full name are
                    // stored, so no fixed ID is used; with no active row both stay empty.
                    if (this.cbCredentials.GetActiveIter(out var iter2))
                    {
                        var selectedCredential = this.cbCredentials.Model.GetValue(iter2, COLUMN_CREDENTIAL_VALUE) as Connection;
                        connectionToSave.CredentialConnectionID = selectedCredential?.ID.ToString() ?? string.Empty;
                        connectionToSave.CredentialConnectionSavedPath = selectedCredential?.GetNameFull() ?? string.Empty;
                    }

                    break;
                case CredentialSourceMode.PrivilegedAccount:
                    connectionToSave.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
                    break;
            }

            // With the default-credentials frame hidden, the entries themselves are cleared, so
            // the root below receives empty username, password and domain. The chained assignment
            // sets all three to string.Empty.
            if (!this.frameDefault.Visible)
            {
                this.txtPassword.Password = this.txtDomain.Text = this.txtUsername.Text = string.Empty;
            }

            // Runs for every mode, so the root credentials always match what the entries now hold.
            connectionToSave.Root.UserName = this.txtUsername.Text;
            connectionToSave.Root.Password = this.txtPassword.Password;
            connectionToSave.Root.Domain = this.txtDomain.Text;

            return true;
        }

        /// <summary>
        /// Opens the credential browser over the current UI engine's entries for the repository
        /// mode, and over the private engine's entries otherwise. If the picked entry is found in
        /// the combo by ID it becomes the active row; a null pick, a model that is not a ListStore,
        /// an entry already selected or an entry missing from the list leaves the selection
        /// unchanged.
        /// </summary>
        private void BrowseCredentials()
        {
            var selectedConnection = ActionManager.BrowseCredentials(this.GetCurrentCredentialSourceMode() == CredentialSourceMode.CredentialRepository
                ? EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries
                : PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries);
            if (selectedConnection != null)
            {
                var list = this.cbCredentials.Model as ListStore;
                if (list == null)
                {
                    return;
                }

                if (this.cbCredentials.GetActiveIter(out var iter))
                {
                    var currentConnection = (Connection)list.GetValue(iter, COLUMN_CREDENTIAL_VALUE);

                    if (selectedConnection.ID == currentConnection.ID)
                    {
                        return;
                    }
                }

                var count = 0;
                // The post-increment tries rows 0, 1, 2, and so on until IterNthChild fails; with
                // three rows it checks 0 to 2 and stops at 3.
                while (list.IterNthChild(out var iter2, count++))
                {
                    var listedConnection = (Connection)list.GetValue(iter2, COLUMN_CREDENTIAL_VALUE);

                    if (selectedConnection.ID == listedConnection.ID)
                    {
                        this.cbCredentials.SetActiveIter(iter2);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the list of source modes offered in the combo. Username, CredentialRepository and
        /// PasswordList depend on the private-vault state and the data source setting, and the
        /// modes from AzurePasswordlessCredential to PromptForCredentials are always added.
        /// </summary>
        private void FillCredentialSource()
        {
            var list = new List<CredentialSourceMode>();
            if (PrivateConnectionService.IsCurrent || !PrivateConnectionService.IsSupported())
            {
                list.Add(CredentialSourceMode.Username);
            }

            if (PrivateConnectionService.IsCurrent || ((this.Connection.ParentLegacy != null) && this.Connection.ParentLegacy.IsPrivate))
            {
                if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                {
                    list.Add(CredentialSourceMode.CredentialRepository);
                }
            }

            if (!PrivateConnectionService.IsCurrent)
            {
                list.Add(CredentialSourceMode.PasswordList);
            }

            list.Add(CredentialSourceMode.AzurePasswordlessCredential);

            list.Add(CredentialSourceMode.None);
            list.Add(CredentialSourceMode.CredentialOnObject);
            list.Add(CredentialSourceMode.AzureVaultSecret);
            list.Add(CredentialSourceMode.AzureVaultNextGenSecret);
            list.Add(CredentialSourceMode.RemoteSecretsManagement);
            list.Add(CredentialSourceMode.PromptForCredentials);

            // The row to preselect is the mode derived from the stored CredentialConnectionID.
            var credMode = this.GetCredentialSource(Connection.CredentialConnectionID);
            this.cbCredentialSource.PopulateLocalized(value => value == credMode, list.ToArray());
        }

        /// <summary>
        /// Maps a source mode to its fixed identifier string. CredentialRepository maps to the
        /// all-zero Guid in its default "D" format, and any mode without a case maps to an empty
        /// string.
        /// </summary>
        private string GetCredentialID(CredentialSourceMode mode)
        {
            switch (mode)
            {
                case CredentialSourceMode.CredentialEntry:
                    return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";

                case CredentialSourceMode.PromptForCredentials:
                    return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";

                case CredentialSourceMode.MyPersonalCredentials:
                    return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";

                case CredentialSourceMode.Inherited:
                    return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";

                case CredentialSourceMode.None:
                    return "E2CC9029-CA3A-4308-BA54-16D5029BC8ED";

                case CredentialSourceMode.PasswordList:
                    return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";

                case CredentialSourceMode.Username:
                    return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";

                case CredentialSourceMode.CredentialRepository:
                    return Guid.Empty.ToString();

                case CredentialSourceMode.AzurePasswordlessCredential:
                    return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
            }
            return string.Empty;
        }

        /// <summary>
        /// With no active row this falls back to Inherited, so a save with nothing selected stores
        /// the Inherited ID.
        /// </summary>
        private CredentialSourceMode GetCurrentCredentialSourceMode()
        {
            if (this.cbCredentialSource.GetActiveIter(out var iter))
            {
                return (CredentialSourceMode)this.cbCredentialSource.Model.GetValue(iter, 1);
            }

            return CredentialSourceMode.Inherited;
        }

        private void LoadSettings()
        {
            // Templates show TemplateName. Otherwise an empty name, or one equal to
            // DEFAULT_ROOT_NAME ignoring case under the current culture, shows as empty text; any
            // other name is shown as is.
            if (this.ConnectionEditMode == ConnectionEditMode.Template)
            {
                bkm.Text = this.Connection.TemplateName;
            }
            else if (Connection.Name == string.Empty || string.Equals(Connection.Name, RootConnectionManager.DEFAULT_ROOT_NAME, StringComparison.CurrentCultureIgnoreCase))
            {
                bkm.Text = string.Empty;
            }
            else
            {
                bkm.Text = Connection.Name;
            }

            txtUsername.Text = Connection.Root.UserName;
            txtPassword.Password = Connection.Root.Password;
            txtDomain.Text = Connection.Root.Domain;
        }

        /// <summary>
        /// Replaces the credential combo's rows with repository credentials or personal
        /// credentials, depending on the mode.
        /// </summary>
        private void LoadCredentials(CredentialSourceMode mode)
        {
            var listStore = this.cbCredentials.Model as ListStore;
            listStore?.Clear();
            var list = mode == CredentialSourceMode.CredentialRepository ? Helpers.UIHelper.GetAvailableCredentials() : Helpers.UIHelper.GetAvailablePersonalCredentials();

            var selectCurrent = true;
            foreach (var credential in list)
            {
                var iter = listStore?.AppendValues(credential.GetNameFull(), credential) ?? TreeIter.Zero;
                // The first row is always made active, and a later row whose full name equals the
                // saved path replaces it. For example, with rows A, B, C and saved path B, A is
                // selected and then B; if several rows match, the last one wins.
                if (selectCurrent || credential.GetNameFull() == Connection.CredentialConnectionSavedPath)
                {
                    this.cbCredentials.SetActiveIter(iter);
                }
                selectCurrent = false;
            }
        }

        /// <summary>
        /// The widgets shown here match the mode-specific steps in SaveInConnection and
        /// OnCredentialSettings.
        /// </summary>
        private void OnCredentialModeChanged(object sender, EventArgs args)
        {
            var mode = this.GetCurrentCredentialSourceMode();

            this.cbCredentials.Visible = mode == CredentialSourceMode.CredentialRepository || mode == CredentialSourceMode.PasswordList;
            this.txtUserVaultSearch.Visible = mode == CredentialSourceMode.Username;
            this.butCredentialSettings.Visible = mode == CredentialSourceMode.CredentialRepository || mode == CredentialSourceMode.CredentialEntry
                || mode == CredentialSourceMode.MyPersonalCredentials || mode == CredentialSourceMode.PasswordList
                || mode == CredentialSourceMode.PrivilegedAccount;
            // The surrounding box is hidden when neither the credential combo nor the search entry
            // is used.
            this.boxCreds.Visible = this.cbCredentials.Visible || this.txtUserVaultSearch.Visible;
            // The username, password and domain frame is shown only for Default, and
            // SaveInConnection clears those entries whenever the frame is hidden.
            this.frameDefault.Visible = (mode == CredentialSourceMode.Default);

            // Reloading resets the selection to the saved path or the first row, so switching
            // modes drops any selection made before.
            if (mode == CredentialSourceMode.CredentialRepository ||
                mode == CredentialSourceMode.PasswordList)
                this.LoadCredentials(mode);
        }

        /// <summary>
        /// The cases match the modes for which OnCredentialModeChanged shows the settings button;
        /// other modes do nothing.
        /// </summary>
        private void OnCredentialSettings(object sender, EventArgs args)
        {
            switch (this.GetCurrentCredentialSourceMode())
            {
                case CredentialSourceMode.CredentialRepository:
                case CredentialSourceMode.PasswordList:
                    this.BrowseCredentials();
                    break;
                case CredentialSourceMode.CredentialEntry:
                    this.EditEmbeddedCredentialEntry();
                    break;
                case CredentialSourceMode.MyPersonalCredentials:
                    ActionManager.EditMyPersonalCredentials();
                    break;
                case CredentialSourceMode.PrivilegedAccount:
                    ActionManager.EditMyPrivilegedAccount();
                    break;
            }
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(true);
            // An empty or null result from the generator keeps the current password.
            this.txtPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
        }
    }
}
