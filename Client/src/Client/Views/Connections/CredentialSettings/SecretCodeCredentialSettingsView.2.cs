/*
 * Edits a secret-code credential's password with a PasswordEntry and a linked strength indicator.
 * The password-age label is shown only when a password is loaded. The password is saved only when
 * the credential type is Secret.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using Client.Utils;


namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.SecretCodeCredentialResolverConnectionTypeDescriptor))]
    public class SecretCodeCredentialSettingsView : BaseConnectionSettingsView
    {
        [UI] private readonly Label lblPasswordAgoValue;
        private readonly PasswordEntry txtPassword;

        public SecretCodeCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPasswordButtons"))) { TouchConnection = Connection };
            // The strength entry is linked to txtPassword when built; its instance is not stored.
            var _ = new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);

            txtPassword.Password = connection.Credentials.Password;
            lblPasswordAgoValue.Text = Connection.PasswordAgoLabel;
            // Visibility is set once, from the loaded password; later edits do not change it.
            lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(txtPassword.Password);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // For any other credential type, the save succeeds without writing anything.
            if (connectionToSave.Credentials.CredentialType != CredentialResolverConnectionType.Secret)
                return true;

            connectionToSave.Credentials.Password = txtPassword.Password;
            return true;
        }
    }
}
