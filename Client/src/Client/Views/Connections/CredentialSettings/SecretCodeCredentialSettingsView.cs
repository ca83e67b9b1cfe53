/*
 * Provides the GTK editor panel for connections whose credentials use the secret-code resolver
 * type. The constructor wraps builder-owned widgets in a PasswordEntry with its button box, links
 * the strength meter to that entry, loads the stored password and shows the password-age label.
 * SaveInConnection later copies the entry's text back into the credentials, but only for the
 * SecretCode type.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Client.Services;
using Client.Helpers;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(SecretCodeCredentialResolverConnectionTypeDescriptor))]
    public partial class SecretCodeCredentialSettingsView : BaseConnectionSettingsView
    {
        [UI] private readonly Label lblPasswordAgoValue;
        [UI] private readonly PasswordStrength txtPasswordStrength;
        /// <summary>
        /// Not marked [UI]; the constructor builds it from the raw txtPassword and
        /// boxPasswordButtons builder objects.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        public SecretCodeCredentialSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode, BuilderHelper.GetSourceFile())
        {
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordbuttonBox(this.Builder.GetRawOwnedObject("boxPasswordButtons"), true, true, true))
            {
                // Gives the entry the connection being edited.
                TouchConnection = connection
            };
            this.txtPasswordStrength.PasswordEntry = this.txtPassword;
            this.txtPassword.Password = connection.Credentials.Password;

            this.lblPasswordAgoValue.Text = Connection.PasswordAgoLabel;
            // The age label shows only when a password exists.
            this.lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(this.txtPassword.Password);
        }

        /// <summary>
        /// Always returns true, on both the skip path and the write path.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Returns true without writing when another credential type is active, so this panel
            // never puts its value into the Password field for that type.
            if (connectionToSave.Credentials.CredentialType != CredentialResolverConnectionType.SecretCode)
                return true;
            
            // Copies whatever the entry holds over the stored password, including an empty value.
            connectionToSave.Credentials.Password = this.txtPassword.Password;
            return true;
        }
    }
}
