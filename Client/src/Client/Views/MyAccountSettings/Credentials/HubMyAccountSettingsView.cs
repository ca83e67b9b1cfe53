/*
 * Edits a single required username kept in the HubUsername setting. CanSaveFromControls trims the
 * entry and refuses an empty result with a validation message; the load, save and clear overrides
 * then copy the entry to and from the settings object. The save location is written separately on
 * the global user settings.
 */
using Client.Helpers;
using Client.Views.MyAccountSettings.General;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class HubMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Gtk.Builder.Object] private readonly Gtk.Entry txtUsername;

        public HubMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// Autoconnect binds txtUsername before SetControlStates runs.
        /// </summary>
        private HubMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(HubMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.SetControlStates();
        }

        public override bool CanSaveFromControls()
        {
            // The trimmed text is written back into the entry, so what SaveSettings later reads is
            // the trimmed value; a name of only spaces becomes empty and fails below.
            this.txtUsername.Text = this.txtUsername.Text.Trim();

            if (string.IsNullOrEmpty(this.txtUsername.Text))
            {
                // The message is shown against the entry and false stops the save.
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
                return false;
            }

            return true;
        }

        public override void ClearCredentials()
        {
            this.txtUsername.Text = string.Empty;
        }

        protected override void ClearSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.HubUsername = string.Empty;
        }

        protected override void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            this.txtUsername.Text = userSettings.HubUsername;
        }

        protected override void SaveSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            // Stored exactly as the entry holds it; trimming happens only in CanSaveFromControls.
            userSettings.HubUsername = this.txtUsername.Text;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // The save location goes on the global user settings, not the object passed to
            // SaveSettings.
            DataSourceManager.UserSettings.HubSaveLocation = saveLocation;
        }
    }
}
