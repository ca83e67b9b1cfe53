/*
 * Edits the Azure Blob Storage settings of a connection. The constructor wraps the account key
 * entry with its reveal button, links the strength meter to it, loads the stored values, and then
 * computes widget states. The change handlers re-run SetControlStates so that editability and the
 * test button follow the current input. A connection string pasted into the key field is parsed by
 * ParseSharedAccessSignature, which fills the key, account name and flags from its parts.
 * SaveInConnection validates a new connection and then writes the fields back, storing the key
 * only when neither the credential repository nor the data source's shared-password setting rules
 * it out.
 */
using System;
using System.Linq;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using GtkSharp;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(AzureBlobStorageConnectionTypeDescriptor))]
    public class AzureBlobStorageConnectionSettingsView : BaseConnectionSettingsView
    {
#pragma warning disable CS0169, CS0649
        [UI] Entry txtAccountName;
        [UI] Entry txtContainer;
        [UI] Button butTestConnection;
        [UI] CheckButton chkShowFilesInTreeView;
        [UI] CheckButton chkForceNodeRefresh;
        [UI] CheckButton chkShowLocalFiles;
        [UI] CheckButton chkUseSSL;
        [UI] CheckButton chkUseDevelopmentStorage;
        [UI] Label lblLocalPath;
        [UI] Entry txtLocalPath;
        [UI] Button butBrowseLocalPath;
        [UI] PasswordStrength txtPasswordStrength;
#pragma warning restore CS0169, CS0649

        private readonly global::Client.Views.Controls.PasswordEntry txtAccountKey;
        /// <summary>
        /// Development storage account name: filled in when that option is ticked with no name, and
        /// recognised when parsed from a connection string.
        /// </summary>
        private const string DevelopmentStorageAccount = "devstoreaccount1";

        public AzureBlobStorageConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // The key entry must exist before the strength meter is linked and the settings are
            // loaded, since both use it.
            this.txtAccountKey = new Client.Views.Controls.PasswordEntry(this.Builder.GetRawOwnedObject("txtAccountKey"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butRevealPassword")));
            this.txtPasswordStrength.PasswordEntry = this.txtAccountKey;
            // Loading comes before SetControlStates, whose test-button check reads the loaded name
            // and key.
            this.LoadSettings(connection);
            this.SetControlStates();
        }

        public static void ParseSharedAccessSignature(Client.Views.Controls.PasswordEntry txtAccountKey, Entry txtAccountName, CheckButton chkUseSSL, CheckButton chkUseDevelopmentStorage)
        {
            // Null widgets are tolerated so callers can pass only the fields they have; only a
            // null key entry stops the parse.
            if (txtAccountKey == null)
                return;

            var connectionString = txtAccountKey.Password;

            // Text with no semicolon is treated as a plain key and left as it is.
            if (!connectionString.Contains(';'))
                return;


            // Empty segments are dropped, and each segment is split at its first '=' only, so
            // base64 values ending in '=' stay intact. A segment with no '=' gets its whole text
            // as both key and value. For example,
            // "DefaultEndpointsProtocol=https;AccountName=abc;AccountKey=xyz" gives three pairs.
            var settings = connectionString.Split(';')
                .Where(t => !string.IsNullOrEmpty(t))
                .Select(t => t.Split(new[] { '=' }, 2))
                .Select(r => new { Key = r.FirstOrDefault(), Value = r.LastOrDefault() })
                .ToArray();

            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(settings))
                return;


            // Keys must match exactly, and a repeated key resolves to its first occurrence.
            var setting = settings.FirstOrDefault(t => t.Key == "DefaultEndpointsProtocol");
            if (chkUseSSL != null)
                chkUseSSL.Active = setting?.Value == "https";

            setting = settings.FirstOrDefault(t => t.Key == "AccountKey");
            // Replaces the whole connection string with just the key, here xyz; with no AccountKey
            // part, the password becomes null.
            txtAccountKey.Password = setting?.Value;

            setting = settings.FirstOrDefault(t => t.Key == "UseDevelopmentStorage");
            // Cleared unless the string contains UseDevelopmentStorage=true.
            if (chkUseDevelopmentStorage != null)
                chkUseDevelopmentStorage.Active = setting?.Value == "true";


            setting = settings.FirstOrDefault(t => t.Key == "AccountName");
            // An account name already typed wins over the parsed one.
            if (txtAccountName != null && string.IsNullOrEmpty(txtAccountName.Text))
                txtAccountName.Text = setting?.Value;

            // A name matching the development account ticks the option even without a
            // UseDevelopmentStorage part.
            if (setting?.Value == DevelopmentStorageAccount && chkUseDevelopmentStorage != null)
                chkUseDevelopmentStorage.Active = true;
        }

        public override bool SaveInConnection(Connection connection)
        {
            // Checks apply only when creating without the credential repository; the key check is
            // also skipped when shared passwords are disabled for the data source.
            if (string.IsNullOrEmpty(txtAccountName.Text) && ConnectionEditMode == ConnectionEditMode.Create && !UseCredentialRepository)
            {
                UIManager.ShowValidationErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheNameIsRequired, txtAccountName);
                return false;
            }

            if (string.IsNullOrEmpty(txtAccountKey.Password) && ConnectionEditMode == ConnectionEditMode.Create && !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword)
            {
                UIManager.ShowValidationErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheAccountSharedKeyIsRequired, txtAccountKey);
                return false;
            }

            connection.AzureStorage.AccountName = txtAccountName.Text;
            // When the key is not kept here, it is saved as empty rather than left at its old
            // value.
            if (!UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword)
                connection.AzureStorage.AccountSharedKey = txtAccountKey.Password;
            else
                connection.AzureStorage.AccountSharedKey = string.Empty;
            connection.AzureStorage.Container = txtContainer.Text;
            connection.AzureStorage.UseSSL = chkUseSSL.Active;
            // Always saved as false whatever the checkbox shows, so a loaded connection with the
            // flag set is saved without it.
            connection.AzureStorage.UseDevelopmentStorage = false;
            connection.AzureStorage.ShowFilesInTreeView = chkShowFilesInTreeView.Active;
            connection.AzureStorage.ShowLocalFiles = chkShowLocalFiles.Active;
            connection.AzureStorage.LocalPath = txtLocalPath.Text;
            connection.AzureStorage.ForceNodeRefresh = chkForceNodeRefresh.Active;

            return true;
        }

        private void LoadSettings(Connection connection)
        {
            this.txtAccountName.Text = connection.AzureStorage.AccountName;
            this.txtAccountKey.Password = connection.AzureStorage.AccountSharedKey;
            this.txtContainer.Text = connection.AzureStorage.Container;
            this.chkUseSSL.Active = connection.AzureStorage.UseSSL;
            this.chkUseDevelopmentStorage.Active = connection.AzureStorage.UseDevelopmentStorage;
            this.chkShowFilesInTreeView.Active = connection.AzureStorage.ShowFilesInTreeView;
            this.chkShowLocalFiles.Active = connection.AzureStorage.ShowLocalFiles;
            this.txtLocalPath.Text = connection.AzureStorage.LocalPath;
            this.chkForceNodeRefresh.Active = connection.AzureStorage.ForceNodeRefresh;

            // The checkbox stays visible, alongside a warning, only for connections that already
            // use development storage; otherwise it is hidden.
            if (connection.AzureStorage.UseDevelopmentStorage)
            {
                UIManager.ShowWarningMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.DevelopmentStorageIsNoLongerSupported);
            }
            else
            {
                this.chkUseDevelopmentStorage.Visible = false;
            }
        }

        private void SetControlStates()
        {
            // The name is locked when cloning or when credentials come from the repository.
            this.txtAccountName.Sensitive = this.ConnectionEditMode != ConnectionEditMode.Clone && !this.UseCredentialRepository;
            // Testing needs both a name and a key to be entered.
            this.butTestConnection.Sensitive = !string.IsNullOrEmpty(this.txtAccountName.Text) && !string.IsNullOrEmpty(this.txtAccountKey.Password);
            this.txtAccountKey.Sensitive = !this.UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
        }

        private void OnSetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnUseDevelopmentStorageToggle(object sender, EventArgs args)
        {
            // Only an empty name is replaced, so a typed name survives toggling.
            if (this.chkUseDevelopmentStorage.Active && string.IsNullOrEmpty(this.txtAccountName.Text))
            {
                txtAccountName.Text = DevelopmentStorageAccount;
            }
            SetControlStates();
        }

        private void OnTxtAccountKeyChange(object sender, EventArgs args)
        {
            AzureBlobStorageConnectionSettingsView.ParseSharedAccessSignature(this.txtAccountKey, this.txtAccountName, this.chkUseSSL, this.chkUseDevelopmentStorage);
            SetControlStates();
        }

        private void OnTestConnection(object sender, EventArgs args)
        {
            var accountInfo = new AzureStorageManager.AccountInfo(this.txtAccountName.Text,
                this.txtAccountKey.Password,
                this.chkUseSSL.Active,
                this.chkUseDevelopmentStorage.Active
            );

            // The using block restores the cursor once TestConnection returns or throws.
            using (new WaitCursor())
            {
                var connectionStatus = AzureStorageManager.TestConnection(accountInfo);
                if (connectionStatus)
                    UIManager.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectionSuccessful);
                else
                    UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectionFailed);
            }
        }

        private void OnBrowseLocalPath(object sender, EventArgs args)
        {
            UIManager.ShowSelectFolder(f =>
            {
                // An empty result, such as a cancelled dialog, keeps the current path.
                if (string.IsNullOrEmpty(f))
                    return;

                this.txtLocalPath.Text = f;
            }, this.txtLocalPath.Text);
        }
    }
}
