/*
 * Read-only queries of the server's web API, with most methods wrapping a single WebClient call in
 * a debug stopwatch scope. The call runs through ExecuteActionData, ExecuteActionMultipleData or
 * ExecuteAction, and the method returns what comes back. A few methods add their own handling.
 * Credential details arrive as raw bytes and are deserialized, and an "errorMessage" from the
 * server becomes an exception. GetData chooses between a full and a safe fetch by vault type and
 * server capability. Gateways are filtered by farm membership, log entries default to an empty
 * array, and login info maps to an error result when no data returns.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json.Nodes;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Server.ApiWrapper.Models.Gateway;
using Newtonsoft.Json;
using RemoteDesktopManager.Business.Shared.Dashboard;


namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Gateway = Daldevel.Server.ApiWrapper.Models.Gateway.Gateway;

    public sealed partial class RDMSWebApiClient : IBrarovanPamWebApiClient
    {
        public ConnectionHandbookPage GetConnectionHandbookPage(Guid connectionId, Guid pageId)
        {
            // The discard-named using declaration keeps the stopwatch alive until the method
            // returns, so the timed span covers the whole server round trip. The same pattern,
            // with the method's own name as the label, repeats in most methods below.
            using var _ = DebugStopwatchManager.Create(nameof(GetConnectionHandbookPage), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // ExecuteActionData hands back the call's data directly. GetEntrySensitive and GetData
            // use ExecuteAction instead and read .Data from the returned wrapper themselves.
            return ExecuteActionData(() => WebClient.GetConnectionHandbookPage(connectionId, pageId));
        }

        public ConnectionHandbookPage[] GetConnectionHandbookPages(Guid connectionID)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetConnectionHandbookPages), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetConnectionHandbookPages(connectionID));
        }
        
        public ConnectionHandbookPageHistory[] GetConnectionHandbookPagesHistory(Guid connectionID)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetConnectionHandbookPagesHistory), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetConnectionHandbookPagesHistory(connectionID));
        }

        public string GetConnectionOverridesHash()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetConnectionOverridesHash), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionData(() => WebClient.GetConnectionOverridesHash());
        }

        public ConnectionInfoEntity[] GetConnectionsWithMultiVaultFilter(Guid[] repositoryIDs, MultiVaultSearchItemParameters searchParameters)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetConnectionsWithMultiVaultFilter), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetConnectionsWithMultiVaultFilter(repositoryIDs, searchParameters));
        }

        public ConnectionType[] GetConnectionTypes(Guid[] repositoryIDs)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetConnectionTypes), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetConnectionTypes(repositoryIDs));
        }

        public CredentialEntryDetails GetCredentialEntryDetails(Guid connectionId)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetCredentialEntryDetails), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // The server returns this payload as raw bytes rather than a typed object, so
            // deserialization happens here. A null payload short-circuits to a null result before
            // any parsing.
            var json = ExecuteActionData(() => WebClient.GetCredentialEntryDetails(connectionId));
            if (json == null)
            {
                return null;
            }

            CredentialEntryDetails result;
            try
            {
                // Deserializing into CredentialEntryDetails throws InvalidOperationException when
                // the bytes hold something else, which the catch below treats as a possible server
                // error body.
                result = (CredentialEntryDetails)SerializationManager.LoadObjectFromBytes(json, typeof(CredentialEntryDetails));
            }
            catch (InvalidOperationException)
            {
                // The bytes are decoded as UTF-8 JSON and searched for a top-level "errorMessage"
                // property. For example, a body of {"errorMessage":"Access denied"} surfaces as an
                // Exception with the message "Access denied".
                var json2 = Encoding.UTF8.GetString(json);
                var node = JsonNode.Parse(json2);
                var error = node?["errorMessage"]?.ToString();
                if (!string.IsNullOrWhiteSpace(error))
                    throw new Exception(error);
                // With no usable error text, the bare throw rethrows the original
                // InvalidOperationException with its stack trace intact.
                throw;
            }
            return result;
        }

        public EntrySummary GetCredentialsTree(Guid repositoryId)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetCredentialsTree), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionData(() => WebClient.GetCredentialTree(repositoryId));
        }

        public UserEntity GetCurrentUser(string password)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetCurrentUser), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // Login parameters carry the supplied password together with the local machine name
            // and the current Windows user name, so the server receives the client's identity
            // alongside the credential.
            var @params = new LoginParameters { Password = password, LocalMachineName = Environment.MachineName, LocalUserName = SecurityManager.CurrentWindowsUserName };
            return ExecuteActionData(() => WebClient.GetCurrentUser(@params));
        }

        public DashboardWidgetVaultLayout GetDashboardWidgetLayout(Guid vaultLayoutId, Guid userId, Guid vaultId)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetDashboardWidgetLayout), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionData(() => WebClient.GetCustomDashboardLayout(vaultLayoutId, userId, vaultId));
        }

        public DataSourceSettingsEntity GetData(string proxyConnectionCacheID, byte[] version, string repositoryID)
        {
            // The stopwatch is named here, not discarded, because its Count is set to the number
            // of returned connections at the end.
            using var stopwatch = DebugStopwatchManager.Create(nameof(GetData), true, ProfilerLevel.Datasource, prefix: DEBUG_PREFIX);
            var options = new DataOptionsEntity
            {
                ConnectionCacheID = proxyConnectionCacheID,
                Version = version,
                RepositoryID = repositoryID
            };

            // A pending user cancel is checked before any server call and yields null, the same
            // value returned for a failed fetch.
            if (UserCanceled)
            {
                return null;
            }
            
            Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<DataSourceSettingsEntity> result;
            // The full GetData call is used for a repository ID that parses as a Guid, isn't the
            // global repository and isn't a Personal vault. An unknown repository also takes this
            // branch, because GetRepository returning null makes the whole ?. chain null, and null
            // differs from Personal.
            if (Guid.TryParse(repositoryID, out var repoGuid) && repoGuid != RepositoryConsts.GlobalRepositoryID && GetRepository(repoGuid)?.RepositorySettings.VaultType != VaultType.Personal)
            {
                result = ExecuteAction(() => WebClient?.GetData(options));
            }
            else if (!DataSource.ServerInfo.SupportsPartialSensitives || options.RepositoryID == RepositoryConsts.GlobalRepositoryID.ToString())
            {
                result = ExecuteAction(() => WebClient?.GetData(options));
            }
            else
            {
                // GetDataSafe is reached only for a Personal vault or non-Guid ID, on a server
                // that supports partial sensitives, and for a repository that isn't global. For
                // example, a Personal vault's Guid on such a server ends here.
                result = ExecuteAction(() => WebClient?.GetDataSafe(options));
            }

            // A missing result and a non-success result both log at debug level and return null,
            // so callers can't tell them apart from a cancel.
            if (result == null)
            {
                LogManager.LogDebug("WebClient.GetData returned null");
                return null;
            }

            if (result.Result != SaveResult.Success)
            {
                LogManager.LogDebug($"WebClient.GetData returned error: {result.Result} ({result.ErrorMessage ?? string.Empty})");
                return null;
            }

            // The stopwatch count records how many connections came back, or 0 when the
            // Connections array is null.
            stopwatch.Count = result.Data.Connections?.Length ?? 0;
            return result.Data;
        }

        public DataSourceInfoEntity GetDataSourceInfo()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetDataSourceInfo), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionData(() => WebClient.GetDataSourceInfo());
        }

        public DataSourceLicense[] GetDataSourceLicenses()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetDataSourceLicenses), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetDataSourceLicenses());
        }

        public DataSourcePermissionModel GetDataSourcePermissions()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetDataSourcePermissions), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionData(() => WebClient.GetDataSourcePermissions());
        }

        public DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetDataSourceSettingHistories), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetDataSourceSettingHistories());
        }

        /// <summary>
        /// The int argument is forwarded unchanged as the identifier of the history record whose
        /// data is returned as a string.
        /// </summary>
        public string GetDataSourceSettingHistoryData(int historyData)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetDataSourceSettingHistoryData), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionData(() => WebClient.GetDataSourceSettingHistoryData(historyData));
        }

        public DataSourceSettings GetDataSourceSettings()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetDataSourceSettings), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // This passes false to the shared settings call, and GetEditDataSourceSettings below
            // passes true. The two methods differ only in that flag.
            return ExecuteActionData(() => WebClient.GetDataSourceSettings(false));
        }

        /// <summary>
        /// Whether the server requires two-factor checks to come from an allowed public address.
        /// </summary>
        public bool GetForcePublicIPValidation()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetForcePublicIPValidation), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // The boolean comes straight from the unwrapped server result.
            return ExecuteActionData(() => WebClient.GetForcePublicIPValidation());
        }

        public Gateway[] GetDaldevelGateways()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetDaldevelGateways), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // Gateways that have a GatewayFarmId are dropped, so only gateways outside any farm
            // are returned.
            return ExecuteActionMultipleData(() => WebClient.GetDaldevelGateways()).Where(g => !g.GatewayFarmId.HasValue).ToArray();
        }

        public DataSourceSettings GetEditDataSourceSettings()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetEditDataSourceSettings), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // This is the same server call as GetDataSourceSettings, but with the flag set to
            // true.
            return ExecuteActionData(() => WebClient.GetDataSourceSettings(true));
        }

        public string GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateAttachmentType, bool offlineCacheSync)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetEmbeddedAttachment), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // The attachment type enum is converted to its string form by AttachmentManager before
            // it is sent, because the web call takes a string.
            return ExecuteActionData(() => WebClient.GetEmbeddedAttachment(connectionID, AttachmentManager.ToPrivateAttachmentTypeString(privateAttachmentType), offlineCacheSync));
        }

        public ConnectionInfoEntity GetEntrySensitive(Guid entryId)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetEntrySensitive), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // ExecuteAction returns the result wrapper, and the null-conditional access yields
            // null when no wrapper comes back.
            var sensitive = ExecuteAction(() => WebClient.GetEntrySensitive(entryId));
            return sensitive?.Data;
        }

        public Gateway GetGateway(Guid gatewayId)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetGateway), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionData(() => WebClient.GetGateway(gatewayId));
        }

        public string[] GetGroupNames()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetGroupNames), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetGroupNames());
        }

        public ConnectionHandbookPage[] GetHandbookPagesWithFilter(string filter)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetHandbookPagesWithFilter), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // Only the text filter is supplied here, and the two remaining parameters of the web
            // call are passed as null.
            return ExecuteActionMultipleData(() => WebClient.GetHandbookPagesWithFilter(filter, null, null));
        }

        public ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetHistory), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetHistory(connectionID));
        }

        public ConnectionHistoryEntity[] GetHistoryDeleted(Guid repositoryID)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetHistoryDeleted), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetHistoryDeleted(repositoryID));
        }

        public ConnectionStateInformationDetail GetLockEdit(Guid connectionID)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetLockEdit), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionData(() => WebClient.GetLockEdit(connectionID));
        }

        public ConnectionLogEntity[] GetLogEntries(LogFilterEntity logFilter)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetLogEntries), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // Unlike the other multi-item queries in this class, a null result is replaced by an
            // empty array, so callers can enumerate the log entries without a null check.
            return ExecuteActionMultipleData(() => WebClient.GetLogEntries(logFilter)) ?? Array.Empty<ConnectionLogEntity>();
        }

        public LoginAttemptEntity[] GetLoginAttempt(LoginAttemptFilterEntity filter)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetLoginAttempt), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetLoginAttempt(filter));
        }

        public RDMSLoginInfo GetLoginInfo()
        {
            // This method calls GetWebClient() rather than the WebClient property and opens no
            // stopwatch. Missing data becomes an RDMSLoginInfo whose Result is Error, and anything
            // else is converted by ToRDMSLogin.
            var data = ExecuteActionData(() => GetWebClient().LoginInfoData());
            return data == null
                ? new RDMSLoginInfo { Result = ServerLoginResult.Error }
                : ToRDMSLogin(data);
        }
        public LogMessageEntity[] GetLogMessages(LogServerFilter filter)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetLogMessages), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetLogMessages(filter));
        }

        public string[] GetLogProfilers()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetLogProfilers), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetLogProfilers());
        }

        public string[] GetMachineNames()
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetMachineNames), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            return ExecuteActionMultipleData(() => WebClient.GetMachineNames());
        }

        public byte[] GetMaxSessionVersion(string repositoryID)
        {
            using var _ = DebugStopwatchManager.Create(nameof(GetMaxSessionVersion), true, ProfilerLevel.DatasourceGet, prefix: DEBUG_PREFIX);
            // The repository is identified by its string form here, as in GetData, and the version
            // comes back as a byte array.
            return ExecuteActionData(() => WebClient.GetMaxSessionVersion(repositoryID));
        }
    }
}
