/*
 * Edits a username, domain and password plus a keep-in-memory option, moving them between the
 * controls and DataSourceUserSettings through the base class's load and save flow. OnKeepInMemory
 * and OnClear are private and not referenced in this file, so they are bound as signal handlers
 * from the builder layout by Autoconnect. Both handlers route through SetControlStates, which
 * recomputes which controls are enabled or visible from the check box, the reveal policy and the
 * in-memory store.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

// ReSharper disable once CheckNamespace
namespace Client.Views.MyAccountSettings.Credentials
{
    public class BeyondTrustPasswordSafeMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [UI]
        private readonly Entry? txtUsername = null;

        [UI]
        private readonly Entry? txtDomain = null;
        
        private readonly PasswordEntry txtPassword;
        
        [UI]
        private readonly CheckButton? chkKeepInMemory = null;

        [UI]
        private readonly LinkButton? butClear = null;
        
        private readonly PasswordVisibilityButton butPasswordVisibility;

        public BeyondTrustPasswordSafeMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private BeyondTrustPasswordSafeMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("BeyondTrustPasswordSafeMyAccountSettingsView"))
        {
            builder.Autoconnect(this);

            this.Translate();

            // The reveal button is always passed to PasswordEntry. Whether it is shown under
            // policy is decided later, in SetControlStates.
            butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility);
            
            SetControlStates();
        }

        /// <summary>
        /// The base call raises ControlStatesChanged before the local states are updated. While
        /// keep-in-memory is checked, the password box and its reveal button are disabled. The
        /// clear link is visible only while an in-memory value exists under the same identifier
        /// that OnClear removes.
        /// </summary>
        public override void SetControlStates()
        {
            base.SetControlStates();

            txtPassword.Sensitive = !chkKeepInMemory!.Active;
            butPasswordVisibility.Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings;
            butPasswordVisibility.Sensitive = !chkKeepInMemory!.Active;

            butClear!.Visible = InMemoryFieldManager.InMemoryFieldExists("6DD17193-A122-43C3-A5A8-69962B3893BE");
        }

        /// <summary>
        /// All three fields empty is valid. Otherwise only the username is required. A domain
        /// without a username fails, while a username with an empty password and domain passes. The
        /// message here is shown without pointing at a specific control.
        /// </summary>
        public override bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtUsername!.Text) && string.IsNullOrEmpty(txtDomain!.Text) && string.IsNullOrEmpty(txtPassword.Password))
            {
                return true;
            }

            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            return true;
        }

        public override void ClearCredentials()
        {
            txtUsername!.Text = string.Empty;
            txtDomain!.Text = string.Empty;
            txtPassword.Password = string.Empty;
            chkKeepInMemory!.Active = false;
        }

        /// <summary>
        /// Resets all four values, including the keep-in-memory flag, so the store that is not the
        /// chosen save location keeps none of them.
        /// </summary>
        protected override void ClearSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.BeyondTrustPasswordSafeUsername = string.Empty;
            userSettings.BeyondTrustPasswordSafeDomain = string.Empty;
            userSettings.BeyondTrustPasswordSafePassword = string.Empty;
            userSettings.BeyondTrustPasswordSafeKeepPasswordInMemory = false;
        }

        protected override void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            txtUsername!.Text = userSettings.BeyondTrustPasswordSafeUsername;
            txtDomain!.Text = userSettings.BeyondTrustPasswordSafeDomain;
            txtPassword.Password = userSettings.BeyondTrustPasswordSafePassword;
            chkKeepInMemory!.Active = userSettings.BeyondTrustPasswordSafeKeepPasswordInMemory;
        }

        protected override void SaveSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.BeyondTrustPasswordSafeUsername = txtUsername!.Text;
            userSettings.BeyondTrustPasswordSafeDomain = txtDomain!.Text;
            userSettings.BeyondTrustPasswordSafePassword = txtPassword.Password;
            userSettings.BeyondTrustPasswordSafeKeepPasswordInMemory = chkKeepInMemory!.Active;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings!.BeyondTrustPasswordSafeSaveLocation = saveLocation;
        }

        private void OnKeepInMemory(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Removes the stored in-memory value, then re-runs SetControlStates so the clear link
        /// hides once InMemoryFieldExists no longer finds it.
        /// </summary>
        private void OnClear(object sender, EventArgs args)
        {
            InMemoryFieldManager.ClearInMemoryField("6DD17193-A122-43C3-A5A8-69962B3893BE");
            SetControlStates();
        }
    }
}
