using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Where the user's own provider accounts ("my account settings") are kept: in the data
    /// source's user settings (saved in its database), or in a local copy for that data source kept
    /// with the sensitive options on this machine. Each provider has its own save location.
    /// </summary>
    public static class MyAccountSettingsManager
    {
        /// <summary>
        /// The local copy for the current data source; null without a data source.
        /// </summary>
        public static DataSourceUserSettings LocalUserSettings => GetLocalUserSettings(EngineCurrencyManager.DataSourceEngine);

        /// <summary>
        /// Resolves a provider's save location to Database or LocalMachine. The default (and the
        /// global or unset choices) is the database when the data source keeps user settings, that
        /// is when it supports security.
        /// </summary>
        public static MyAccountSettingsSaveLocation GetSaveLocation(MyAccountSettingsSaveLocation saveLocation, ConnectionEngine engine)
        {
            switch (saveLocation)
            {
                case MyAccountSettingsSaveLocation.Database:
                case MyAccountSettingsSaveLocation.DataSource:
                case MyAccountSettingsSaveLocation.SaveLocation_DataSource:
                    return MyAccountSettingsSaveLocation.Database;
                case MyAccountSettingsSaveLocation.Local:
                case MyAccountSettingsSaveLocation.LocalFile:
                case MyAccountSettingsSaveLocation.LocalMachine:
                case MyAccountSettingsSaveLocation.PreferenceFile:
                case MyAccountSettingsSaveLocation.SaveLocation_Local:
                    return MyAccountSettingsSaveLocation.LocalMachine;
                default:
                    engine ??= EngineCurrencyManager.DataSourceEngine;
                    return engine?.DataSource?.Security.IsSupported == true ? MyAccountSettingsSaveLocation.Database : MyAccountSettingsSaveLocation.LocalMachine;
            }
        }

        public static MyAccountSettingsSaveLocation GetSaveLocation(ConnectionEngine engine, MyAccountSettingsSaveLocation saveLocation)
        {
            return GetSaveLocation(saveLocation, engine);
        }

        /// <summary>
        /// The settings that hold a provider's account, for its save location.
        /// </summary>
        public static DataSourceUserSettings GetUserSettings(MyAccountSettingsSaveLocation saveLocation, ConnectionEngine engine)
        {
            engine ??= EngineCurrencyManager.DataSourceEngine;
            if (GetSaveLocation(saveLocation, engine) == MyAccountSettingsSaveLocation.Database)
            {
                return engine.Context.UserSettings;
            }

            return GetLocalUserSettings(engine) ?? engine.Context.UserSettings;
        }

        public static DataSourceUserSettings GetUserSettings(ConnectionEngine engine, MyAccountSettingsSaveLocation saveLocation)
        {
            return GetUserSettings(saveLocation, engine);
        }

        /// <summary>
        /// Moves the user's accounts to the chosen place (the data source's user settings or the
        /// local copy on this machine): the accounts held where they are now are copied there, the
        /// chosen place becomes the global save location, and both copies are saved.
        /// </summary>
        public static void MigrateData(MyAccountSettingsSaveLocation saveLocation)
        {
            var engine = EngineCurrencyManager.DataSourceEngine;
            if (engine?.DataSource == null)
            {
                return;
            }

            var userSettings = engine.Context.UserSettings;
            var from = GetUserSettings(userSettings.GlobalSaveLocation, engine);
            var to = GetUserSettings(saveLocation, engine);
            if (!ReferenceEquals(from, to))
            {
                foreach (var property in typeof(DataSourceUserSettings).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                {
                    property.SetValue(to, property.GetValue(from));
                }
            }

            userSettings.GlobalSaveLocation = saveLocation;
            to.GlobalSaveLocation = saveLocation;
            DataSourceManager.SaveUserSettings(engine);
            OptionManager.SaveOptionsSensitive();
        }

        private static DataSourceUserSettings GetLocalUserSettings(ConnectionEngine engine)
        {
            string dataSourceID = engine?.DataSource?.ID.ToString();
            if (dataSourceID == null)
            {
                return null;
            }

            var sensitive = OptionManager.OptionSensitive;
            var settings = sensitive.LocalUserSettings.FirstOrDefault(s => s.Item1 == dataSourceID).Item2;
            if (settings == null)
            {
                settings = new DataSourceUserSettings();
                sensitive.LocalUserSettings = sensitive.LocalUserSettings.Append((dataSourceID, settings)).ToArray();
            }

            return settings;
        }
    }
}
