/*
 * Edits the user name, PIN and use-my-account flag of a credential entry and stores them in
 * Connection.Credentials. A policy can disable My Account settings: loading then forces the
 * checkbox off, and SetControlState hides it. When the checkbox is on, saving skips the user name
 * check and writes an empty user name and PIN.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(RSASecurIDCredentialResolverConnectionTypeDescriptor))]
    public partial class RSASecurIDCredentialSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly Button butRevealPIN;
        /// <summary>
        /// Wraps the builder's raw PIN entry together with butRevealPIN. TouchConnection is set to
        /// the edited connection.
        /// </summary>
        private readonly Client.Views.Controls.PasswordEntry txtPIN;

        public RSASecurIDCredentialSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode, CurrentPath)
        {
            new Controls.PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butRevealPIN"));
            this.txtPIN = new Controls.PasswordEntry(this.Builder.GetRawOwnedObject("txtPIN"), this.butRevealPIN)
            {
                TouchConnection = connection
            };

            this.LoadSettings();
        }

        private void LoadSettings()
        {
            // The checkbox starts checked only when the stored flag is set and the policy allows
            // My Account settings.
            chkUseMyAccountSettings.Active = Connection.Credentials.RSASecurIDUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            this.txtUsername.Text = Connection.Credentials.RSASecurIDUsername;
            this.txtPIN.Password = Connection.Credentials.RSASecurIDPin;
        }

        private bool CanSaveFromControls()
        {
            // A user name is required only when account settings are not used. The error is tied
            // to the user name field.
            if (string.IsNullOrEmpty(this.txtUsername.Text) && !chkUseMyAccountSettings.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called from the checkbox handler. The PIN entry is also disabled when the data source
        /// disables shared passwords, and both entries are disabled in view mode.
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

            connectionToSave.Credentials.RSASecurIDUseMyAccountSettings = chkUseMyAccountSettings.Active;
            // The user name and PIN are saved as empty strings whenever account settings are used,
            // even if the fields still hold text.
            connectionToSave.Credentials.RSASecurIDUsername = !chkUseMyAccountSettings.Active ? this.txtUsername.Text : string.Empty;
            connectionToSave.Credentials.RSASecurIDPin = !chkUseMyAccountSettings.Active ? this.txtPIN.Password : string.Empty;

            return true;
        }

        private void OnUseMyAccountSettingsChecked(object sender, System.EventArgs args)
        {
            SetControlState();
        }
    }
}
