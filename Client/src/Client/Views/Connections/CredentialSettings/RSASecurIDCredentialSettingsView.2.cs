/*
 * Edits a connection's RSA SecurID credentials: a username, a PIN and an option to use the user's
 * own account settings instead. The constructor wraps the builder's PIN entry and reveal button,
 * then loads the stored values. SaveInConnection validates the username unless own account
 * settings are used, then writes the values back. Username and PIN are stored empty when that
 * option is on.
 */
using System;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;


namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.RSASecurIDCredentialResolverConnectionTypeDescriptor))]
    public class RSASecurIDCredentialSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly Button butRevealPIN;

        private readonly PasswordEntry txtPIN;

        public RSASecurIDCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPIN"));
            this.txtPIN = new PasswordEntry(Builder.GetRawOwnedObject("txtPIN"), this.butRevealPIN) { TouchConnection = Connection };
            LoadSettings();
        }

        private void LoadSettings()
        {
            // If policy disables own account settings, the box loads unchecked even when the
            // stored flag is true, and the next save stores false.
            this.chkUseMyAccountSettings.Active = Connection.Credentials.RSASecurIDUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            this.txtUsername.Text = Connection.Credentials.RSASecurIDUsername;
            this.txtPIN.Password = Connection.Credentials.RSASecurIDPin;
        }

        /// <summary>
        /// A username is required only when own account settings are off. The failure message is
        /// tied to the username entry.
        /// </summary>
        private bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(this.txtUsername.Text) && !chkUseMyAccountSettings.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The check box is hidden when policy disables it. The username is editable only outside
        /// view mode with the option off. The PIN is also locked when the data source disables
        /// shared passwords.
        /// </summary>
        private void SetControlState()
        {
            chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            txtUsername.Sensitive = !IsViewMode && !chkUseMyAccountSettings.Active;
            txtPIN.Sensitive = !IsViewMode && !chkUseMyAccountSettings.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!this.CanSaveFromControls())
                return false;

            connectionToSave.Credentials.RSASecurIDUseMyAccountSettings = this.chkUseMyAccountSettings.Active;
            // Example: option checked and username typed, the stored username is empty.
            connectionToSave.Credentials.RSASecurIDUsername = this.chkUseMyAccountSettings.Active ? string.Empty : this.txtUsername.Text;
            connectionToSave.Credentials.RSASecurIDPin = this.chkUseMyAccountSettings.Active ? string.Empty : this.txtPIN.Password;

            return true;
        }


        #region Events

        private void OnUseMyAccountSettingsChecked(object sender, EventArgs args)
        {
            this.SetControlState();
        }
        #endregion
    }
}
