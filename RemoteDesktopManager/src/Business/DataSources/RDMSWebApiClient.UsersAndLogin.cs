namespace Daldevel.RemoteDesktopManager.Business.DataSources;

using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using System;
using System.Threading;
using global::RemoteDesktopManager.Business.Shared.Dashboard;
using global::RemoteDesktopManager.Business.Shared.Models;

public sealed partial class RDMSWebApiClient : IBrarovanPamWebApiClient
{
    public DateTime? GetServerTime()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetServerTime), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            try
            {
                var dataCheck = Guid.NewGuid();

                var result = ExecuteActionData(() => WebClient.GetServerTime(dataCheck));
                // The reply is Base64 text. Its first 16 bytes must hold the GUID sent in this
                // request, in the byte layout that the Guid(byte[]) constructor reads. The bytes
                // after that hold a tick count. A 24-byte reply is 32 Base64 characters: 16 GUID
                // bytes plus 8 tick bytes.
                var buffer = Convert.FromBase64String(result);

                byte[] guidBytes = new byte[16];
                // A reply shorter than 16 bytes makes this length negative, so the array
                // allocation throws and the catch below returns null. Bytes beyond the first eight
                // after the GUID are copied but never read.
                byte[] dateBytes = new byte[buffer.Length - guidBytes.Length];

                Buffer.BlockCopy(buffer, 0, guidBytes, 0, guidBytes.Length);
                Buffer.BlockCopy(buffer, guidBytes.Length, dateBytes, 0, dateBytes.Length);

                var check = new Guid(guidBytes);

                // The GUID echo ties the reply to this exact request. A reply carrying any other
                // GUID is treated as unusable rather than as a time.
                if (dataCheck != check)
                {
                    return null;
                }

                // BitConverter reads the eight bytes in this machine's byte order. Each tick is
                // 100 ns, so 10,000,000 ticks is one second. The result has
                // DateTimeKind.Unspecified. Fewer than eight bytes, or a tick count outside the
                // DateTime range, throws and ends as null.
                return new DateTime(BitConverter.ToInt64(dateBytes, 0));
            }
            catch
            {
                return null;
            }
        }
    }

    public byte[][] GetServerVersions()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetServerVersions), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            try
            {
                return ExecuteActionMultipleData(() => WebClient.GetServerVersions());
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Invokes the web api method GetTeamFolders and returns the result
    /// </summary>
    /// <returns>A paged result of team folders</returns>
    public PamPagedResult<PamTeamFolderViewModel> GetTeamFolders(PamTeamFolderQueryParameters parameters)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetTeamFolders), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // The query parameters are converted to the server's query type before the call, and
            // the reply is converted into a paged result.
            return RDMSPamHelper.ConvertToPageResult<PamTeamFolderViewModel>(this.ExecuteActionData(() => WebClient.GetTeamFolders(RDMSPamHelper.ConvertToBrarovanPamTeamFolderQueryParameters(parameters))));
        }
    }


    /// <summary>
    /// Invokes the web api method GetTodoData and returns the result
    /// </summary>
    /// <returns>An array of TodoEntity available on the repository</returns>
    public TodoEntity[] GetTodoData(RDMSTodoFilter todoFilter)
    {
        // Without a logged-in session no request is sent, and the caller gets an empty array
        // rather than null.
        if (!DataSource.IsLogged) return Array.Empty<TodoEntity>();

        using (Managers.DebugStopwatchManager.Create(nameof(GetTodoData), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return ExecuteActionMultipleData(() => WebClient.GetTodoData(todoFilter));
        }
    }

    /// <summary>
    /// The two-factor methods the server lets its users configure.
    /// </summary>
    public TwoFactorAuthenticationType[] GetTwoFactorSupportedType()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetTwoFactorSupportedType), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionMultipleData(() => WebClient.GetTwoFactorSupportedType());
        }
    }

    /// <summary>
    /// Asks the server to send the signing-in user a new validation code by email.
    /// </summary>
    public void SendValidationCode()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(SendValidationCode), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            _ = this.ExecuteAction(() => WebClient.SendValidationCode());
        }
    }

    public TwoFactorInfo GetTwoFactorInfo(string userSecurityEntityID)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetTwoFactorInfo), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // Guid.Parse runs before any request. A null or non-GUID id throws here and is not
            // caught by this method.
            return this.ExecuteActionData(() => WebClient.GetEncrypted2FAInfo(Guid.Parse(userSecurityEntityID)));
        }
    }

    /// <summary>
    /// Invokes the web api method GetUnassignedAvailableRepositories and returns the result
    /// </summary>
    /// <returns>An array of RepositoryEntity available for the connected user</returns>
    public RepositoryEntity[] GetUnassignedAvailableRepositories()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetUnassignedAvailableRepositories), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // The null-conditional makes the lambda yield null instead of throwing when WebClient
            // is null.
            return this.ExecuteActionMultipleData(() => this.WebClient?.GetRepositories(false, false, true));
        }
    }

    /// <summary>
    /// Invokes the web api method GetUser and returns the result
    /// </summary>
    /// <param name="userId">The user unique id</param>
    /// <returns>The user with details</returns>
    public UserEntity GetUser(Guid userId)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetUser), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            var result = this.ExecuteActionData(() => WebClient.GetUser(userId));
            return result;
        }
    }

    /// <summary>
    /// Invokes the web api method GetUserNames and returns the result
    /// </summary>
    /// <returns>An array of available user names</returns>
    public string[] GetUserNames()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetUserNames), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionMultipleData(() => WebClient.GetUserNames());
        }
    }

    /// <summary>
    /// Invokes the web api method GetUserRoamingSettings and returns the result
    /// </summary>
    /// <param name="settingType">The roaming setting type</param>
    /// <param name="cacheId">The cache identifier</param>
    /// <returns>The user roaming settings if found otherwise null</returns>
    public Server.Models.UserRoamingSettingModel GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetUserRoamingSettings), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionData(() => WebClient.GetUserRoamingSettings(settingType, cacheId));
        }
    }

    public UserEntity[] GetUsers()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetUsers), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return ExecuteActionMultipleData(() => WebClient.GetUsers());
        }
    }

    public UserListItem[] GetUsersList()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetUsersList), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return ExecuteActionMultipleData(() => WebClient.GetUsersList());
        }
    }

    /// <summary>
    /// Invokes the web api method GetUsersPendingVaultAccessRequests and returns the result
    /// </summary>
    /// <returns>An array of RepositoryAccessRequestEntity available for the connected user</returns>
    public RepositoryAccessRequestEntity[] GetUsersPendingVaultAccessRequests(Guid userID)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetUsersPendingVaultAccessRequests), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionMultipleData(() => WebClient.GetUserPendingRepositoryAccessRequests());
        }
    }

    /// <summary>
    /// Invokes the web api method GetUsersWithSubscription and returns the result
    /// </summary>
    /// <returns>An array of user ID available for the connected user</returns>
    public Guid[] GetUsersWithSubscription()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetUsersWithSubscription), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return ExecuteActionMultipleData(() => WebClient.GetUsersWithSubscription());
        }
    }

    /// <summary>
    /// <returns>Summary of the credentials tree accessible by the logged user</returns>
    /// </summary>
    public EntrySummary GetUserVaultCredentialsTree()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetUserVaultCredentialsTree), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionData(() => WebClient.GetUserVaultCredentialTree());
        }
    }


    /// <summary>
    /// Invokes the web api method GetVaultAccessRequest and returns the result
    /// </summary>
    /// <param name="id">The ID of the request</param>
    /// <returns>An instance of RepositoryAccessRequestEntity matching the id</returns>
    public RepositoryAccessRequestEntity GetVaultAccessRequest(Guid id)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetVaultAccessRequest), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionData(() => WebClient.GetRepositoryAccessRequestByID(id));
        }
    }

    /// <summary>
    /// Invokes the web api method GetVaultAccessRequests and returns the result
    /// </summary>
    /// <returns>An array of RepositoryAccessRequestEntity available for the connected user</returns>
    public RepositoryAccessRequestEntity[] GetVaultAccessRequests()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GetVaultAccessRequests), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionMultipleData(() => WebClient.GetRepositoryAccessRequests());
        }
    }

    public Server.ApiWrapper.RDMSWebClient GetWebClient()
    {
        // The client is created lazily once and cached. Later calls reuse it until ResetWebClient
        // clears the field.
        return this.webClient ?? (this.webClient = this.CreateWebClient(false));
    }

    /// <summary>
    /// Invokes the web api method GrantTemporaryAccess and returns the result
    /// </summary>
    /// <param name="accessRequest">The request to change</param>
    /// <returns>True if the save is a success</returns>
    public bool GrantTemporaryAccess(AccessRequestEntity accessRequest, AccessRequestEntity[] linkedRequests = null)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(GrantTemporaryAccess), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            var result = ExecuteAction(() => WebClient.GrantTemporaryAccess(accessRequest, linkedRequests));

            // A null result and any outcome other than Success both count as failure.
            return result != null && result.Result == SaveResult.Success;
        }
    }

    /// <summary>
    /// Invokes the web api method IsPasswordProtected and returns the result
    /// </summary>
    /// <param name="repositoryId">The repository ID</param>
    /// <returns>True if the repository is encrypted</returns>
    public bool IsPasswordProtected(Guid repositoryId)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(IsPasswordProtected), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionData(() => WebClient.IsPasswordProtected(repositoryId));
        }
    }

    /// <summary>
    /// Invokes the web api method LockAccessRequest
    /// </summary>
    /// <param name="id">The access request ID</param>
    public void LockAccessRequest(Guid id)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(LockAccessRequest), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // The server's answer is discarded, so the caller learns nothing about the lock
            // outcome from this method.
            _ = this.ExecuteAction(() => this.WebClient.LockAccessRequest(id));
        }
    }

    /// <summary>
    /// Invokes the web api method LockEdit and returns the result
    /// </summary>
    /// <param name="connectionID">The unique connection ID</param>
    /// <returns>The result of the operation</returns>
    public BaseResultEntity LockEdit(Guid connectionID)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(LockEdit), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionResult(() => this.WebClient.LockEdit(connectionID));
        }
    }


    public void LockVaultAccessRequest(Guid requestId, Guid lockedByID)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(LockVaultAccessRequest), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // The server's answer is discarded, so the caller learns nothing about the lock
            // outcome from this method.
            _ = this.ExecuteAction(() => WebClient.LockRepositoryAccessRequest(requestId, lockedByID));
        }
    }

    public RDMSLoginInfo Login(string userName, Server.ApiWrapper.Models.LoginParameters parameters, CancellationToken? cancellationToken = null)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(Login), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            var serverInfo = this.DataSource.ServerInfo;

            // A failed server probe is rethrown before any login traffic, so the caller sees the
            // original connection error instead of a generic login failure.
            if (serverInfo.Failed && serverInfo.Exception != null)
            {
                throw serverInfo.Exception;
            }

            // The local machine and Windows user names are stamped on every login, overwriting
            // whatever the caller put in these fields.
            parameters.LocalMachineName = Environment.MachineName;
            parameters.LocalUserName = Managers.SecurityManager.CurrentWindowsUserName;

            // This goes through GetWebClient, so a client is built on first login or after
            // ResetWebClient.
            var result = this.ExecuteAction(() => this.GetWebClient().LoginWithPartial(userName, parameters, cancellationToken));

            // A reply without data is reported as a Failed login rather than passed to
            // ToRDMSLogin.
            if (result.Data == null)
            {
                return new RDMSLoginInfo()
                {
                    Result = ServerLoginResult.Failed
                };
            }

            // The server's login data is converted into the client-side login info before it is
            // returned.
            return ToRDMSLogin(result.Data);
        }
    }

    /// <summary>
    /// Invokes the web api method LogOut
    /// </summary>
    public void LogOff(bool clearAuthContext = true)
    {
        using (Managers.DebugStopwatchManager.Create($"{nameof(LogOff)} {nameof(clearAuthContext)}: {clearAuthContext}", true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // With no client ever created there is no session to end, so no request is made.
            if (this.webClient == null) return;

            try
            {
                // When clearAuthContext is false this method makes no server call and only records
                // the timing. The flag is part of the timing label so the two modes can be told
                // apart.
                if (clearAuthContext)
                {
                    this.webClient.LogOut();
                }
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
            }
        }
    }

    /// <summary>
    /// Invokes the web api method MarkAsClosed and returns the result
    /// </summary>
    /// <param name="connectionID">The connection ID</param>
    /// <returns>The result of the operation</returns>
    public BaseResultEntity MarkAsClosed(Guid connectionID)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(MarkAsClosed), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionResult(() => this.WebClient.MarkAsClosed(connectionID));
        }
    }

    /// <summary>
    /// Invokes the web api method MarkAsClosedRunnings and returns the result
    /// </summary>
    /// <param name="connectionID">The connection ID</param>
    /// <returns>The result of the operation</returns>
    public BaseResultEntity MarkAsClosedRunnings(Guid connectionID)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(MarkAsClosedRunnings), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionResult(() => this.WebClient.MarkAsClosedRunnings(connectionID));
        }
    }

    /// <summary>
    /// Invokes the web api method ReleaseLockEdit and returns the result
    /// </summary>
    /// <param name="connectionID">The unique connection ID</param>
    /// <returns>The result of the operation</returns>
    public BaseResultEntity ReleaseLockEdit(Guid connectionID)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(ReleaseLockEdit), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionResult(() => this.WebClient.ReleaseLockEdit(connectionID));
        }
    }

    /// <summary>
    /// Invokes the web api method ReportAnIssue and returns the result
    /// </summary>
    /// <param name="issue">The model of the Issue to sent</param>
    /// <returns>The result of the operation</returns>
    public BaseResultEntity ReportAnIssue(Issue issue)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(ReportAnIssue), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionResult(() => this.WebClient.ReportAnIssue(issue));
        }
    }

    public BaseResultEntity ResetPamCredentialPassword(Guid id)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(ResetPamCredentialPassword), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // The result type is named explicitly for ExecuteActionResult here, unlike the other
            // result-returning calls in this file.
            return this.ExecuteActionResult<InfoDataEntity<object>>(() => WebClient.ResetPamCredentialPassword(id));
        }
    }

    public void ResetServerCache(ServerCacheElement cacheElement)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(ResetServerCache), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // This call is not wrapped in an ExecuteAction helper, so exceptions from
            // InvalidateCacheElement reach the caller directly.
            this.WebClient.InvalidateCacheElement(cacheElement);
        }
    }

    public void ResetWebClient()
    {
        using (Managers.DebugStopwatchManager.Create(nameof(ResetWebClient), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // The dropped client is not logged out here, and the next GetWebClient call builds a
            // new one. UserCanceled is cleared as well, so a fresh client starts without a pending
            // cancel.
            this.webClient = null;
            this.UserCanceled = false;
        }
    }

    /// <summary>
    /// Invokes the web api method SaveAccessRequest
    /// </summary>
    /// <param name="accessRequest">The request to change</param>
    public void SaveAccessRequest(AccessRequestEntity accessRequest, AccessRequestEntity[] linkedRequests = null)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(SaveAccessRequest), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // The server's answer is discarded, and the method returns nothing.
            _ = this.ExecuteAction(() => this.WebClient.SaveAccessRequest(accessRequest, linkedRequests));
        }
    }

    public BaseResultEntity SaveAccount(UserProfileModel accountInfo)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(SaveAccount), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionResult(() => this.WebClient.SaveAccount(accountInfo));
        }
    }

    public BaseResultEntity SaveAttachment(AttachmentItem attachment, CancellationToken? cancellationToken = null)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(SaveAttachment), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // The cancellation token is forwarded to the web client, so an upload can be cancelled
            // by the caller.
            return this.ExecuteActionResult(() => this.WebClient.SaveAttachment(attachment, cancellationToken));
        }
    }

    /// <summary>
    /// Invokes the web api method SaveConnection and returns the result
    /// </summary>
    /// <param name="connection">The connection to change</param>
    /// <returns>The result of the operation</returns>
    public BaseResultEntity SaveConnection(ConnectionInfoEntity connection)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(SaveConnection), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // This uses ExecuteAction rather than ExecuteActionResult. The value it returns is
            // handed back to the caller unchanged.
            return this.ExecuteAction(() => this.WebClient.SaveConnection(connection));
        }
    }

    /// <summary>
    /// Invokes the web api method SaveConnectionOverride and returns the result
    /// </summary>
    /// <param name="connectionOverride">The connection override to update</param>
    /// <returns>The result of the operation</returns>
    public BaseResultEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connectionOverride)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(SaveConnectionOverride), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionResult(() => this.WebClient.SaveConnectionOverride(connectionOverride));
        }
    }

    /// <summary>
    /// Invokes the web api method SaveConnections and returns the result
    /// </summary>
    /// <param name="connectionInfos">An array of ConnectionInfoEntity containing the connections to change</param>
    /// <returns>The result of the operation</returns>
    public BaseResultEntity SaveConnections(ConnectionInfoEntity[] connectionInfos)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(SaveConnections), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // This uses ExecuteAction rather than ExecuteActionResult. The value it returns is
            // handed back to the caller unchanged.
            return this.ExecuteAction(() => this.WebClient.SaveConnections(connectionInfos));
        }
    }

    /// <summary>
    /// Invokes the web api method SaveCustomDashboardLayout
    /// </summary>
    /// <param name="userId">The user ID</param>
    /// <param name="layout">The dashboard layout to save</param>
    public void SaveDashboardWidgetLayout(Guid userId, DashboardWidgetVaultLayout layout)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(SaveDashboardWidgetLayout), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            // The arguments are passed to the server in the order layout, then user ID, which is
            // the reverse of this method's parameters.
            _ = this.ExecuteAction(() => WebClient.SaveCustomDashboardLayout(layout, userId));
        }
    }

    /// <summary>
    /// Invokes the web api method SaveDataSourceSettings and returns the result
    /// </summary>
    /// <param name="dataSourceSettings">The settings to change</param>
    /// <returns>The result of the operation</returns>
    public BaseResultEntity SaveDataSourceSettings(DataSourceSettingsEntity dataSourceSettings)
    {
        using (Managers.DebugStopwatchManager.Create(nameof(SaveDataSourceSettings), true, ProfilerLevel.RepositoryContent, prefix: DEBUG_PREFIX))
        {
            return this.ExecuteActionResult(() => this.WebClient.SaveDataSourceSettings(dataSourceSettings));
        }
    }
}
