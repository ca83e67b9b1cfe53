/*
 * Edits a single username kept in the HubPersonalUsername setting. The load, save and clear
 * overrides copy that one value between the entry and the settings object they receive, and the
 * save location is written on the global user settings.
 */
using Client.Helpers;
using Client.Views.Controls;
using Client.Views.MyAccountSettings.General;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class HubPersonalMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Gtk.Builder.Object] private readonly Gtk.Entry txtUsername;

        public HubPersonalMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private HubPersonalMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(HubPersonalMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // SetControlStates is the base implementation here, since this class adds no control
            // rules of its own.
            this.SetControlStates();
        }

        public override void ClearCredentials()
        {
            this.txtUsername.Text = string.Empty;
        }

        protected override void ClearSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.HubPersonalUsername = string.Empty;
        }

        protected override void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            this.txtUsername.Text = userSettings.HubPersonalUsername;
        }

        protected override void SaveSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            // Stored as typed, with no trimming or emptiness check in this class.
            userSettings.HubPersonalUsername = this.txtUsername.Text;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // Written on the global user settings rather than on the object passed to
            // SaveSettings.
            DataSourceManager.UserSettings.HubPersonalSaveLocation = saveLocation;
        }
    }
}
