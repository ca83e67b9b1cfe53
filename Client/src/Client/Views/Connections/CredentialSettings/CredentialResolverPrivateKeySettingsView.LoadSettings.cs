using Client.Utils;
using Gtk;
using PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType;

namespace Client.Views.Connections.CredentialSettings
{
    public partial class CredentialResolverPrivateKeySettingsView
    {
        /// <summary>
        /// The key types a private key entry offers: none (the agent's keys), a file on disk, the
        /// key held in the entry, or the user's personal key.
        /// </summary>
        private static readonly PrivateKeyType[] PrivateKeyTypes = { PrivateKeyType.NoKey, PrivateKeyType.File, PrivateKeyType.Data, PrivateKeyType.MyDefault };

        /// <summary>
        /// Fills the controls from the entry's credentials. The key text is held in privateKeyData,
        /// which save, export and view read.
        /// </summary>
        private void LoadSettings()
        {
            var credentials = Connection.Credentials;

            storePrivateKeyType.Clear();
            cbPrivateKeyType.PopulateLocalizedFromList(PrivateKeyTypes, value => value == credentials.PrivateKeyType);

            txtUsername.Text = credentials.PrivateKeyOverrideUsername ?? string.Empty;
            txtPassword.Password = credentials.PrivateKeyOverridePassword;
            // The generate marker is not a path: it only tells InitializeNewConnection to open the generator.
            txtFile.Text = credentials.PrivateKeyFileName == GENERATE_KEY_TAG ? string.Empty : credentials.PrivateKeyFileName ?? string.Empty;

            privateKeyData = credentials.PrivateKeyData ?? string.Empty;
            txtVwPrivateKey.Buffer.Text = privateKeyData;
            txtVwPublicKey.Buffer.Text = credentials.PublicKey ?? string.Empty;

            txtPassphrase.Password = credentials.PrivateKeyPassPhrase;
            chkSavePassphrase.Active = !credentials.PrivateKeyPromptForPassPhrase;
            chkAutomaticallyLoadToKeyAgent.Active = credentials.PrivateKeyAutomaticallyLoadToKeyAgent;
        }

        /// <summary>
        /// The file row serves the File type, the key and public key frames the Data type; both take
        /// the username, password and passphrase, the passphrase only while it is saved. The personal
        /// key button shows for the personal key.
        /// </summary>
        private void SetControlStates()
        {
            var type = CurrentPrivateKeyType;
            var byFile = type == PrivateKeyType.File;
            var byData = type == PrivateKeyType.Data;

            txtFile.Sensitive = butFileBrowse.Sensitive = byFile;

            foreach (var button in new[] { butPrivateKeyBrowse, butPaste, butClear, butExport, butViewPrivateKey, butGenerateKey })
            {
                button.Sensitive = byData;
            }

            txtVwPrivateKey.Sensitive = byData;
            framePublicKey.Sensitive = byData;
            butEditPersonalPrivateKey.Visible = type == PrivateKeyType.MyDefault;

            foreach (var widget in sgPassword.Widgets)
            {
                widget.Sensitive = byFile || byData;
            }

            chkSavePassphrase.Sensitive = byFile || byData;
            foreach (var widget in sgPassphrase.Widgets)
            {
                widget.Sensitive = (byFile || byData) && chkSavePassphrase.Active;
            }
        }
    }
}
