/*
 * Edits the Azure Blob Storage settings of a connection entry and can test the typed account
 * against the service. The constructor fills the widgets from the connection and then sets which
 * widgets are enabled; later widget events rerun that enabling logic. When the account key field
 * changes, its text is parsed as a semicolon-separated connection string, which can fill the key,
 * the account name, the SSL flag and the development-storage flag. SaveInConnection validates the
 * account name and key only when creating a connection, and stores an empty shared key whenever
 * credentials come from the repository or shared passwords are disabled.
 */
using System;
using System.Linq;
using Client.Manager;
using Client.Utils;
using Client.Views.Connections.Controllers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Gtk;
using Daldevel.Core.Extensions;
using Daldevel.Utils;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Registers this view as the editor for connections described by the named type descriptor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(AzureBlobStorageConnectionTypeDescriptor))]
    public class AzureBlobStorageConnectionSettingsView : BaseConnectionSettingsView 
    {
        /// <summary>
        /// An account name that turns on the development-storage flag when it is parsed, and that
        /// is filled into an empty name when the flag is toggled on.
        /// </summary>
        private const string DevelopmentStorageAccount = "devstoreaccount1";
        [UI] private readonly Entry txtAccountName;
        [UI] private readonly Entry txtContainer;
        [UI] private readonly Button butTestConnection;
        [UI] private readonly CheckButton chkShowFilesInTreeView;
        [UI] private readonly CheckButton chkForceNodeRefresh;
        [UI] private readonly CheckButton chkShowLocalFiles;
        [UI] private readonly CheckButton chkUseSSL;
        [UI] private readonly CheckButton chkUseDevelopmentStorage;
        [UI] private readonly Label lblLocalPath;
        [UI] private readonly Entry txtLocalPath;
        [UI] private readonly Button butBrowseLocalPath;
        private readonly PasswordEntry txtAccountKey;
        
        public AzureBlobStorageConnectionSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // The account key entry owns the reveal button; a strength indicator is then attached
            // to the same entry.
            txtAccountKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtAccountKey"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butRevealPassword")));
            new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtPasswordStrength"), txtAccountKey);

            LoadSettings(connection);
            SetControlStates();
        }
        
        /// <summary>
        /// Public and static so it can be given any set of widgets; a null key entry stops it at
        /// once, and null check boxes or a null name entry are skipped.
        /// </summary>
        public static void ParseSharedAccessSignature(PasswordEntry txtAccountKey, Entry txtAccountName, CheckButton chkUseSSL, CheckButton chkUseDevelopmentStorage)
        {
            if (txtAccountKey == null)
            {
                return;
            }

            string value = txtAccountKey.Password;
            // A key without ';' is treated as a plain key and left as typed.
            if (!value.Contains(';'))
            {
                return;
            }

            // Each non-empty segment is split at its first '=' only, so "AccountKey=abc==" keeps
            // "abc==" intact, while a segment with no '=' gets its whole text as both key and
            // value.
            var parts = value.Split(';').Where(t => !string.IsNullOrEmpty(t)).Select(t => t.Split('=', 2)).Select(r => new {Key = r.FirstOrDefault(), Value = r.LastOrDefault()}).ToArray();
            if (ArrayUtils.IsNullOrEmpty(parts))
            {
                return;
            }

            var item = parts.FirstOrDefault(t => t.Key == "DefaultEndpointsProtocol");
            if (chkUseSSL != null)
            {
                // A missing protocol, or any protocol other than "https", clears the SSL check
                // box.
                chkUseSSL.Active = item?.Value == "https";
            }

            item = parts.FirstOrDefault(t => t.Key == "AccountKey");
            // The whole connection string is replaced by the key value alone; if no AccountKey
            // part is present, the password becomes null.
            txtAccountKey.Password = item?.Value;
            item = parts.FirstOrDefault(t => t.Key == "UseDevelopmentStorage");
            if (chkUseDevelopmentStorage != null)
            {
                chkUseDevelopmentStorage.Active = item?.Value == "true";
            }

            item = parts.FirstOrDefault(t => t.Key == "AccountName");
            // An account name the user already typed is never overwritten by the parsed one.
            if (txtAccountName != null && string.IsNullOrEmpty(txtAccountName.Text))
            {
                txtAccountName.Text = item?.Value;
            }

            // The development-storage check uses the parsed name even when the typed name was
            // kept.
            if (item?.Value == DevelopmentStorageAccount && chkUseDevelopmentStorage != null)
            {
                chkUseDevelopmentStorage.Active = true;
            }
        }
        
        public override bool SaveInConnection(Connection connection)
        {
            // Both checks apply only when creating a connection and when the credential repository
            // isn't supplying the account.
            if (string.IsNullOrEmpty(txtAccountName.Text) && ConnectionEditMode == ConnectionEditMode.Creation && !UseCredentialRepository)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheNameIsRequired, txtAccountName);
                return false;
            }

            if (string.IsNullOrEmpty(txtAccountKey.Password) && ConnectionEditMode == ConnectionEditMode.Creation && !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheAccountSharedKeyIsRequired, txtAccountKey);
                return false;
            }

            // The account name is saved even when it is empty, which is allowed once the
            // connection already exists.
            connection.AzureStorage.AccountName = txtAccountName.Text;
            if (!UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword)
            {
                connection.AzureStorage.AccountSharedKey = txtAccountKey.Password;
            }
            else
            {
                connection.AzureStorage.AccountSharedKey = string.Empty;
            }
            connection.AzureStorage.Container = txtContainer.Text;
            connection.AzureStorage.UseSSL = chkUseSSL.Active;
            // Development storage is saved as off whatever the check box shows, matching the
            // load-time warning that it is no longer supported.
            connection.AzureStorage.UseDevelopmentStorage = false;
            connection.AzureStorage.ShowFilesInTreeView = chkShowFilesInTreeView.Active;
            connection.AzureStorage.ShowLocalFiles = chkShowLocalFiles.Active;
            connection.AzureStorage.LocalPath = txtLocalPath.Text;
            connection.AzureStorage.ForceNodeRefresh = chkForceNodeRefresh.Active;

            return true;
        }

        private void LoadSettings(Connection connection)
        {
            txtAccountName.Text = connection.AzureStorage.AccountName;
            txtAccountKey.Password = connection.AzureStorage.AccountSharedKey;
            txtContainer.Text = connection.AzureStorage.Container;
            chkUseSSL.Active = connection.AzureStorage.UseSSL;
            chkUseDevelopmentStorage.Active = connection.AzureStorage.UseDevelopmentStorage;
            chkShowFilesInTreeView.Active = connection.AzureStorage.ShowFilesInTreeView;
            chkShowLocalFiles.Active = connection.AzureStorage.ShowLocalFiles;
            txtLocalPath.Text = connection.AzureStorage.LocalPath;
            chkForceNodeRefresh.Active = connection.AzureStorage.ForceNodeRefresh;

            // The development-storage check box stays visible only for entries that already had it
            // turned on; all others hide it.
            if (connection.AzureStorage.UseDevelopmentStorage)
            {
                UIManager.ShowWarningMessage(MsgResources.DevelopmentStorageIsNoLongerSupported);
            }
            else
            {
               chkUseDevelopmentStorage.Visible = false;
            }
        }

        private void SetControlStates()
        {
            // The account name is locked while duplicating a connection or when the credential
            // repository supplies it.
            txtAccountName.Sensitive = ConnectionEditMode != ConnectionEditMode.Duplication && !this.UseCredentialRepository;
            // Testing needs both a name and a key; for example, an empty key disables the test
            // button even when a name is typed.
            butTestConnection.Sensitive = !string.IsNullOrEmpty(txtAccountName.Text) && !string.IsNullOrEmpty(txtAccountKey.Password);
            txtAccountKey.Sensitive = !this.UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
        }
        
        private void OnSetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnUseDevelopmentStorageToggle(object sender, EventArgs args)
        {
            // Turning the flag on fills in the development account name only if the name is empty.
            if (chkUseDevelopmentStorage.Active && string.IsNullOrEmpty(txtAccountName.Text))
            {
                txtAccountName.Text = AzureBlobStorageConnectionSettingsView.DevelopmentStorageAccount;
            }
            SetControlStates();
        }

        private void OnTxtAccountKeyChange(object sender, EventArgs args)
        {
            // Parsing runs before the enabling logic, so the test button reflects the name and key
            // that parsing may have filled in.
            ParseSharedAccessSignature(txtAccountKey, txtAccountName, chkUseSSL, chkUseDevelopmentStorage);
            SetControlStates();
        }

        private void OnTestConnection(object sender, EventArgs args)
        {
            // The test uses the values in the widgets, not the saved connection, so unsaved edits
            // are tested.
            var account = new AzureStorageManager.AccountInfo(txtAccountName.Text, txtAccountKey.Password, chkUseSSL.Active, chkUseDevelopmentStorage.Active);

            // The wait cursor lasts only for the blocking connection test and is disposed when the
            // using block ends.
            using (new Daldevel.RemoteDesktopManager.Controls.WaitCursor())
            {
                if (AzureStorageManager.TestConnection(account))
                {
                    UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
                }
                else
                {
                    UIManager.ShowErrorMessage(MsgResources.ConnectionFailed);
                }
            }
        }

        private void OnBrowseLocalPath(object sender, EventArgs args)
        {
            UIManager.ShowSelectFolder(f =>
            {
                // An empty folder result from the picker leaves the current local path unchanged.
                if (string.IsNullOrEmpty(f))
                {
                    return;
                }

                txtLocalPath.Text = f;
            }, txtLocalPath.Text);
        }
    }
}
