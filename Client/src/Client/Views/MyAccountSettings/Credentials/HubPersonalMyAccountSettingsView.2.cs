/*
 * Shows a single username entry for the personal hub account and copies it to and from
 * HubPersonalUsername on the user settings object passed to each override. The save location is
 * stored on the shared DataSourceManager.UserSettings, not on that object. The constructor loads
 * "MainWidget" from the builder and calls Autoconnect before Translate and SetControlStates,
 * because txtUsername is only bound once Autoconnect has run.
 */
using System;
using Client.Helpers;
using Client.Services;
using Client.Utility.FontAwesome;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Gtk;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class HubPersonalMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Builder.Object] private readonly Entry txtUsername;

        public HubPersonalMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private HubPersonalMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.SetControlStates();
        }

        /// <summary>
        /// Clears only the on-screen entry. ClearSettings blanks the stored username instead.
        /// </summary>
        public override void ClearCredentials()
        {
            this.txtUsername.Text = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.HubPersonalUsername = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.txtUsername.Text = userSettings.HubPersonalUsername;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.HubPersonalUsername = this.txtUsername.Text;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.HubPersonalSaveLocation = saveLocation;
        }
    }
}
