/*
 * Binds a username entry and a Windows-authentication check button to the DPSPam fields of the
 * data source user settings. The load, save and clear overrides copy values between a settings
 * object handed in and these two controls, while the save location is written on the global
 * DataSourceManager.UserSettings. Ticking the check button greys out the username entry, and
 * saving then stores an empty username, so the stored name and the Windows-authentication flag
 * never both apply.
 */
using Client.Helpers;
using Client.Views.MyAccountSettings.General;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class BRAROVANPamMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkUseWindowsAuthentication;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtUsername;

        public BRAROVANPamMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) :
            this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// Autoconnect must run before SetControlStates, because the [Gtk.Builder.Object] fields
        /// stay null until it fills them; the root widget is looked up under the class name.
        /// </summary>
        private BRAROVANPamMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(BRAROVANPamMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.SetControlStates();
        }

        public override void ClearCredentials()
        {
            txtUsername.Text = string.Empty;
            chkUseWindowsAuthentication.Active = false;
        }

        public override void SetControlStates()
        {
            base.SetControlStates();

            // With Windows authentication on, the username is unused, so the entry is only made
            // insensitive; its text is kept until saving.
            this.txtUsername.Sensitive = !this.chkUseWindowsAuthentication.Active;
        }

        protected override void ClearSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.DPSPamUsername = String.Empty;
            userSettings.DPSPamUseWindowsAuthentication = false;
        }

        protected override void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            this.txtUsername.Text = userSettings.DPSPamUsername;
            this.chkUseWindowsAuthentication.Active = userSettings.DPSPamUseWindowsAuthentication;
        }

        protected override void SaveSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            // Example: check button on and entry "admin" stores an empty username, so no stale
            // name is kept alongside Windows authentication.
            userSettings.DPSPamUsername = this.chkUseWindowsAuthentication.Active ? string.Empty : this.txtUsername.Text;
            userSettings.DPSPamUseWindowsAuthentication = this.chkUseWindowsAuthentication.Active;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // Only the save location is handled here, and it goes on the global user settings
            // rather than on the object passed to the other overrides.
            DataSourceManager.UserSettings.DPSPamSaveLocation = saveLocation;
        }
        
        /// <summary>
        /// Reached through the signal wiring that Autoconnect sets up from the builder file; it
        /// applies only the sensitivity rule and does not call SetControlStates or its base.
        /// </summary>
        private void OnUseWindowsAuthenticationToggle(object sender, EventArgs args)
        {
            this.txtUsername.Sensitive = !this.chkUseWindowsAuthentication.Active;
        }
    }
}
