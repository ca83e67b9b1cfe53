/*
 * Defines the base for per-provider My Account settings panels. LoadDataInControls and
 * SaveDataFromControls are the public entry points, and they drive the protected hooks
 * (LoadSettings, SaveSettings, ClearSettings, SaveSettingsGeneral) that subclasses override. On
 * save, the values go to one of two stores, local machine settings or the data source's context
 * settings, and the other store is cleared. That way stale credentials do not stay in the store
 * that was not chosen. Listeners learn of control-state changes through ControlStatesChanged.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Client.Views.MyAccountSettings
{
    public abstract class BaseMyAccountSettingsView : BaseView
    {
        #region Variables

        /// <summary>
        /// Public delegate field that SetControlStates invokes; the owning dialog can attach to it
        /// after construction.
        /// </summary>
        public Action ControlStatesChanged;
        public CredentialsConnection CredentialsConnection;

        #endregion

        protected BaseMyAccountSettingsView(ConnectionEngine engine, IntPtr handle) : base(
            engine, handle)
        {
        }

        #region Properties

        /// <summary>
        /// The three Support flags default to true; subclasses override them to turn off the
        /// matching feature.
        /// </summary>
        public virtual bool SupportClear => true;

        public virtual bool SupportConfirm => true;

        public virtual bool SupportSaveInDatabase => true;

        #endregion

        #region API

        /// <summary>
        /// Default validation accepts anything; subclasses with required fields override it.
        /// </summary>
        public virtual bool CanSaveFromControls()
        {
            return true;
        }

        public virtual void ClearCredentials()
        {
        }

        /// <summary>
        /// If no settings exist for the location, it returns before LoadEngine runs, so both the
        /// engine and the controls keep their previous state.
        /// </summary>
        public void LoadDataInControls(MyAccountSettingsSaveLocation saveLocation, ConnectionEngine engine)
        {
            var userSettings = MyAccountSettingsManager.GetUserSettings(engine, saveLocation);
            if (userSettings == null)
            {
                return;
            }

            LoadEngine(engine);
            LoadSettings(userSettings);
        }

        /// <summary>
        /// SaveSettingsGeneral runs first with the requested location. GetSaveLocation then
        /// resolves the effective location using this view's Engine, not the engine given to
        /// LoadDataInControls.
        /// </summary>
        public void SaveDataFromControls(MyAccountSettingsSaveLocation saveLocation)
        {
            SaveSettingsGeneral(saveLocation);

            // Local machine target: the data source copy is cleared and the local copy written. If
            // no local settings object exists, the values are cleared and written nowhere.
            if (MyAccountSettingsManager.GetSaveLocation(Engine, saveLocation) == MyAccountSettingsSaveLocation.LocalMachine)
            {
                ClearSettings(Engine.DataSource.Context.UserSettings);

                if (MyAccountSettingsManager.LocalUserSettings != null)
                {
                    SaveSettings(MyAccountSettingsManager.LocalUserSettings);
                }
            }
            else
            {
                // Data source target: the local copy is cleared only if it exists, then the data
                // source context receives the values.
                if (MyAccountSettingsManager.LocalUserSettings != null)
                {
                    ClearSettings(MyAccountSettingsManager.LocalUserSettings);
                }

                SaveSettings(Engine.DataSource.Context.UserSettings);
            }
        }

        public virtual void SetControlStates()
        {
            ControlStatesChanged?.Invoke();
        }

        protected virtual void ClearSettings(DataSourceUserSettings userSettings)
        {
        }

        protected virtual void LoadSettings(DataSourceUserSettings userSettings)
        {
        }

        protected virtual void SaveSettings(DataSourceUserSettings userSettings)
        {
        }

        protected virtual void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
        }

        #endregion
    }
}
