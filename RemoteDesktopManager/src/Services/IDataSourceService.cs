/*
 * Declares the data source service: it exposes the data source in use, the configured data sources
 * and lookups by ID, Guid, database ID or data source ID, and the DataSourceChanging and
 * DataSourceChanged events with matching Invoke methods. It also adds and removes session states
 * per data source, and applies settings, policies and user settings against a ConnectionEngine.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDataSourceService : IService
    {
        /// <summary>
        /// The handler types are delegates nested in this interface, so code outside it names them
        /// as IDataSourceService.DataSourceChangedEventHandler and
        /// IDataSourceService.DataSourceChangingEventHandler.
        /// </summary>
        event DataSourceChangedEventHandler DataSourceChanged;
        event DataSourceChangingEventHandler DataSourceChanging;

        BaseConnectionDataSource CurrentUIDataSource { get; }

        DataSourceSessionState CurrentSessionState { get; }

        string DBID { get; }

        /// <summary>
        /// The data source in use.
        /// </summary>
        BaseConnectionDataSource DataSource { get; }

        BaseConnectionDataSource[] DataSources { get; }

        List<Guid> DatasourceVersionMismatchIdList { get; set; }

        bool DisableDataSourceChanged { get; set; }

        BaseConnectionDataSource FirstDataSource { get; }

        bool HasDataSources { get; }
        bool IsAdvancedDataSource { get; }
        bool IsBrarovan { get; }
        bool IsHub { get; }
        bool IsHubPersonal { get; }
        bool IsReady { get; }
        bool IsReadyOrOffline { get; }
        bool IsTemporaryDatasource { get; set; }
        bool StayDisconnected { get; set; }

        DataSourceUserSettings UserSettings { get; }
        
        bool ChangingDataSourceFromSave_RDMW16784 { get; set; }

        // methods
        bool ApplyPolicies(DataSourceSettings dataSourceSettings, bool isLoadDataSourceSettings = false);
        void AddSessionState(DataSourceSessionState state);
        bool CanSaveDataSourcePassword(BaseConnectionDataSource dataSource);
        DataSourceSettings CreateNewDataSourceSettings();
        /// <summary>
        /// Overloaded on string and Guid; a caller holding the ID as text uses the string overload
        /// or parses it first.
        /// </summary>
        BaseConnectionDataSource FindDataSource(string id);
        BaseConnectionDataSource FindDataSource(Guid id);
        BaseConnectionDataSource FindDataSourceByDataSourceID(string dataSourceID);
        BaseConnectionDataSource FindDataSourceByDBID(string dbid);
        string FindDataSourceIDByDBID(string dbid);
        DataSourcePowerShellCredentials FindPowerShellCredentials(string dataSourceId);

        BaseConnectionDataSource FromConnection(Connection connection);
        BaseConnectionDataSource GetDefaultDataSource();
        void InvokeDataSourceChanged(BaseConnectionDataSource dataSource);
        /// <summary>
        /// Returns a bool, unlike InvokeDataSourceChanged, so the caller gets a result from the
        /// changing step before going on.
        /// </summary>
        bool InvokeDataSourceChanging(BaseConnectionDataSource currentDataSource, BaseConnectionDataSource newDataSource);

        bool IsDataSourceOnline(BaseConnectionDataSource newDataSource);

        bool IsEnterpriseDataSource(ConnectionEngine engine = null);
        void ProcessDataSourceSystemMessage(ConnectionEngine engine);

        void ProcessDataSourceSettingsPolicies(ConnectionEngine engine, bool doMyAccountSettingsMigration);

        void PromptVersionMismatchMessage(Guid dataSourceId);
        void RemoveSessionState(string dataSourceId);
        void SaveUserSettings(ConnectionEngine engine);
        /// <summary>
        /// A default interface method: implementers need not write it, and it forwards to
        /// SaveUserSettings(ConnectionEngine) with EngineCurrencyManager.CurrentUIEngine read on
        /// each call, so the engine overload defines both.
        /// </summary>
        void SaveUserSettings() => SaveUserSettings(EngineCurrencyManager.CurrentUIEngine);
        void SelectDataSource();

        void SaveDataSourceSettings(BaseConnectionDataSource dataSource, DataSourceSettings newDataSourceSettings);

        void Tick();
        bool UpgradeDatabase(ConnectionEngine engine);

        /// <summary>
        /// Each takes the sender and its own event-args type, DataSourceChangedEventArgs or
        /// DataSourceChangingEventArgs.
        /// </summary>
        public delegate void DataSourceChangedEventHandler(object sender, DataSourceChangedEventArgs e);
        public delegate void DataSourceChangingEventHandler(object sender, DataSourceChangingEventArgs e);
    }
}
