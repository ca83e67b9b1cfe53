using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's entry operations, reached through BusinessManager.ConnectionService.
    /// </summary>
    public class BusinessConnectionService
    {
        public virtual void AfterConnect(Connection connection) => Kernel.ConnectionTypeService.AfterConnect(connection);

        /// <summary>
        /// The data source in use.
        /// </summary>
        public BaseConnectionDataSource DataSource { get => ConnectionManager.DataSource; set => ConnectionManager.DataSource = value; }

        public DataSourceSettings DataSourceSettings => ConnectionManager.DataSourceSettings;

        public Connection CreateConnectionInstance(ConnectionType connectionType = ConnectionType.RemoteDesktop, bool useDefaultSettings = false, bool applyRDMDefaultOptions = true) => ConnectionManager.CreateConnectionInstance(connectionType, useDefaultSettings, applyRDMDefaultOptions);

        public Connection CreateConnectionDynamicInstance(ConnectionType connectionType = ConnectionType.RemoteDesktop, bool useDefaultSettings = false) => ConnectionManager.CreateConnectionDynamicInstance(connectionType, useDefaultSettings);

        public bool IsReady => DataSourceManager.IsReady;

        /// <summary>
        /// A string that changes when any of the entries changes (ConnectionManager's stamp).
        /// </summary>
        public string CreateStamp(Connection[] connections, bool useStartDate = false) => ConnectionManager.CreateStamp(connections, useStartDate);

        /// <summary>
        /// An unsaved group entry standing for the named folder.
        /// </summary>
        public Connection CreateVirtualGroupConnection(string currentGroup) => ConnectionManager.CreateVirtualGroupConnection(currentGroup);

        /// <summary>
        /// The entries of the data source in use.
        /// </summary>
        public Connection[] Connections => ConnectionManager.Connections;

        /// <summary>
        /// Reloads the entries of the data source in use; true when they changed.
        /// </summary>
        public bool RefreshConnections() => ConnectionManager.RefreshConnections();

        /// <summary>
        /// Reloads the settings of the data source in use.
        /// </summary>
        public void RefreshDataSourceSettings() => ConnectionManager.RefreshDataSourceSettings();

        public Business.Connectors.Results.ConnectionResult OpenConnection(Connection connection) => ConnectionManager.OpenConnection(connection);

        public void CloseConnection(Connection connection) => ConnectionManager.CloseConnection(connection);

        public Business.Connectors.Results.ConnectionResult OpenConnection(Connection connection, OpenConnectionMode mode) => ConnectionManager.OpenConnection(connection, mode);

        public Business.Connectors.Results.ConnectionResult OpenConnection(Connection connection, OpenConnectionParameter parameter, Forms.IForm undockedWindow = null) => ConnectionManager.OpenConnection(connection, parameter, undockedWindow);

        public virtual Connection FindConnection(Guid? connectionID) => EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);

        public virtual CredentialInfo GetCredentialResolved(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination) => CredentialTypeManager.GetCredentialResolved(connection, credentialConnectionID, destination);

        /// <summary>
        /// The entry's password; resolve says whether a credential source may be asked for it, else the
        /// stored one is read.
        /// </summary>
        public string GetHostPassword(Connection connection, bool resolve) => ConnectionTypeManager.GetHostPassword(connection, resolve ? CredentialResolveMode.Resolve : CredentialResolveMode.NotResolve);

        public virtual string ResolveHostIP(string host) => Kernel.PingService.ResolveHostIP(host);

        /// <summary>
        /// The recording file of a session of the entry (found by its ID in the data source's engine),
        /// in the folder of the session's log ID.
        /// </summary>
        public StartRecordingResult ResolveSessionRecordingFileName(string connectionID, string sessionRecordingID, SessionRecordingType recordingType, SessionRecordingMode sessionRecordingMode)
        {
            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);
            var result = BusinessSessionRecordingParameters.Get().ResolveSessionRecordingFileName(connection, sessionRecordingID, recordingType, sessionRecordingMode);
            return new StartRecordingResult(result.FileName, result.CanStartRecording, result.IsCancelled);
        }

        /// <summary>
        /// Saves the entry in the data source; the destination names the vault the caller means, which the data source's
        /// engine already decides.
        /// </summary>
        public void SaveConnection(BaseConnectionDataSource dataSource, Connection connection, Connection original = null, ConnectionDataSourceDestination destination = ConnectionDataSourceDestination.Default, bool refreshTreeWhenOffline = true, bool doSaveAttachment = true) => ConnectionManager.SaveConnection(dataSource, connection, original, refreshTreeWhenOffline, doSaveAttachment);

        public bool IsExcludedType(IConnectionTypeDescriptor descriptor) => ConnectionManager.IsExcludedType(descriptor);

        /// <summary>Whether the entry is a folder (group) entry.</summary>
        public bool IsConnectionGroup(Connection connection) => ConnectionDefinitionManager.IsGroupType(connection);

        public SessionRecordingMode ResolveSessionRecordingMode(Connection connection) => SessionRecordingManager.ResolveSessionRecordingMode(connection, null);

        public bool SupportSessionRecording(Connection connection) => ConnectionTypeManager.SupportSessionRecording(connection.ConnectionType, connection.ConnectionSubType);
    }
}
