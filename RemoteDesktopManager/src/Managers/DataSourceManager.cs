/*
 * Gathers data source handling behind one static class. It covers the current and known data
 * sources, their settings, session states, policies and change events, and the resolving of stored
 * passwords and sensitive values. Most members forward to the kernel's DataSourceService, and the
 * events' add and remove accessors attach handlers directly to the service's events. The data
 * source in use comes from ConnectionManager.DataSource, while CurrentUIDataSource comes from the
 * current UI engine. The Resolve members call the data source itself, and the
 * sensitive-or-password forms choose a method by its MustResolveSensitiveProperties flag. Only
 * DataSourceSelectionPrompted and DisableDataSourceAndRepositoryChanging are stored in this class.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using DataSources = Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class DataSourceManager
    {
        /// <summary>
        /// A handler added here is added to the service's event, so this class keeps no handler
        /// list of its own. The same holds for DataSourceChanged.
        /// </summary>
        internal static event IDataSourceService.DataSourceChangingEventHandler DataSourceChanging
        {
            add => DataSourceService.DataSourceChanging += value;
            remove => DataSourceService.DataSourceChanging -= value;
        }

        /// <summary>Set once the user has been asked to pick the data source to open.</summary>
        internal static bool DataSourceSelectionPrompted { get; set; }

        internal static bool CanSaveDataSourcePassword(DataSources.BaseConnectionDataSource dataSource) => DataSourceService.CanSaveDataSourcePassword(dataSource);

        /// <summary>Lets the user pick the data source to open.</summary>
        internal static void SelectDataSource() => DataSourceService.SelectDataSource();

        /// <summary>
        /// Opens the known data source of that ID; false when no data source has it.
        /// </summary>
        internal static bool SelectDataSource(Guid dataSourceId)
        {
            // The ID is checked first, so an unknown ID returns false and ActionService is never
            // asked to switch.
            if (DataSourceService.FindDataSource(dataSourceId) == null)
            {
                return false;
            }

            // The switch is requested from ActionService by ID, not with the data source object
            // found above.
            ActionService.SelectDataSource(dataSourceId);
            return true;
        }

        /// <summary>
        /// Set while a batch run (delete, move, import) works on the current data source; the data
        /// source and repository are not switched while it holds.
        /// </summary>
        internal static bool DisableDataSourceAndRepositoryChanging { get; set; }

        internal static event IDataSourceService.DataSourceChangedEventHandler DataSourceChanged
        {
            add => DataSourceService.DataSourceChanged += value;
            remove => DataSourceService.DataSourceChanged -= value;
        }

        /// <summary>
        /// Null when there is no current UI engine, through the ?. operator.
        /// </summary>
        internal static DataSources.BaseConnectionDataSource CurrentUIDataSource => EngineCurrencyManager.CurrentUIEngine?.DataSource;

        /// <summary>
        /// Credentials, and session tools, are listed with the sessions (no root of their own) when the
        /// policy forces it.
        /// </summary>
        internal static bool MergeCredentials => PolicyManager.Policy?.EnableMergeCredentialListWithSessions ?? false;

        /// <summary>
        /// Like MergeCredentials, this is false when no policy is loaded.
        /// </summary>
        internal static bool MergeSessionTools => PolicyManager.Policy?.EnableMergeSessionToolListWithSessions ?? false;
        internal static bool ChangingDataSourceFromSave_RDMW16784 => DataSourceService.ChangingDataSourceFromSave_RDMW16784;

        internal static DataSourceSessionState CurrentSessionState => DataSourceService.CurrentSessionState;

        /// <summary>
        /// The data source in use (see ConnectionManager.DataSource).
        /// </summary>
        internal static DataSources.BaseConnectionDataSource DataSource => ConnectionManager.DataSource;

        /// <summary>
        /// Method form of the DataSource property, returning the same value.
        /// </summary>
        internal static DataSources.BaseConnectionDataSource GetCurrentDataSource() => DataSource;

        /// <summary>
        /// A null current data source counts as not SQLite.
        /// </summary>
        internal static bool IsSQLite => DataSource?.IsSQLite ?? false;

        /// <summary>
        /// Whether the current data source manages this part of the security in its web interface.
        /// </summary>
        internal static bool IsWebUISupported(SecurityManagementOpenMode mode) => DataSource?.Security?.IsWebUISupported(mode) ?? false;

        internal static DataSources.BaseConnectionDataSource[] DataSources => DataSourceService.DataSources;
        
        internal static List<Guid> DatasourceVersionMismatchIdList => DataSourceService.DatasourceVersionMismatchIdList;
        internal static string DBID => DataSourceService.DBID;

        /// <summary>
        /// Reads and writes go straight to the service's flag. IsTemporaryDatasource and
        /// StayDisconnected below work the same way, so no value is cached here.
        /// </summary>
        internal static bool DisableDataSourceChanged
        {
            get => DataSourceService.DisableDataSourceChanged;
            set => DataSourceService.DisableDataSourceChanged = value;
        }

        internal static DataSources.BaseConnectionDataSource FirstDataSource => DataSourceService.FirstDataSource;


        internal static bool HasDataSources => DataSourceService.HasDataSources;

        internal static bool IsAdvancedDataSource => DataSourceService.IsAdvancedDataSource;

        internal static bool IsBrarovan => DataSourceService.IsBrarovan;

        internal static bool IsHub => DataSourceService.IsHub;
        internal static bool IsHubPersonal => DataSourceService.IsHubPersonal;
        internal static bool IsReady => DataSourceService.IsReady;
        
        internal static bool IsReadyOrOffline => DataSourceService.IsReadyOrOffline;
        
        internal static bool IsTemporaryDatasource
        {
            get => DataSourceService.IsTemporaryDatasource;
            set => DataSourceService.IsTemporaryDatasource = value;
        }

        internal static bool StayDisconnected
        {
            get => DataSourceService.StayDisconnected;
            set => DataSourceService.StayDisconnected = value;
        }

        internal static DataSourceUserSettings UserSettings => DataSourceService.UserSettings;

        internal static void AddSessionState(DataSourceSessionState state)
        {
            DataSourceService.AddSessionState(state);
        }

        internal static bool ApplyPolicies(DataSourceSettings dataSourceSettings, bool isLoadDataSourceSettings = false)
        {
            return DataSourceService.ApplyPolicies(dataSourceSettings,isLoadDataSourceSettings);
        }

        internal static DataSourceSettings CreateNewDataSourceSettings()
        {
            return DataSourceService.CreateNewDataSourceSettings();
        }

        /// <summary>
        /// The string overload searches by data source ID, the same call
        /// FindDataSourceByDataSourceID makes. The Guid overload calls the service's FindDataSource
        /// instead.
        /// </summary>
        internal static DataSources.BaseConnectionDataSource FindDataSource(string dataSourceID)
        {
            return DataSourceService.FindDataSourceByDataSourceID(dataSourceID);
        }

        internal static DataSources.BaseConnectionDataSource FindDataSource(Guid id)
        {
            return DataSourceService.FindDataSource(id);
        }

        /// <summary>
        /// The GTK front end's call form; with throwIfNotFound an unknown id throws instead of
        /// giving null.
        /// </summary>
        internal static DataSources.BaseConnectionDataSource FindDataSource(Guid id, bool throwIfNotFound)
        {
            // Delegates to the plain Guid overload, so both overloads find the same data source.
            var dataSource = FindDataSource(id);
            // Both conditions must hold. Without throwIfNotFound, a null result is returned to the
            // caller.
            if (dataSource == null && throwIfNotFound)
            {
                // The exception message carries the ID that was not found.
                throw new InvalidOperationException("Data source not found: " + id);
            }

            return dataSource;
        }



        internal static DataSources.BaseConnectionDataSource FindDataSourceByDataSourceID(string dataSourceID)
        {
            return DataSourceService.FindDataSourceByDataSourceID(dataSourceID);
        }

        internal static string FindDataSourceIDByDBID(string dbid)
        {
            return DataSourceService.FindDataSourceIDByDBID(dbid);
        }

        internal static DataSourcePowerShellCredentials FindPowerShellCredentials(string dataSourceId)
        {
            return DataSourceService.FindPowerShellCredentials(dataSourceId);
        }

        internal static DataSources.BaseConnectionDataSource FromConnection(Connection connection)
        {
            return DataSourceService.FromConnection(connection);
        }

        internal static DataSources.BaseConnectionDataSource GetDefaultDataSource()
        {
            return DataSourceService.GetDefaultDataSource();
        }

        internal static void InvokeDataSourceChanged(DataSources.BaseConnectionDataSource dataSource)
        {
            DataSourceService.InvokeDataSourceChanged(dataSource);
        }

        internal static bool InvokeDataSourceChanging(DataSources.BaseConnectionDataSource currentDataSource, DataSources.BaseConnectionDataSource newDataSource)
        {
            return DataSourceService.InvokeDataSourceChanging(currentDataSource, newDataSource);
        }

        internal static bool IsDataSourceOnline(DataSources.BaseConnectionDataSource newDataSource)
        {
            return DataSourceService.IsDataSourceOnline(newDataSource);
        }

        /// <summary>
        /// connectionEngine defaults to null and is passed on as it is.
        /// </summary>
        internal static bool IsEnterpriseDataSource(ConnectionEngine connectionEngine = null)
        {
            return DataSourceService.IsEnterpriseDataSource(connectionEngine);
        }

        internal static void ProcessDataSourceSystemMessage(ConnectionEngine engine)
        {
            DataSourceService.ProcessDataSourceSystemMessage(engine);
        }

        /// <summary>
        /// doMyAccountSettingsMigration defaults to true and is passed to the service unchanged.
        /// </summary>
        internal static void ProcessDataSourceSettingsPolicies(ConnectionEngine engine, bool doMyAccountSettingsMigration = true)
        {
            DataSourceService.ProcessDataSourceSettingsPolicies(engine, doMyAccountSettingsMigration);            
        }

        internal static void PromptVersionMismatchMessage(Guid dataSourceId)
        {
            DataSourceService.PromptVersionMismatchMessage(dataSourceId);
        }

        internal static void RemoveSessionState(string dataSourceId)
        {
            DataSourceService.RemoveSessionState(dataSourceId);
        }

        internal static void SaveDataSourceSettings(DataSources.BaseConnectionDataSource dataSource,DataSourceSettings newDataSourceSettings)
        {
            DataSourceService.SaveDataSourceSettings(dataSource, newDataSourceSettings);
        }

        internal static void SaveUserSettings(ConnectionEngine engine)
        {
            DataSourceService.SaveUserSettings(engine);
        }

        /// <summary>
        /// Saves the user settings of the current UI engine.
        /// </summary>
        internal static void SaveUserSettings() => SaveUserSettings(EngineCurrencyManager.CurrentUIEngine);

        internal static bool UpgradeDatabase(ConnectionEngine engine)
        {
            return DataSourceService.UpgradeDatabase(engine);
        }

        /// <summary>
        /// Resolution of stored passwords and sensitive values is done by the data source in use
        /// (the engine's when one is given).
        /// </summary>
        internal static string ResolvePassword(string value) => DataSource.ResolvePassword(value);

        /// <summary>
        /// Resolved by the current data source, not the entry's own. ResolveSensitiveOrPassword
        /// with a connection uses the entry's data source instead.
        /// </summary>
        internal static string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory) => DataSource.ResolvePasswordHistory(connection, passwordHistory);

        /// <summary>
        /// With no engine, or an engine whose DataSource is null, the current data source resolves
        /// the entry. ResolveSensitives below uses the same fallback.
        /// </summary>
        internal static void ResolvePasswords(Connection connection, ConnectionEngine engine = null) => (engine?.DataSource ?? DataSource).ResolvePasswords(connection);

        /// <summary>
        /// The attachment form always uses the current data source.
        /// </summary>
        internal static void ResolvePasswords(Connection connection, AttachmentItem attachment) => DataSource.ResolvePasswords(connection, attachment);

        internal static string ResolveSensitive(string value) => DataSource.ResolveSensitive(value);

        internal static string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory) => DataSource.ResolveSensitiveHistory(connection, passwordHistory);

        internal static void ResolveSensitives(Connection connection, ConnectionEngine engine = null) => (engine?.DataSource ?? DataSource).ResolveSensitives(connection);

        /// <summary>
        /// A value that is either sensitive or a password: a data source that must resolve
        /// sensitive properties resolves it as sensitive, any other as a password (the entry's
        /// data source when an entry is given).
        /// </summary>
        internal static string ResolveSensitiveOrPassword(string value) => ResolveSensitiveOrPassword(DataSource, value);

        /// <summary>
        /// The entry's engine, through EngineOrDefault, decides which data source makes the choice
        /// and resolves the value.
        /// </summary>
        internal static string ResolveSensitiveOrPassword(Connection connection, string value) => ResolveSensitiveOrPassword(connection.EngineOrDefault().DataSource, value);

        internal static string ResolveSensitiveOrPassword(Connection connection, PasswordHistory passwordHistory)
        {
            var dataSource = connection.EngineOrDefault().DataSource;
            // Uses the same choice as the string forms, applied to a history item. For example, a
            // data source that must resolve sensitive properties sends it to
            // ResolveSensitiveHistory, and any other sends it to ResolvePasswordHistory.
            return dataSource.MustResolveSensitiveProperties ? dataSource.ResolveSensitiveHistory(connection, passwordHistory) : dataSource.ResolvePasswordHistory(connection, passwordHistory);
        }

        /// <summary>
        /// The single place where the choice is made for plain strings. For example, with
        /// MustResolveSensitiveProperties true the value goes through ResolveSensitive, and
        /// otherwise through ResolvePassword.
        /// </summary>
        private static string ResolveSensitiveOrPassword(DataSources.BaseConnectionDataSource dataSource, string value) => dataSource.MustResolveSensitiveProperties ? dataSource.ResolveSensitive(value) : dataSource.ResolvePassword(value);
    }
}
