/*
 * Keeps a single TeamPass API key and moves it between a password entry and the data source user
 * settings. The entry and its reveal button are wrapped by hand from builder objects after
 * Autoconnect, since neither is a Builder.Object field.
 */
using System.Windows.Forms;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Application = Daldevel.RemoteDesktopManager.Kernel.Application;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class TeamPassMyAccountSettingsView : BaseMyAccountSettingsView
    {
        private readonly PasswordEntry txtKey;

        public TeamPassMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private TeamPassMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(TeamPassMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            var butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
            };
            // The reveal button reaches the entry only when policy leaves it visible; otherwise
            // the entry is built with no button.
            txtKey = new PasswordEntry(builder.GetRawOwnedObject("txtKey"), butPasswordVisibility.Visible ? butPasswordVisibility : null);

            SetControlStates();
        }

        /// <summary>
        /// Only the control is emptied here; the stored key is cleared by ClearSettings.
        /// </summary>
        public override void ClearCredentials()
        {
            txtKey.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.TeamPassApiKey = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtKey.Password = userSettings.TeamPassApiKey;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.TeamPassApiKey = txtKey.Password;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // The save location goes to the global DataSourceManager user settings rather than to
            // the settings object handled by the other overrides.
            DataSourceManager.UserSettings.TeamPassSaveLocation = saveLocation;
        }
    }
}
