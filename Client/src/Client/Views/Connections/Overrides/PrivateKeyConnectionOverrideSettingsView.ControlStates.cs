using System;
using Daldevel.RemoteDesktopManager;

namespace Client.Views.Connections.Overrides
{
    public partial class PrivateKeyConnectionOverrideSettingsView
    {
        /// <summary>
        /// The rows shown follow the key type chosen (a file, pasted data, a repository or vault entry, the personal
        /// key, a key searched by name; the passphrase and user name for a file or data); a key held can be viewed.
        /// While the override is unchecked, only its check is sensitive.
        /// </summary>
        private void SetControlStates()
        {
            var type = CurrentPrivateKeyType;
            bool file = type == PrivateKeyType.File, data = type == PrivateKeyType.Data;

            lblFile.Visible = txtPrivateKeyFilename.Visible = butBrowsePrivateKeyFile.Visible = file;
            lblPrivateKey.Visible = txtPrivateKeyData.Visible = butClear.Visible = butPaste.Visible = butGenerateKey.Visible = butBrowsePrivateKeyData.Visible = butViewPrivateKey.Visible = data;
            lblVault.Visible = cbPrivateKeyConnectionID.Visible = butBrowsePrivateKeyRepository.Visible = type is PrivateKeyType.Link or PrivateKeyType.PrivateVault;
            butEditPersonalPrivateKey.Visible = type == PrivateKeyType.MyDefault;
            lblPrivateKeyName.Visible = txtPrivateKeyName.Visible = type == PrivateKeyType.IdentityFromSearch;
            lblPassphrase.Visible = txtPrivateKeyPassPhrase.Visible = chkAlwaysPromptForPassphrase.Visible = file || data;
            lblOverrideUsername.Visible = txtOverrideUsername.Visible = file || data;
            canPressViewPrivateKey = data && !string.IsNullOrEmpty(privateKeyData);

            Array.ForEach(Children, WalkControlsAndSetState);
            txtPrivateKeyPassPhrase.Sensitive = chkOverridePrivateKey.Active && !chkAlwaysPromptForPassphrase.Active;
        }
    }
}
