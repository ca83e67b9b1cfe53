using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Action = System.Action;

namespace Client.Views.MyAccountSettings
{
    /// <summary>
    /// A base implementation that should be extended by all controls used to modify the Account Settings.
    /// </summary>
    public abstract class BaseMyAccountSettingsView : Container
    {
        protected BaseMyAccountSettingsView(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// A null engine falls back to the current UI engine; the handle-only constructor leaves
        /// Engine unset until LoadDataInControls assigns it.
        /// </summary>
        protected BaseMyAccountSettingsView(ConnectionEngine? engine, nint handle) : base(handle)
        {
            Engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
        }

        public Action? ControlStatesChanged;

        public CredentialsConnection? CredentialsConnection;

        /// <summary>
        /// Wether the view supports the clear "action".
        /// </summary>
        public virtual bool SupportClear => true;

        /// <summary>
        /// Wether the view supports the confirm "action".
        /// </summary>
        public virtual bool SupportConfirm => true;
        
        /// <summary>
        /// Wether the view supports the option to save the activated password setting in the Database.
        /// </summary>
        public virtual bool SupportSaveInDatabase => true;

        protected ConnectionEngine Engine;

        /// <summary>
        /// Wether the data fields are filled with valid input.
        /// </summary>
        public virtual bool CanSaveFromControls()
        {
            return true;
        }

        /// <summary>
        /// Clear the user's personal credentials that are present in the current UI.
        /// </summary>
        public virtual void ClearCredentials()
        {
        }

        /// <summary>
        /// Load credentials and preferences into the current UI.
        /// </summary>
        /// <param name="saveLocation">The location where to load the user's personal credentials from.</param>
        public void LoadDataInControls(MyAccountSettingsSaveLocation saveLocation, ConnectionEngine engine)
        {
            DataSourceUserSettings? userSettings = MyAccountSettingsManager.GetUserSettings(saveLocation, engine);

            // When no settings exist for the location, both the controls and Engine are left
            // untouched.
            if (userSettings == null)
            {
                return;
            }

            this.Engine = engine;

            LoadSettings(userSettings);
        }

        /// <summary>
        /// Save credentials and preferences from the current UI.
        /// </summary>
        /// <param name="saveLocation">The location where to save the user's personal credentials.</param>
        public void SaveDataFromControls(MyAccountSettingsSaveLocation saveLocation)
        {
            SaveSettingsGeneral(saveLocation);

            // Credentials are kept in only one place: saving to one location clears the copy in
            // the other, local settings versus the data source's user settings.
            if (MyAccountSettingsManager.GetSaveLocation(saveLocation, null) == MyAccountSettingsSaveLocation.Database)
            {
                // In database mode, the values are written to LocalUserSettings and the data
                // source copy is cleared, the reverse of the naming. Keep this order when adding
                // new panels.
                ClearSettings(Engine.DataSource.Context.UserSettings);

                if (MyAccountSettingsManager.LocalUserSettings != null)
                {
                    SaveSettings(MyAccountSettingsManager.LocalUserSettings);
                }

                return;
            }

            if (MyAccountSettingsManager.LocalUserSettings != null)
            {
                ClearSettings(MyAccountSettingsManager.LocalUserSettings);
            }

            // This path is used for every location other than Database.
            SaveSettings(Engine.DataSource.Context.UserSettings);
        }

        /// <summary>
        /// Set the necessary fields to hidden, disabled or even required (if needed).
        /// </summary>
        public virtual void SetControlStates()
        {
            ControlStatesChanged?.Invoke();
        }

        /// <summary>
        /// Clear all the values within the settings
        /// </summary>
        protected virtual void ClearSettings(DataSourceUserSettings userSettings)
        {
        }

        /// <summary>
        /// Load the proper controls with the user's personal settings.
        /// </summary>
        protected virtual void LoadSettings(DataSourceUserSettings userSettings)
        {
        }

        /// <summary>
        /// Save the controls' text into the User Settings's object.
        /// </summary>
        /// <param name="userSettings">The User Settings that will receive the credentials.</param>
        /// <see cref="DataSourceUserSettings"/>
        protected virtual void SaveSettings(DataSourceUserSettings userSettings)
        {
        }
        
        /// <summary>
        /// Saves user settings that are outside the specific type section (cloud, password manager, etc.)
        /// </summary>
        protected virtual void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
        }
    }
}
