using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The data source service Kernel hands out (DataSourceManager's service): the configured data sources are the
    /// sensitive options' list (OptionSensitive), the one in use is ConnectionManager.DataSource; it raises the change
    /// events around a switch and keeps the credentials each data source was opened with for the session.
    /// </summary>
    public class DataSourceService : IDataSourceService
    {
        private readonly Dictionary<string, DataSourceSessionState> sessionStates = new Dictionary<string, DataSourceSessionState>();

        public string ServiceName => "DataSourceService";

        public event IDataSourceService.DataSourceChangedEventHandler DataSourceChanged;

        public event IDataSourceService.DataSourceChangingEventHandler DataSourceChanging;

        public BaseConnectionDataSource CurrentUIDataSource => EngineCurrencyManager.CurrentUIEngine?.DataSource;

        public DataSourceSessionState CurrentSessionState => FindSessionState(DataSource?.IDString);

        public string DBID => DataSource?.DBID;

        public BaseConnectionDataSource DataSource => ConnectionManager.DataSource;

        public BaseConnectionDataSource[] DataSources => OptionManager.OptionSensitive.DataSources;

        public List<Guid> DatasourceVersionMismatchIdList { get; set; } = new List<Guid>();

        public bool DisableDataSourceChanged { get; set; }

        public BaseConnectionDataSource FirstDataSource => OptionManager.OptionSensitive.FirstDataSource;

        public bool HasDataSources => OptionManager.OptionSensitive.HasDataSources;

        public bool IsAdvancedDataSource => DataSource?.IsAdvancedDataSource ?? false;

        public bool IsBrarovan => DataSource?.IsBrarovan ?? false;

        public bool IsHub => DataSource?.IsHub ?? false;

        public bool IsHubPersonal => DataSource?.IsHubPersonal ?? false;

        public bool IsReady => DataSource?.IsReady ?? false;

        public bool IsReadyOrOffline => DataSource?.IsReadyOrOffline ?? false;

        public bool IsTemporaryDatasource { get; set; }

        public bool StayDisconnected { get; set; }

        public DataSourceUserSettings UserSettings => DataSource?.Context.UserSettings;

        public bool ChangingDataSourceFromSave_RDMW16784 { get; set; }

        /// <summary>
        /// The data source settings are taken as they are: this version's tree holds no policy that a data source's
        /// settings apply at load, so the load goes on.
        /// </summary>
        public bool ApplyPolicies(DataSourceSettings dataSourceSettings, bool isLoadDataSourceSettings = false) => dataSourceSettings != null;

        public void AddSessionState(DataSourceSessionState state)
        {
            if (state != null)
            {
                sessionStates[state.DataSourceId] = state;
            }
        }

        public void RemoveSessionState(string dataSourceId)
        {
            if (dataSourceId != null)
            {
                sessionStates.Remove(dataSourceId.ToUpperInvariant());
            }
        }

        /// <summary>
        /// A data source's own password may be kept with it: no option or policy of this version forbids it.
        /// </summary>
        public bool CanSaveDataSourcePassword(BaseConnectionDataSource dataSource) => dataSource != null;

        public DataSourceSettings CreateNewDataSourceSettings() => new DataSourceSettings();

        public BaseConnectionDataSource FindDataSource(string id)
            => DataSources.FirstOrDefault(d => string.Equals(d.IDString, id, StringComparison.OrdinalIgnoreCase));

        public BaseConnectionDataSource FindDataSource(Guid id) => DataSources.FirstOrDefault(d => d.ID == id);

        public BaseConnectionDataSource FindDataSourceByDataSourceID(string dataSourceID) => FindDataSource(dataSourceID);

        public BaseConnectionDataSource FindDataSourceByDBID(string dbid)
            => DataSources.FirstOrDefault(d => string.Equals(d.DBID, dbid, StringComparison.OrdinalIgnoreCase));

        public string FindDataSourceIDByDBID(string dbid) => FindDataSourceByDBID(dbid)?.IDString;

        /// <summary>
        /// The custom credentials a data source was opened with in this session (its session state), or null.
        /// </summary>
        public DataSourcePowerShellCredentials FindPowerShellCredentials(string dataSourceId)
        {
            var state = FindSessionState(dataSourceId);
            return state == null ? null : new DataSourcePowerShellCredentials { UserName = state.UserName, Password = state.Password };
        }

        public BaseConnectionDataSource FromConnection(Connection connection) => connection?.EngineOrDefault()?.DataSource;

        /// <summary>
        /// The data source marked as default (OptionService.SetDataSourceToDefault), else the first one.
        /// </summary>
        public BaseConnectionDataSource GetDefaultDataSource() => DataSources.FirstOrDefault(d => d.IsDefault) ?? FirstDataSource;

        public void InvokeDataSourceChanged(BaseConnectionDataSource dataSource)
        {
            if (!DisableDataSourceChanged)
            {
                DataSourceChanged?.Invoke(this, new DataSourceChangedEventArgs(dataSource));
            }
        }

        /// <summary>
        /// False when a handler cancels the switch.
        /// </summary>
        public bool InvokeDataSourceChanging(BaseConnectionDataSource currentDataSource, BaseConnectionDataSource newDataSource)
        {
            var args = new DataSourceChangingEventArgs(currentDataSource, newDataSource);
            DataSourceChanging?.Invoke(this, args);
            return !args.Cancel;
        }

        public bool IsDataSourceOnline(BaseConnectionDataSource newDataSource) => newDataSource != null && newDataSource.PingOnline();

        public bool IsEnterpriseDataSource(ConnectionEngine engine = null) => (engine?.DataSource ?? DataSource)?.IsEnterpriseDataSource ?? false;

        /// <summary>
        /// Shows the system message of the engine's data source settings once per message.
        /// </summary>
        public void ProcessDataSourceSystemMessage(ConnectionEngine engine)
        {
            var dataSource = engine?.DataSource;
            var message = engine?.DataSourceSettings?.SystemMessage;
            if (dataSource == null || string.IsNullOrWhiteSpace(message) || message == dataSource.LastSystemMessage)
            {
                return;
            }

            dataSource.LastSystemMessage = message;
            Kernel.UIService.ShowMessage(message);
        }

        /// <summary>
        /// The settings' policies that need the user's security: none in this version's tree (see ApplyPolicies).
        /// </summary>
        public void ProcessDataSourceSettingsPolicies(ConnectionEngine engine, bool doMyAccountSettingsMigration)
        {
        }

        /// <summary>
        /// Warns once per data source that its version and the application's differ.
        /// </summary>
        public void PromptVersionMismatchMessage(Guid dataSourceId)
        {
            if (DatasourceVersionMismatchIdList.Contains(dataSourceId))
            {
                return;
            }

            DatasourceVersionMismatchIdList.Add(dataSourceId);
            Kernel.UIService.PromptVersionMismatchMessage();
        }

        public void SaveUserSettings(ConnectionEngine engine) => (engine?.DataSource ?? DataSource)?.Security.SaveUserSettings();

        /// <summary>
        /// Lets the user pick a data source and switches to it.
        /// </summary>
        public void SelectDataSource()
        {
            var dataSource = Kernel.UIService.SelectDataSource();
            if (dataSource == null)
            {
                return;
            }

            if (UIManager.FrmMain != null)
            {
                UIManager.FrmMain.SelectDataSource(dataSource.ID);
            }
            else
            {
                ConnectionManager.DataSource = dataSource;
            }
        }

        public void SaveDataSourceSettings(BaseConnectionDataSource dataSource, DataSourceSettings newDataSourceSettings)
            => dataSource?.SaveDataSourceSettings(newDataSourceSettings);

        /// <summary>
        /// Nothing in this version's tree recurs per data source on the application's tick.
        /// </summary>
        public void Tick()
        {
        }

        /// <summary>
        /// Brings a database data source's schema up to date; data sources without a schema have nothing to upgrade.
        /// </summary>
        public bool UpgradeDatabase(ConnectionEngine engine)
        {
            var upgrader = engine?.DataSource?.Upgrader;
            return upgrader == null || !upgrader.IsUpgradeRequired || upgrader.Upgrade();
        }

        private DataSourceSessionState FindSessionState(string dataSourceId)
            => dataSourceId != null && sessionStates.TryGetValue(dataSourceId.ToUpperInvariant(), out var state) ? state : null;
    }
}
