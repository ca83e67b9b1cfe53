using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Data source for a Hub: its shared vaults are read and written through DaldevelHubDataSourceManager, which
    /// keeps the signed-in client and the decrypted hub key per data source ID. The user's private vault is a
    /// HubPrivateConnectionDataSource that forwards its settings, login and password resolution here.
    /// </summary>
    [Serializable]
    public class HubConnectionDataSource : BaseConnectionDataSource, IHubExceptionHandler
    {
        /// <summary>
        /// The personal Hub server a credential entry uses when it names none (the legacy personal Hub's address setting).
        /// </summary>
        public static string HubPersonalServer => HubPersonalConnectionDataSource.DefaultServer;

        public HubConnectionDataSource()
        {
            // Built here and excluded from XML, so a deserialized instance gets one bound to itself.
            WebAuthentication = new HubWebAuthentication(this);
        }

        /// <summary>
        /// With isHubPersonal, a data source of the personal Hub, at the personal Hub server.
        /// </summary>
        public HubConnectionDataSource(bool isHubPersonal) : this()
        {
            IsHubPersonal = isHubPersonal;
            if (isHubPersonal)
                HubHost = HubPersonalServer;
        }

        [XmlIgnore]
        public Guid ConnectionCacheIDAsGuid => Engine.ConnectionCacheID.ToGuid();

        [XmlIgnore]
        public long ConnectionCacheVersionAsLong => Engine.ConnectionCacheVersion is { Length: >= 8 } version ? BitConverter.ToInt64(version, 0) : 0L;

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Team;

        public override DataSourceType DataSourceType => DataSourceType.RDMHubCloud;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Enterprise;

        public override bool ForceSecureFieldsWhenAvailable => true;

        /// <summary>The Hub's address as the user entered it; the client calls it as is.</summary>
        public string HubHost { get; set; }

        /// <summary>Seconds the HTTP client waits for each Hub request.</summary>
        public int HttpClientTimeoutSeconds { get; set; } = 100;

        /// <summary>The authentication result of the last online sign-in, as JSON, for offline use.</summary>
        public string HubContextJson { get; set; }

        public override bool IsAdvancedDataSource => true;

        public override bool IsCustomImageSupported => true;

        public override bool IsCustomOffline => true;

        public override bool IsCustomOfflineModeAvailable => true;

        public override bool IsDataSourceSettingsSupported => true;

        public override bool IsIntelligentCachingEnabled => true;

        /// <summary>
        /// Ordinal, case-sensitive suffix test on the Hub's address, like the personal Hub's; staging only on a development
        /// computer, as the sign-in (LucidAuthentication.Authenticate) stores its user, which the user lookup must match.
        /// </summary>
        public bool IsProd => !SystemManager.IsDevelopmentComputer || (HubHost?.TrimEnd('/').EndsWith(".com", StringComparison.Ordinal) ?? false);

        /// <summary>The encryption context of the last sign-in, as JSON; empty when the encryption service holds it.</summary>
        public string LucidEncryptionContextJson { get; set; }

        public override bool MustFetchBadges => true;

        public override bool MustResolveSensitiveProperties => true;

        [XmlIgnore]
        public string Server => HubHost;

        public override bool SupportDatabaseAccountSettings => false;

        public override bool SupportDataSourceInfoHtml => false;

        public override bool SupportIntelligentCaching => true;

        public override bool SupportLogOff => true;

        public override bool SupportOfflineMode => true;

        public override bool SupportReports => false;

        public override bool SupportSubConnectionMigration => true;

        public override string SvgName => IsHubPersonal ? SvgNames.HubPersonal : SvgNames.Hub;

        public override string TypeName => IsHubPersonal ? StaticResources.HubPersonal : StaticResources.HubBusiness;

        public string UserName { get; set; }

        /// <summary>The Hub signs in with the user's Daldevel account by default.</summary>
        public bool IsDefaultDaldevelOnlineCredentialsSupported => true;

        public bool UseDefaultDaldevelOnlineCredentials { get; set; }

        /// <summary>The Hub signs in through its own web authentication, not through the online cloud.</summary>
        public bool RequiresCloudAuthentication => false;

        /// <summary>The Hub's version as last reported to the data source screens.</summary>
        [XmlIgnore]
        public string ServerVersion { get; set; }

        public bool PromptForMasterKeyPassword { get; set; } = true;

        public string SafeMasterKeyPassword { get; set; }

        /// <summary>The signed-in user's private vault, set by each sign-in.</summary>
        public Guid UserVaultId { get; set; }

        [XmlIgnore]
        public HubWebAuthentication WebAuthentication { get; }

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            if (dataSource is HubConnectionDataSource hubDataSource)
            {
                hubDataSource.HubHost = HubHost;
                hubDataSource.HttpClientTimeoutSeconds = HttpClientTimeoutSeconds;
                hubDataSource.HubContextJson = HubContextJson;
                hubDataSource.LucidEncryptionContextJson = LucidEncryptionContextJson;
                hubDataSource.UserName = UserName;
                hubDataSource.UseDefaultDaldevelOnlineCredentials = UseDefaultDaldevelOnlineCredentials;
                hubDataSource.PromptForMasterKeyPassword = PromptForMasterKeyPassword;
                hubDataSource.SafeMasterKeyPassword = SafeMasterKeyPassword;
                hubDataSource.UserVaultId = UserVaultId;
            }
        }

        public override BaseConnectionDataSource CreateUserVaultDataSource()
        {
            var result = new HubPrivateConnectionDataSource(this);
            UserVaultDataSource = result;
            result.LoadConnectionCache(result.Engine);
            return result;
        }

        public override bool DeleteConnection(Connection connection)
        {
            try
            {
                return DaldevelHubDataSourceManager.DeleteConnection(ID, RepositoryID.ToGuid(), connection.ID);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        public override Guid[] DeleteConnectionsBatch(Connection[] connections)
        {
            if (IsOffline)
                return connections.Select(c => c.ID).ToArray();

            try
            {
                return DaldevelHubDataSourceManager.DeleteConnectionsBatch(ID, RepositoryID.ToGuid(), connections);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return connections.Select(c => c.ID).ToArray();
            }
        }

        public override Guid[] EditConnectionsBatch(Connection[] connectionBatch, Connection[] allConnections)
        {
            if (IsOffline)
                return connectionBatch.Select(c => c.ID).ToArray();

            try
            {
                return DaldevelHubDataSourceManager.SaveConnectionsBatch(ID, RepositoryID.ToGuid(), connectionBatch, allConnections, EntryBatchOperationType.Edit);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return connectionBatch.Select(c => c.ID).ToArray();
            }
        }

        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            if (!IsLogged)
            {
                Login();
            }

            engine ??= Engine;

            try
            {
                var repositoryID = RepositoryID.ToGuid();
                var connections = DaldevelHubDataSourceManager.GetConnections(ID, repositoryID, ConnectionCacheIDAsGuid, ConnectionCacheVersionAsLong, IsHubPersonal);

                // The cache ID and version come from the states the fetch refreshed, so the next fetch can be
                // answered not-modified.
                var states = DaldevelHubDataSourceManager.GetCachedTransactionStates(ID);
                engine.ConnectionCacheID = states.System.Id.ToString();
                var tick = states.Vaults.TryGetValue(RepositoryID, out var vaultState) ? vaultState.Tick : 1L;
                engine.ConnectionCacheVersion = BitConverter.GetBytes(tick > 0 ? tick : 1L);

                return connections.Where(c => !c.SharedTemplate).ToArray();
            }
            catch (Exception ex)
            {
                // Not modified: the engine's entries are still current and go back into the manager's cache.
                if (ex is ApiException apiException && apiException.IsNotModified())
                {
                    var dictionary = engine.InternalConnectionList.List.ToDictionary(c => c.ID);
                    if (engine.HasRootConnection)
                    {
                        dictionary[engine.RootConnection.ID] = engine.RootConnection;
                    }

                    DaldevelHubDataSourceManager.SetConnectionCache(ID, engine.RepositoryID.ToGuid(), dictionary);
                    return Array.Empty<Connection>();
                }

                HandleException(ex);
                return null;
            }
        }

        public Group[] GetGroupsForEntryPermissions()
        {
            return IsLogged ? DaldevelHubDataSourceManager.GetGroupsForEntryPermissions(ID, RepositoryID.ToGuid()) : Array.Empty<Group>();
        }

        /// <summary>
        /// A refused sign-in logs off and keeps the credentials; a server error offers the offline mode and
        /// throws when it is declined; anything else is shown.
        /// </summary>
        public void HandleException(Exception e)
        {
            if (ErrorManager.IsException<UserCancelConnectionException>(e))
                throw e;

            var apiException = e as ApiException ?? e.InnerException as ApiException;
            if (apiException != null && apiException.IsUnauthorized())
            {
                Logoff(false, true);
            }
            else if (apiException == null || apiException.StatusCode >= 500)
            {
                if (UIManager.ShowGoOfflinePrompt(this, e, e.Message, true, false))
                {
                    OfflineManager.GoOffline(Engine, true);
                }
                else
                {
                    throw new UserCancelConnectionException(e.Message, e);
                }
            }
            else
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.AnErrorOccuredX, apiException.Response ?? e.Message));
            }
        }

        public bool HasSecurityChanged(Guid dataSourceID, Guid dataSourceVersionID)
        {
            return IsLogged && DaldevelHubDataSourceManager.HasSystemChanged(dataSourceID, dataSourceVersionID);
        }

        public override bool HasSecurityChanged(ConnectionEngine engine)
        {
            engine ??= Engine;
            return HasSecurityChanged(ID, engine.ConnectionCacheID.ToGuid());
        }

        public bool HasSessionChanged(Guid dataSourceID, Guid repositoryID, byte[] repositoryVersion)
        {
            var version = repositoryVersion is { Length: >= 8 } ? BitConverter.ToInt64(repositoryVersion, 0) : 0L;
            return IsLogged && DaldevelHubDataSourceManager.HasVaultChanged(dataSourceID, repositoryID, version);
        }

        public override bool HasSessionChanged(ConnectionEngine engine)
        {
            engine ??= Engine;
            return HasSessionChanged(ID, RepositoryID.ToGuid(), engine.ConnectionCacheVersion);
        }

        /// <summary>Signs in unless already signed in or offline; a failure offers the offline mode.</summary>
        public override void Login()
        {
            if (IsLogged || IsOffline)
                return;

            try
            {
                var serverConfiguration = new HubClient(HubHost, new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(HttpClientTimeoutSeconds) }).GetServerConfiguration();
                WebAuthentication.Login(serverConfiguration);
            }
            catch (Exception ex)
            {
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                    throw;

                if (UIManager.ShowGoOfflinePrompt(this, ex, ex.Message, true, false))
                {
                    OfflineManager.GoOffline(Engine, true);
                }
                else
                {
                    throw new UserCancelConnectionException(ex.Message, ex);
                }
            }
        }

        public override void Logoff(bool resetCredentials = true, bool clearAuthContext = true)
        {
            base.Logoff(resetCredentials, clearAuthContext);
            DaldevelHubDataSourceManager.LogOff(ID, UserVaultId);
            if (clearAuthContext)
            {
                WebAuthentication.Logoff();
            }
        }

        public override string ResolvePassword(string password)
        {
            return DaldevelHubDataSourceManager.ResolvePassword(ID, password);
        }

        public override string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return DaldevelHubDataSourceManager.ResolvePasswordHistory(ID, connection, passwordHistory.Password, int.Parse(passwordHistory.ItemID));
        }

        public override void ResolvePasswords(Connection connection)
        {
            DaldevelHubDataSourceManager.ResolvePasswords(ID, connection);
        }

        public override void ResolvePasswords(Connection connection, AttachmentItem attachmentItem)
        {
            DaldevelHubDataSourceManager.ResolvePasswords(ID, connection, attachmentItem);
        }

        public override string ResolveSensitive(string sensitiveValue)
        {
            return DaldevelHubDataSourceManager.ResolveSensitive(ID, sensitiveValue);
        }

        public override string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return DaldevelHubDataSourceManager.ResolveSensitiveHistory(ID, connection, passwordHistory.Password, int.Parse(passwordHistory.ItemID));
        }

        public override void ResolveSensitives(Connection connection)
        {
            DaldevelHubDataSourceManager.ResolveSensitives(ID, connection);
        }

        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            try
            {
                return DaldevelHubDataSourceManager.SaveConnection(ID, RepositoryID.ToGuid(), connection);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        public override Guid[] SaveConnectionsBatch(Connection[] connectionBatch, Connection[] allConnectionsToSave)
        {
            if (IsOffline)
                return connectionBatch.Select(c => c.ID).ToArray();

            try
            {
                return DaldevelHubDataSourceManager.SaveConnectionsBatch(ID, RepositoryID.ToGuid(), connectionBatch, allConnectionsToSave, EntryBatchOperationType.Create);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return connectionBatch.Select(c => c.ID).ToArray();
            }
        }

        /// <summary>
        /// Saves the entries a message carries into the vault in one call; the message's entry IDs are mapped
        /// to new ones so the same message can be imported twice.
        /// </summary>
        public override bool SaveConnectionsFromMessage(Connection[] connections, Guid repositoryID, DataSourceMessage message, string selectedGroupName, ConnectionEngine engine)
        {
            if (connections == null)
                return false;

            var idMapping = connections.ToDictionary(c => c.ID.ToString(), _ => Guid.NewGuid().ToString());
            try
            {
                return DaldevelHubDataSourceManager.SaveConnectionsFromMessage(ID, repositoryID, connections, message.ID.GetValueOrDefault(), idMapping);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        /// <summary>Keeps the connections an engine received (or read offline) as the manager's cache for this vault.</summary>
        public void SetConnectionsCache(ConnectionEngine engine, List<Connection> connections)
        {
            var dictionary = new Dictionary<Guid, Connection>();
            foreach (var connection in connections)
            {
                dictionary[connection.ID] = connection;
            }

            DaldevelHubDataSourceManager.SetConnectionCache(ID, (engine ?? Engine).RepositoryID.ToGuid(), dictionary);
        }

        protected override BaseConnectionDataSource Create()
        {
            return new HubConnectionDataSource();
        }

        protected override AttachmentSubDataSource CreateAttachmentSubDataSource() => new HubAttachmentSubDataSource();

        protected override ConnectionOverrideSubDataSource CreateConnectionOverrideSubDataSource() => new HubConnectionOverrideSubDataSource();

        protected override DashboardSubDataSource CreateDashboardSubDataSource() => new HubDashboardSubDataSource();

        protected override DaldevelGatewaySubDataSource CreateDaldevelGatewaySubDataSource() => new HubDaldevelGatewaySubDataSource();

        protected override HandbookSubDataSource CreateHandbookSubDataSource() => new HubHandbookSubDataSource();

        protected override LogSubDataSource CreateLogSubDataSource() => new HubLogSubDataSource();

        protected override MessageSubDataSource CreateMessageSubDataSource() => new HubMessageSubDataSource();

        protected override OfflineSubDataSource CreateOfflineSubDataSource() => new HubOfflineSubDataSource();

        protected override PamAnyIdentityTemplateSubDataSource CreatePamAnyIdentityTemplateSubDataSource() => new HubPamAnyIdentityTemplateSubDataSource();

        protected override PamPropagationScriptsSubDataSource CreatePamPropagationScriptsSubDataSource() => new HubPamPropagationScriptsSubDataSource();

        protected override PamSubDataSource CreatePamSubDataSource() => new HubPamSubDataSource();

        protected override PasswordHistorySubDataSource CreatePasswordHistorySubDataSource() => new HubPasswordHistorySubDataSource();

        protected override SELROVIASubDataSource CreateSELROVIASubDataSource() => new HubSELROVIASubDataSource();

        protected override SecuritySubDataSource CreateSecuritySubDataSource() => new HubSecuritySubDataSource();

        protected override StateSubDataSource CreateStateSubDataSource() => new HubStateSubDataSource();

        protected override TemplateSubDataSource CreateTemplateSubDataSource() => new HubTemplateSubDataSource();

        /// <summary>The current vault's entries as the hub serves them for an export (all of them: no selection).</summary>
        public List<Connection> GetConnectionsForExport()
        {
            return DaldevelHubDataSourceManager.GetConnectionsFromVaultForExport(ID, RepositoryID.ToGuid(), null);
        }

        /// <summary>Signed in when the manager holds both a hub key and a client for this data source.</summary>
        protected override bool GetIsLogged()
        {
            return DaldevelHubDataSourceManager.HasHubKey(ID) && DaldevelHubDataSourceManager.HasClient(ID);
        }
    }
}
