/*
 * An editor view for API-key credential connections. The constructor wraps the key widget in a
 * PasswordEntry, links the strength meter to it, and fills the API ID, key, URL and tenant ID
 * fields from the connection. SaveInConnection copies the four values back onto a given
 * connection. SetControlStates disables the key field when the data source disables shared
 * passwords. ShowPasswordGenerator writes a non-empty generated password into the key field.
 */
using System;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Utils;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Business = Daldevel.RemoteDesktopManager.Business;


namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(ApiKeyCredentialResolverConnectionTypeDescriptor))]
    public class ApiKeyCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Not builder-bound: it is created in the constructor from the raw widget, so it is null
        /// until then.
        /// </summary>
        private readonly PasswordEntry txtApiKey;

        [Builder.Object] private readonly Entry txtApiID = default;
        [Builder.Object] private readonly Entry txtUrl = default;
        [Builder.Object] private readonly Entry txtTenantID = default;
        [Builder.Object] private readonly Button butRevealPassword = default;
        [Builder.Object] private readonly Button butGeneratePassword = default;
        /// <summary>
        /// Gets its PasswordEntry in the constructor, after txtApiKey exists.
        /// </summary>
        [Builder.Object] private readonly PasswordStrength txtPasswordStrength = default;

        public ApiKeyCredentialSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode) 
            : base(engine, connection, connectionEditMode) 
        {
            // The key entry wraps the raw widget together with its reveal button.
            this.txtApiKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtApiKey"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butRevealPassword")) ) {TouchConnection = Connection};
            // The strength meter follows the key entry.
            this.txtPasswordStrength.PasswordEntry = this.txtApiKey;

            // Loads from the view's own Connection, while saving writes to whichever connection is
            // passed in.
            this.txtApiID.Text = Connection.Credentials.APIID;
            this.txtApiKey.Password = Connection.Credentials.APIKey;
            this.txtUrl.Text = Connection.Credentials.APIUrl;
            this.txtTenantID.Text = Connection.Credentials.TenantID;
            // Must follow the creation of txtApiKey, since it sets that entry's sensitivity.
            SetControlStates();
        }

        /// <summary>
        /// Always succeeds, because no field is validated here.
        /// </summary>
        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // The target is connectionToSave, so the view's own Connection stays unchanged unless
            // it is the one passed in.
            connectionToSave.Credentials.APIID = this.txtApiID.Text;
            connectionToSave.Credentials.APIKey = this.txtApiKey.Password;
            connectionToSave.Credentials.APIUrl = this.txtUrl.Text;
            connectionToSave.Credentials.TenantID = this.txtTenantID.Text;
            return true;
        }

        private void SetControlStates()
        {
            // The key field is disabled while the data source disables shared passwords. This
            // state is only set in the constructor.
            this.txtApiKey.Sensitive = !ConnectionManager.DataSourceSettings.DisableSharedPassword;
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            // The complexity rules come from the connection's PasswordComplexityId, resolved
            // through the engine.
            string newPassword = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            // An empty generator result keeps the current key.
            this.txtApiKey.Password = !string.IsNullOrEmpty(newPassword) ? newPassword : this.txtApiKey.Password;
        }
    }
}
