/*
 * Edits a single API key kept in user settings, shown in a PasswordEntry whose reveal button
 * appears only when policy allows. The key moves one to one between the entry and TeamPassApiKey
 * in LoadSettings and SaveSettings. ClearCredentials empties the entry, and ClearSettings empties
 * the stored key.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class TeamPassMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region Controls

        /// <summary>
        /// Not an [Object] field; the constructor creates it around the builder's raw txtKey widget
        /// after Autoconnect.
        /// </summary>
        private readonly PasswordEntry txtKey;

        #endregion

        #region Constructors

        public TeamPassMyAccountSettingsView(ConnectionEngine engine)
            : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private TeamPassMyAccountSettingsView(ConnectionEngine engine, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(TeamPassMyAccountSettingsView)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Hidden when policy disables revealing, and in that case the entry receives null and
            // no reveal button.
            PasswordVisibilityButton visibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings,
            };

            this.txtKey = new PasswordEntry(builder.GetRawOwnedObject("txtKey"),
                visibilityButton.Visible ? visibilityButton : null);

            // Runs after txtKey is assigned.
            this.SetControlStates();
        }
        #endregion

        #region Methods
        public override void ClearCredentials()
        {
            this.txtKey.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.TeamPassApiKey = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.txtKey.Password = userSettings.TeamPassApiKey;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.TeamPassApiKey = this.txtKey.Password;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // Records only where these settings are to be saved.
            DataSourceManager.UserSettings.TeamPassSaveLocation = saveLocation;
        }
        #endregion
    }
}
