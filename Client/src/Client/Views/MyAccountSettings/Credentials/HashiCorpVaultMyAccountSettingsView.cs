/*
 * Lets the user pick an authentication method from a combo box and enter either a token or a
 * username, password and mount path, then copies those values into the user-settings object. The
 * method read from the list store behind the combo box decides which controls SetControlStates
 * shows, which values SaveSettings keeps, and whether CanSaveFromControls checks the username and
 * password. Changing the selection re-runs SetControlStates so visibility follows the combo box.
 * The password and token entries are PasswordEntry wrappers built in the constructor from raw
 * builder objects, each paired with its reveal button.
 */
using Client.Helpers;
using Client.Views.Controls;
using Client.Views.MyAccountSettings.General;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class HashiCorpVaultMyAccountSettingsView : BaseMyAccountSettingsView
    {
        /// <summary>
        /// Index of the list-store column holding the method's enum value;
        /// CurrentAuthenticationMethod reads each row by this column.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        [Gtk.Builder.Object] private readonly Gtk.Label lblAuthenticationMethod;
        [Gtk.Builder.Object] private readonly Gtk.Label lblToken;
        [Gtk.Builder.Object] private readonly Gtk.Label lblUsername;
        [Gtk.Builder.Object] private readonly Gtk.Label lblPassword;
        [Gtk.Builder.Object] private readonly Gtk.Label lblMountPath;
        [Gtk.Builder.Object] private readonly Gtk.Button butRevealToken;
        [Gtk.Builder.Object] private readonly Gtk.Button butRevealPassword;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtUsername;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtMountPath;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbAuthenticationMethod;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeAuthenticationMethod;
        /// <summary>
        /// Not builder-bound: these wrap raw builder objects and are created in the constructor
        /// after Autoconnect.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtToken;

        public HashiCorpVaultMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) :
            this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private HashiCorpVaultMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(HashiCorpVaultMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The wrappers are built after Autoconnect, and SetControlStates runs last because it
            // sets txtToken and txtPassword visibility, which would fail while they are still
            // null.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butRevealPassword))));
            txtToken = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtToken)), new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butRevealToken))));
            this.SetControlStates();
        }

        private HashiCorpVaultAuthenticationMethod CurrentAuthenticationMethod
        {
            get
            {
                // With no active row the method counts as NotSet, so an empty selection behaves
                // like token mode.
                if (!this.cbAuthenticationMethod.GetActiveIter(out var iter))
                {
                    return HashiCorpVaultAuthenticationMethod.NotSet;
                }

                // The row's stored object is cast straight to the enum, so the column must hold
                // values of that enum type.
                return (HashiCorpVaultAuthenticationMethod)this.storeAuthenticationMethod.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        public override bool CanSaveFromControls()
        {
            bool areCredentialsVisible = this.IsCredentialsVisible();

            // No check runs when the method does not use a username and password, or when both are
            // blank, so saving with no credentials is allowed. Example: UserPass with a username
            // and an empty password stops at the password check; both blank passes.
            if (!areCredentialsVisible || (string.IsNullOrEmpty(this.txtUsername.Text) && string.IsNullOrEmpty(this.txtPassword.Password)))
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.txtUsername.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, this.txtPassword);
                return false;
            }

            return true;
        }

        public override void ClearCredentials()
        {
            this.txtUsername.Text = string.Empty;
            this.txtPassword.Password = string.Empty;
            this.txtToken.Password = string.Empty;
            this.txtMountPath.Text = string.Empty;
        }

        public override void SetControlStates()
        {
            // NotSet means token mode: only the token row shows, and any other method shows
            // username, password and mount path instead.
            bool isNotSet = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.NotSet;

            this.lblToken.Visible = isNotSet;
            this.txtToken.Visible = isNotSet;
            // A reveal button also stays hidden whenever policy disables revealing passwords in
            // account settings.
            this.butRevealToken.Visible = isNotSet && !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings;
            this.lblUsername.Visible = !isNotSet;
            this.lblPassword.Visible = !isNotSet;
            this.txtUsername.Visible = !isNotSet;
            this.txtPassword.Visible = !isNotSet;
            this.txtMountPath.Visible = !isNotSet;
            this.lblMountPath.Visible = !isNotSet;
            this.butRevealPassword.Visible = !isNotSet && !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings;
        }

        protected override void ClearSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.HashiCorpVaultAuthenticationMethod = HashiCorpVaultAuthenticationMethod.NotSet;
            userSettings.HashiCorpVaultUsername = string.Empty;
            userSettings.HashiCorpVaultPassword = string.Empty;
            userSettings.HashiCorpVaultToken = string.Empty;
            userSettings.HashiCorpVaultMountPoint = string.Empty;
        }

        protected override void SaveSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            // Values of the mode not in use are stored as empty, so switching methods leaves no
            // secrets from the other mode. Example: NotSet with a token typed keeps the token and
            // blanks username, password and mount point; UserPass does the reverse.
            bool isNotSet = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.NotSet;
            userSettings.HashiCorpVaultAuthenticationMethod = this.CurrentAuthenticationMethod;
            userSettings.HashiCorpVaultUsername = isNotSet ? string.Empty : this.txtUsername.Text;
            userSettings.HashiCorpVaultPassword = isNotSet ? string.Empty : this.txtPassword.Password;
            userSettings.HashiCorpVaultMountPoint = isNotSet ? string.Empty : this.txtMountPath.Text;
            userSettings.HashiCorpVaultToken = isNotSet ? this.txtToken.Password : string.Empty;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // The save location is written on the global user settings rather than the object
            // passed to SaveSettings.
            DataSourceManager.UserSettings.HashiCorpVaultSaveLocation = saveLocation;
        }

        /// <summary>
        /// Only AppId, UserPass and AppRole return true; NotSet and every other value return false,
        /// so CanSaveFromControls skips the credential checks for them.
        /// </summary>
        private bool IsCredentialsVisible()
        {
            switch (this.CurrentAuthenticationMethod)
            {
                case HashiCorpVaultAuthenticationMethod.AppId:
                case HashiCorpVaultAuthenticationMethod.UserPass:
                case HashiCorpVaultAuthenticationMethod.AppRole:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Selection-change handler wired by Autoconnect; it re-applies the visibility rules for
        /// the newly chosen method.
        /// </summary>
        private void OnAuthenticationMethodChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
