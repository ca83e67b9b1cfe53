/*
 * Edits the general settings of a root connection. The constructor wraps the password widgets,
 * subscribes to credential source changes, and then loads the connection's name, user, password,
 * domain and credential settings into the controls. SaveInConnection first lets the base class
 * save. It then forces the root type and an empty group, saves the credential settings, and copies
 * the user, password and domain, clearing them when the default credential frame is hidden.
 */
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;

namespace Client.Views.Connections.RootSettings
{
    public class RootGeneralSettingsView : BaseGeneralSettingsView
    {
        #region Properties

        public override bool SupportEditName => false;

        #endregion

        #region Fields

        [Builder.Object] readonly Frame frameDefault = null;
        [Builder.Object] readonly Entry txtDomain = null;
        [Builder.Object] readonly Entry txtUsername = null;
        [Builder.Object] readonly CredentialSettingsView frameCredentialSettings = null;
        [Builder.Object] readonly PasswordStrength txtPasswordStrength = null;
        /// <summary>
        /// Built in the constructor rather than bound by the builder, so that it wraps the raw
        /// txtPassword widget together with its show-password button.
        /// </summary>
        readonly PasswordEntry txtPassword = default;

        #endregion


        #region Constructors

        public RootGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, bool isNew) :
            base(engine, connection, connectionEditMode)
        {
            //password component to benefit from security features
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), (Button)new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowPassword")));

            //simple password strength indicator
            txtPasswordStrength.PasswordEntry = txtPassword;

            frameCredentialSettings.CredentialSourceChanged += OnCredentialModeChanged;
            frameCredentialSettings.AlignTo(bpe);

            LoadSettings();
        }

        #endregion


        #region Base Overrides
        
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (base.SaveInConnection(connectionToSave) == false)
                return false;

            // A root connection is always stored with no group and with the Root type, whatever
            // the base class wrote.
            connectionToSave.Group = string.Empty;
            connectionToSave.ConnectionType = ConnectionType.Root;

            frameCredentialSettings.Save(connectionToSave);

            // When the credential source is not Default, the frame is hidden. All three fields are
            // blanked first, so the saved user, password and domain end up empty.
            if (!frameDefault.Visible)
            {
                txtPassword.Password = txtDomain.Text = txtUsername.Text = string.Empty;
            }

            connectionToSave.Root.UserName = txtUsername.Text;
            connectionToSave.Root.Password = txtPassword.Password;
            connectionToSave.HostDomain = txtDomain.Text;

            return true;
        }
        #endregion

        #region Private Methods

        private void LoadSettings()
        {
            // Template mode shows the template name. An empty name, or the default root name
            // compared ignoring case, is shown as an empty string; any other name is shown as is.
            if (ConnectionEditMode == ConnectionEditMode.Template)
            {
                bpd.Text = Connection.TemplateName;
            }
            else if (string.IsNullOrEmpty(Connection.Name) || string.Equals(Connection.Name, RootConnectionManager.DEFAULT_ROOT_NAME, System.StringComparison.OrdinalIgnoreCase))
            {
                bpd.Text = string.Empty;
            }
            else
            {
                bpd.Text = Connection.Name;
            }

            txtUsername.Text = Connection.Root.UserName;
            txtPassword.Password = Connection.Root.Password;
            txtDomain.Text = Connection.Root.Domain;

            frameCredentialSettings.Load(Engine, Connection);
        }

        #endregion

        #region Events

        /// <summary>
        /// The user, password and domain frame is shown only while the credential source is
        /// Default. SaveInConnection reads this visibility to decide whether to blank those fields.
        /// </summary>
        private void OnCredentialModeChanged(object sender, System.EventArgs args)
        {
            frameDefault.Visible = frameCredentialSettings.CredentialSourceMode == CredentialSourceMode.Default;
        }

        /// <summary>
        /// Keeps the current password when the generator returns null or an empty string.
        /// </summary>
        private void ShowPasswordGenerator(object sender, System.EventArgs args)
        {
            var result = UIManager.ShowPasswordGenerator(this.Engine, true);
            txtPassword.Password = !string.IsNullOrEmpty(result) ? result : txtPassword.Password;
        }

        #endregion
    }
}
