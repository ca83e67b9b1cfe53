/*
 * Binds a username entry and a Windows-authentication check button to the DPSUsername and
 * DPSUseWindowsAuthentication settings. The load, save and clear overrides copy values between the
 * settings object they receive and the two controls, and the save location is kept on the global
 * user settings. Toggling the check button re-runs SetControlStates, which greys out the username
 * while Windows authentication is on.
 */
using Client.Helpers;
using Client.Views.MyAccountSettings.General;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class DPSMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Gtk.Builder.Object] private readonly Gtk.Entry txtUsername;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkUseWindowsAuthentication;

        public DPSMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// Autoconnect fills the builder-bound fields, so it has to come before SetControlStates
        /// reads them.
        /// </summary>
        private DPSMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(DPSMyAccountSettingsView)))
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

            // The entry is disabled, not cleared, so its text survives until SaveSettings decides
            // what to store.
            txtUsername.Sensitive = !chkUseWindowsAuthentication.Active;
        }

        protected override void ClearSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.DPSUsername = string.Empty;
            userSettings.DPSUseWindowsAuthentication = false;
        }

        protected override void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            this.txtUsername.Text = userSettings.DPSUsername;
            this.chkUseWindowsAuthentication.Active = userSettings.DPSUseWindowsAuthentication;
        }

        protected override void SaveSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            // Example: check button on with "admin" typed stores an empty username; check button
            // off stores "admin".
            userSettings.DPSUsername = this.chkUseWindowsAuthentication.Active ? string.Empty : this.txtUsername.Text;
            userSettings.DPSUseWindowsAuthentication = this.chkUseWindowsAuthentication.Active;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // The save location lives on the global user settings, not on the object handed to
            // SaveSettings.
            DataSourceManager.UserSettings.DPSSaveLocation = saveLocation;
        }

        /// <summary>
        /// Re-running the full SetControlStates, base included, keeps the entry's sensitivity in
        /// step with the check button.
        /// </summary>
        private void OnUseWindowsAuthenticationToggle(object sender, EventArgs e)
        {
            this.SetControlStates();
        }
    }
}
