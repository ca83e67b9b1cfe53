/*
 * Serves one user's private vault as a connection data source that sits under a parent hub data
 * source. Almost every setting, capability flag, login call and secret-resolution call is
 * forwarded to `Parent`. Connection reads and writes go to the static hub manager, keyed by this
 * source's `ID` and the parent's user vault id. `GetConnections` stamps the engine's cache id and
 * version from the manager's cached transaction states, and later reads and change checks use
 * those values. Failures go to the parent's `HandleException`, and each method returns its own
 * fallback value.
 */
using System;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{

    public class HubPrivateConnectionDataSource : BaseConnectionDataSource, IHubExceptionHandler
    {
        /// <summary>
        /// Parses the engine's cache id string into a Guid, so it can be sent to the hub manager in
        /// `GetConnections`.
        /// </summary>
        [XmlIgnore]
        public Guid ConnectionCacheIDAsGuid => Engine.ConnectionCacheID.ToGuid();
        /// <summary>
        /// Reads the first 8 bytes of the cache version in machine byte order, which mirrors the
        /// `BitConverter.GetBytes` write in `GetConnections`; a stored tick of 42 reads back as 42.
        /// </summary>
        [XmlIgnore]
        public long ConnectionCacheVersionAsLong => BitConverter.ToInt64(Engine.ConnectionCacheVersion, 0);

        /// <summary>
        /// This is the only parent-derived member that checks for null; the forwarding members
        /// below dereference `Parent` directly and throw if it is unset.
        /// </summary>
        private bool ParentIsHubPersonal => Parent != null && Parent.IsHubPersonal;
        
        /// <summary>
        /// The category, type and usage come from the parent, so the private vault presents itself
        /// as the same kind of data source.
        /// </summary>
        public override DataSourceCategory DataSourceCategory => Parent.DataSourceCategory;
        public override DataSourceType DataSourceType => Parent.DataSourceType;
        public override DataSourceUsage DataSourceUsage => Parent.DataSourceUsage;

        public override bool ForceSecureFieldsWhenAvailable => Parent.ForceSecureFieldsWhenAvailable;
        public override bool IsAdvancedDataSource => Parent.IsAdvancedDataSource;

        public override bool IsCustomImageSupported => Parent.IsCustomImageSupported;
        public override bool IsCustomOffline => Parent.IsCustomOffline;
        public override bool IsCustomOfflineModeAvailable => Parent.IsCustomOfflineModeAvailable;
        protected override OfflineMode OfflineModeOverride => Parent.OfflineMode;
        public override bool IsDataSourceSettingsSupported => Parent.IsDataSourceSettingsSupported;
        /// <summary>
        /// Licensing is decided for this instance itself rather than forwarded to the parent.
        /// </summary>
        public override bool IsEnterpriseDataSource => LicenseManager.IsDataSourceLicensed(this);
        public override bool IsIntelligentCachingEnabled => Parent.IsIntelligentCachingEnabled;
        public override bool MustFetchBadges => Parent.MustFetchBadges;

        public override bool MustResolveSensitiveProperties => Parent.MustResolveSensitiveProperties;
        public HubConnectionDataSource Parent { get; private set; }
        
        /// <summary>
        /// A private vault connection type not otherwise chosen defaults to `New`.
        /// </summary>
        public override PrivateVaultConnectionType PrivateVaultConnectionTypeDefaultValue => PrivateVaultConnectionType.New;

        /// <summary>
        /// The repository is identified by the parent's user vault id, in string form.
        /// </summary>
        public override string RepositoryID => UserVaultId.ToString();
        public Guid UserVaultId => Parent.UserVaultId;
        public override string SvgName => Parent.SvgName;
        public override string TypeName => Parent.TypeName;
        public override bool SupportDatabaseAccountSettings => Parent.SupportDatabaseAccountSettings;
        public override bool SupportDataSourceInfoHtml => Parent.SupportDataSourceInfoHtml;
        public override bool SupportIntelligentCaching => Parent.SupportIntelligentCaching;
        public override bool SupportLogOff => Parent.SupportLogOff;
        public override bool SupportOfflineMode => Parent.SupportOfflineMode;
        public override bool SupportReports => Parent.SupportReports;
        public override bool SupportSubConnectionMigration => Parent.SupportSubConnectionMigration;

        public HubPrivateConnectionDataSource(HubConnectionDataSource parent)
        {
            Parent = parent;
            // `Parent` must be assigned first, because `UserVaultId` reads from it; `ID` is set
            // only after the vault mode is configured.
            ConfigureVaultMode(parent, UserVaultId);
            ID = UserVaultId;
        }

        public override Connection[] BeforeImportFromFile(Connection[] connections)
        {
            return Parent.BeforeImportFromFile(connections);
        }

        public override bool DeleteConnection(Connection connection)
        {
            try
            {
                // A failed delete is reported to the parent and returns false instead of throwing.
                return DaldevelHubDataSourceManager.DeleteConnection(ID, UserVaultId, connection.ID);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        public override Guid[] DeleteConnectionsBatch(Connection[] connections)
        {
            // While offline the hub is not contacted, and the ID of every connection in the batch
            // is returned unchanged.
            if (IsOffline)
                return connections.Select(c => c.ID).ToArray();

            try
            {
                return DaldevelHubDataSourceManager.DeleteConnectionsBatch(ID, UserVaultId, connections);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                // On failure the result is the same as offline: every input ID.
                return connections.Select(c => c.ID).ToArray();
            }
        }

        public override Guid[] EditConnectionsBatch(Connection[] connectionBatch, Connection[] allConnections)
        {
            if (IsOffline)
                return connectionBatch.Select(c => c.ID).ToArray();

            try
            {
                // Edits use the same batch save call as creation, but with
                // `EntryBatchOperationType.Edit`.
                return DaldevelHubDataSourceManager.SaveConnectionsBatch(ID, UserVaultId, connectionBatch, allConnections, EntryBatchOperationType.Edit);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return connectionBatch.Select(c => c.ID).ToArray();
            }
        }

        public override void FetchBadges(Connection connection)
        {
            Parent.FetchBadges(connection);
        }

        /// <summary>
        /// The `repositoryID` argument is not consulted; the engine's current cache id is returned.
        /// </summary>
        public override string GetConnectionCacheID(string repositoryID)
        {
            return Engine.ConnectionCacheID;
        }

        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            // Logs in through the parent when this source has no hub key or client yet (see
            // `GetIsLogged`).
            if (!IsLogged)
            {
                Login();
            }

            if (engine == null)
            {
                engine = Engine;
            }

            try
            {
                // The cache id and version are read from `Engine` even when a different engine is
                // passed; a not-modified reply arrives as an `ApiException` and is handled in the
                // catch block.
                var connections = DaldevelHubDataSourceManager.GetConnections(ID, UserVaultId, ConnectionCacheIDAsGuid, ConnectionCacheVersionAsLong, ParentIsHubPersonal);

                TransactionStates states = DaldevelHubDataSourceManager.GetCachedTransactionStates(ID);
                engine.ConnectionCacheID = states.System.Id.ToString();
                // Takes this vault's tick from the cached states, or 1 if the vault is not listed.
                var ticket=states.Vaults.ContainsKey(UserVaultId.ToString()) ? states.Vaults[UserVaultId.ToString()].Tick : 1L;
                // Non-positive ticks are clamped to 1; for example, a tick of 0 is stored as 1 and
                // a tick of 42 stays 42.
                engine.ConnectionCacheVersion = BitConverter.GetBytes(ticket > 0 ? ticket : 1L);
                // The engine and the offline manager are reset only after the new cache id and
                // version are in place.
                engine.Reset(true);

                OfflineManager.Reset(engine, true);

                // Shared templates are dropped from the result.
                return connections.Where(c => !c.SharedTemplate).ToArray();
            }
            catch (Exception ex)
            {
                if (ex is ApiException apiException && apiException.IsNotModified())
                {
                    // On not-modified, the manager's cache is rebuilt from the engine's in-memory
                    // list. `ToDictionary` throws on duplicate IDs, and `Add` throws if the root
                    // connection's ID is already present.
                    var dictionary = engine.InternalConnectionList.List.ToDictionary(c => c.ID);

                    if (engine.HasRootConnection)
                    {
                        dictionary.Add(engine.RootConnection.ID, engine.RootConnection);
                    }

                    DaldevelHubDataSourceManager.SetConnectionCache(ID, engine.RepositoryID.ToGuid(), dictionary);
                    // Returns an empty array, unlike the null returned for other errors.
                    return Array.Empty<Connection>();
                }
                else
                {
                    HandleException(ex);
                    // Null signals that loading failed after the error was reported to the parent.
                    return null;
                }
            }
        }

        public void HandleException(Exception e)
        {
            Parent.HandleException(e);
        }

        public override bool HasConnectionOverridesChanged()
        {
            return Parent.HasConnectionOverridesChanged();
        }

        public override bool HasSecurityChanged(ConnectionEngine engine)
        {
            if (engine == null)
            {
                engine = Engine;
            }

            // Security changes are checked against the engine's cache id, parsed as a Guid.
            return Parent.HasSecurityChanged(ID, engine.ConnectionCacheID.ToGuid());
        }

        public override bool HasSessionChanged(ConnectionEngine engine)
        {
            if (engine == null)
            {
                engine = Engine;
            }

            // Session changes are checked against the raw cache version bytes written by
            // `GetConnections`.
            return Parent.HasSessionChanged(ID, UserVaultId, engine.ConnectionCacheVersion);
        }

        protected override BaseConnectionDataSource Create()
        {
            // The copy shares the same parent, so its vault id and `ID` match this instance.
            return new HubPrivateConnectionDataSource(Parent);
        }

        /// <summary>
        /// Each sub data source factory returns the hub variant; only the security one is specific
        /// to private vaults.
        /// </summary>
        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new HubAttachmentSubDataSource();
        }

        protected override ConnectionOverrideSubDataSource CreateConnectionOverrideSubDataSource()
        {
            return new HubConnectionOverrideSubDataSource();
        }

        protected override DaldevelGatewaySubDataSource CreateDaldevelGatewaySubDataSource()
        {
            return new HubDaldevelGatewaySubDataSource();
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new HubHandbookSubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new HubLogSubDataSource();
        }

        protected override MessageSubDataSource CreateMessageSubDataSource()
        {
            return new HubMessageSubDataSource();
        }

        protected override SELROVIASubDataSource CreateSELROVIASubDataSource()
        {
            return new HubSELROVIASubDataSource();
        }

        protected override OfflineSubDataSource CreateOfflineSubDataSource()
        {
            return new HubOfflineSubDataSource();
        }

        protected override PasswordHistorySubDataSource CreatePasswordHistorySubDataSource()
        {
            return new HubPasswordHistorySubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new HubPrivateSecuritySubDataSource();
        }

        protected override StateSubDataSource CreateStateSubDataSource()
        {
            return new HubStateSubDataSource();
        }

        protected override bool GetIsLogged()
        {
            // Counts as logged in only when the manager holds both a hub key and a client for this
            // `ID`.
            return DaldevelHubDataSourceManager.HasHubKey(ID) && DaldevelHubDataSourceManager.HasClient(ID);
        }

        public override void Login()
        {
            Parent.Login();
        }

        public override string ResolvePassword(string password)
        {
            return Parent.ResolvePassword(password);
        }

        public override string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return Parent.ResolvePasswordHistory(connection, passwordHistory);
        }

        public override void ResolvePasswords(Connection connection)
        {
            Parent.ResolvePasswords(connection);
        }

        public override void ResolvePasswords(Connection connection, AttachmentItem attachmentItem)
        {
            Parent.ResolvePasswords(connection, attachmentItem);
        }

        public override string ResolveSensitive(string sensitiveValue)
        {
            return Parent.ResolveSensitive(sensitiveValue);
        }

        public override string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return Parent.ResolveSensitiveHistory(connection, passwordHistory);
        }

        public override void ResolveSensitives(Connection connection)
        {
            Parent.ResolveSensitives(connection);
        }

        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            try
            {
                var saveConnection = DaldevelHubDataSourceManager.SaveConnection(ID, UserVaultId, connection);
                return saveConnection;
            }
            catch (Exception ex)
            {
                // Errors are reported to the parent, and the method returns false rather than
                // null.
                Parent.HandleException(ex);
                return false;
            }
        }

        public override Guid[] SaveConnectionsBatch(Connection[] connectionBatch, Connection[] allConnectionsToSave)
        {
            if (IsOffline)
                return connectionBatch.Select(c => c.ID).ToArray();

            try
            {
                // New connections are saved with `EntryBatchOperationType.Create`; on offline or
                // failure every input ID is returned.
                return DaldevelHubDataSourceManager.SaveConnectionsBatch(ID, UserVaultId, connectionBatch, allConnectionsToSave, EntryBatchOperationType.Create);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return connectionBatch.Select(c => c.ID).ToArray();
            }
        }

        public override bool SaveConnectionsFromMessage(Connection[] connections, Guid repositoryID, DataSourceMessage message, string selectedGroupName, ConnectionEngine engine)
        {
            return Parent.SaveConnectionsFromMessage(connections, repositoryID, message, selectedGroupName, engine);
        }
    }
}
