/*
 * Forwards data-access requests to the server through the RDMSWebClient held by this partial
 * class, and builds and configures that client. Each public method opens a debug stopwatch, then
 * hands a lambda that calls WebClient to one of the ExecuteAction helpers, which run it and return
 * the result, data or nothing. The client is built from the DataSource settings and gets the
 * client-certificate options, UI callbacks, Windows authentication and profiler flag.
 * ConfigureWebClient can later apply the profiler and certificate settings again to the client
 * already stored in webClient. WebException and HttpRequestException handlers turn name-resolution
 * and connection failures into TryGoOfflineException, and the profiler-log helper copies
 * server-side logs into the local profiler.
 */
using System;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Daldevel.Utils;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Server.Models;
using Daldevel.Server.Models.Shared.Models.SecureMessage;
using Daldevel.Server.V2.Infractructure.Models;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using System.Threading;
using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public sealed partial class RDMSWebApiClient : IBrarovanPamWebApiClient
{
    #region DataAccess

    /// <summary>
    /// Every data-access method follows this shape: the stopwatch is declared with using, so it is
    /// disposed when the method returns and its timing covers the whole helper call, including
    /// result handling.
    /// </summary>
    public BaseResultEntity SavePermissions(DataSourcePermissionModel model)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        // The lambda defers reading WebClient until the helper invokes it, so the property is read
        // inside the helper.
        return ExecuteActionResult(() => WebClient.SaveDataSourcePermissions(model));
    }

    public BaseResultEntity SaveRepository(RepositoryEntity repository)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.SaveRepository(repository));
    }

    public BaseResultEntity SaveRepositoryRoles(Guid repositoryId, RepositoryAssignmentEntity[] rolesAssigment)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.SaveRepositoryRoles(repositoryId, rolesAssigment));
    }

    public BaseResultEntity SaveRepositoryUsers(Guid repositoryId, RepositoryAssignmentEntity[] usersAssigment)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.SaveRepositoryUsers(repositoryId, usersAssigment));
    }

    public BaseResultEntity SaveSharedSettings(SharedSetting[] sharedSettings)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        // Only SharedSettings is set on the patch model, so this and SaveUsageProfile both go
        // through PatchUserProfile, each filling a different member.
        return ExecuteActionResult(() => WebClient.PatchUserProfile(new UserProfilePatchModel { SharedSettings = sharedSettings }));
    }

    public BaseResultEntity SaveTodo(TodoEntity todo)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.SaveTodo(todo));
    }

    public BaseResultEntity SaveUsageProfile(UsageProfile usageProfile)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.PatchUserProfile(new UserProfilePatchModel { UsageProfile = usageProfile }));
    }

    /// <summary>An administrator sets a user's password (a local or database user of the server).</summary>
    public BaseResultEntity ChangeUserPassword(Guid userId, string newPassword)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.ChangeUserPassword(userId, newPassword));
    }

    public BaseResultEntity SaveUser(UserEntity user, SaveUserElement saveElement)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.SaveUser(user, saveElement));
    }

    public BaseResultEntity SaveUserRoamingSetting(UserRoamingSettingModel roamingSetting)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.SaveUserRoamingSetting(roamingSetting));
    }

    public BaseResultEntity SaveUserSettings(string xml)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.SaveUserSettings(xml));
    }

    public void SendSecureMessage(SecureMessageSaveModel message)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        // Methods that return void call ExecuteAction and discard whatever it returns.
        ExecuteAction(() => WebClient.SendSecureMessage(message));
    }

    public void SetSecureMessageRead(string id)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        ExecuteAction(() => WebClient.SetSecureMessageRead(id));
    }

    public void SetSecureMessageUnread(string id)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        ExecuteAction(() => WebClient.SetSecureMessageUnread(id));
    }

    public ServerUserType[] SupportedServerUserTypes()
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        // ExecuteActionMultipleData returns the array produced by the web client call.
        return ExecuteActionMultipleData(() => WebClient.SupportedServerUserTypes());
    }

    /// <summary>
    /// Reports whether a web client can be obtained, using canGetWebClient as a reentrancy guard.
    /// If the flag is already false, the method returns false without touching WebClient.
    /// </summary>
    public bool TouchProxy()
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        if (canGetWebClient == false)
        {
            return false;
        }

        // The flag is cleared while the WebClient property is read, so a nested TouchProxy during
        // that read returns false instead of recursing. The finally block sets the flag back to
        // true even if the getter throws.
        canGetWebClient = false;
        try
        {
            // Reading the property may itself create the client. The result is true only when a
            // non-null client comes back.
            return WebClient != null;
        }
        finally
        {
            canGetWebClient = true;
        }
    }

    public void UnlockAccessRequest(Guid id)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        ExecuteAction(() => WebClient.UnlockAccessRequest(id));
    }

    public void UnlockVaultAccessRequest(Guid requestId)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        ExecuteAction(() => WebClient.UnlockRepositoryAccessRequest(requestId));
    }

    public bool UnsealConnection(Business.Connection connection)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        // The pattern match returns false both for a null result and for any Result other than
        // SaveResult.Success.
        var result = ExecuteAction(() => WebClient.UnsealConnection(connection.IDString));
        return result is { Result: SaveResult.Success };
    }

    public void UpdateAccessRequestStatus(Guid id, AccessRequestStatus status)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        ExecuteAction(() => WebClient.UpdateAccessRequestStatus(id, status));
    }

    public ConnectionHandbookPage UpdateConnectionHandbookPage(ConnectionHandbookPage connectionHandbookPage)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionData(() => WebClient.UpdateConnectionHandbookPage(connectionHandbookPage));
    }

    public BaseResultEntity UpdateConnectionHandbookPageSummaries(ConnectionHandbookPageSummary[] summaries)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.UpdateConnectionHandbookPageSummaries(summaries));
    }

    public BaseResultEntity UpdateCustomImage(CustomImage customImage)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.UpdateCustomImage(customImage));
    }

    public BaseResultEntity UpdateEntryTemplate(ConnectionInfoEntity connection)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.UpdateEntryTemplate(connection));
    }

    public BaseResultEntity UpdateGlobalEntry(ConnectionInfoEntity connection)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.UpdateGlobalEntry(connection));
    }

    public BaseResultEntity UpdateLogEntry(ConnectionLogEntity logEntry)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.UpdateLogEntry(logEntry));
    }

    public BaseResultEntity UpdateLogEntryEnd(LogConnectionClosedInfo logEntryId, DateTime endDateTime, string closePrompt)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.UpdateLogEntryEnd(logEntryId.ToEntity()));
    }

    public BaseResultEntity UpdatePasswordConfiguration(Business.PasswordConfiguration passwordConfiguration)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.UpdatePasswordConfiguration(passwordConfiguration));
    }

    public void UpdateVaultAccessRequest(RepositoryAccessRequestEntity request)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        ExecuteAction(() => WebClient.UpdateRepositoryAccessRequest(request));
    }

    public void UpdateVaultAccessRequestStatus(Guid id, AccessRequestStatus status)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        ExecuteAction(() => WebClient.UpdateRepositoryAccessRequestStatus(id, status));
    }

    /// <summary>
    /// The token is nullable and defaults to null. It is passed to the web client as is.
    /// </summary>
    public BaseResultEntity UploadAttachmentDocument(Guid attachmentID, byte[] data, System.Threading.CancellationToken? cancellationToken = default)
    {
        using var sw = DebugStopwatchManager.Create(prefix: DEBUG_PREFIX);
        return ExecuteActionResult(() => WebClient.UploadAttachmentDocument(attachmentID, data, cancellationToken));
    }

    #endregion

    /// <summary>
    /// Applies the chosen client-certificate mode to a client and does nothing when the client is
    /// null. Automatic only sets the option. Manual also looks the thumbprint up in the current
    /// user's personal store. Any other enum value leaves the client unchanged.
    /// </summary>
    private static void InitialiseClientAuthentication(RDMSWebClient client, ClientCertificateAuthentication clientAuthentication, string thumbprint)
    {
        if (client == null)
        {
            return;
        }

        switch (clientAuthentication)
        {
            case ClientCertificateAuthentication.Automatic:
                client.ClientCertificateOption = ClientCertificateOption.Automatic;
                break;
            case ClientCertificateAuthentication.Manual:
                client.ClientCertificateOption = ClientCertificateOption.Manual;
                X509Store userMyStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // OpenExistingOnly opens the store without creating it when it does not exist.
                userMyStore.Open(OpenFlags.OpenExistingOnly);
                try
                {
                    // Passing false for validOnly means expired or untrusted certificates with the
                    // thumbprint are still returned.
                    X509Certificate2Collection rdmClientAuthCollection = userMyStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

                    // When nothing matches, the miss is only logged at debug level and
                    // ClientCertificate keeps whatever value it had. Otherwise the first match is
                    // used.
                    if (rdmClientAuthCollection.Count < 1)
                    {
                        LogManager.LogDebug(MsgResources.DPSClientAuthNoMatchingCertificateFound);
                    }
                    else
                    {
                        client.ClientCertificate = rdmClientAuthCollection[0];
                    }
                }
                finally
                {
                    // Closing the store in finally releases it even if Find throws.
                    userMyStore.Close();
                }

                break;
        }
    }

    #region Private Methods

    /// <summary>
    /// Applies the profiler flag and certificate settings again to the already-created client. It
    /// is a no-op until webClient has been assigned.
    /// </summary>
    private void ConfigureWebClient()
    {
        if (webClient == null)
        {
            return;
        }

        webClient.ProfilerEnabled = ProfileManager.IsRemoteEnabled;
        InitialiseClientAuthentication(webClient, ClientCertificateAuthentication, ClientCertificateThumbprint);
    }

    /// <summary>
    /// Builds a new client for the current DataSource. The base address is the Server string with
    /// ApiRoute appended by plain concatenation, so the two must already fit together.
    /// </summary>
    private RDMSWebClient CreateWebClient(bool anonymous)
    {
        var preAuthConfig = GetPreAuthenticationProxyConfiguration(DataSource);
        var url = DataSource.Server + ApiRoute;

        Action<string, DebugLevel> logAction = (message, level) => LogManager.LogDebug(message, level);

        // Inside PowerShell the reported application is the literal "Powershell"; elsewhere it is
        // the descriptor's client application.
        var application = PowerShellManager.IsPowerShell ? "Powershell" : ApplicationManager.Descriptor.ClientApplication.ToString();
        var version = ApplicationManager.Version;
        var platform = ApplicationManager.Descriptor.ClientPlatform.ToString();
        // An anonymous client gets a null token store instead of tokenStore. The last argument is
        // a lambda, so the WebRequest debug-level check is evaluated each time the client calls it
        // rather than once here.
        var client = new RDMSWebClient(url, logAction, Timeout, application, version, platform, anonymous ? null : tokenStore, preAuthConfig, () => OptionManager.Options.IsDebugLevel(DebugLevel.WebRequest));
        SetUiCallbacks(client);
        InitialiseClientAuthentication(client, ClientCertificateAuthentication, ClientCertificateThumbprint);
        client.UseWindowsAuthentication = DataSource.UseWindowsAuthentication;
        client.ProfilerEnabled = ProfileManager.IsRemoteEnabled;
        return client;
    }

    /// <summary>
    /// Logs a silent error when an action returned null. The delegate's method name is extracted by
    /// reflection and appended to "WebAPI" only while profiling or WebApi debug logging is on.
    /// Otherwise the message is just "WebAPI returned null."
    /// </summary>
    private static void LogActionReturnedNullError<T>(ExecuteActionDelegate<T> action) where T : BaseResultEntity
    {
        var name = "WebAPI";
        if (DebugStopwatchManager.IsProfilingEnabled || OptionManager.Options.IsDebugLevel(DebugLevel.WebApi))
        {
            name += "." + ReflectionUtils.ExtractDelegateMethodName(action);
        }
        LogManager.LogSilentError($"{name} returned null.");
    }

    /// <summary>
    /// Only NameResolutionFailure and ConnectFailure are rethrown, as TryGoOfflineException
    /// carrying the original message. A null exception or any other status returns without
    /// throwing, leaving the caller to deal with it.
    /// </summary>
    private static void HandleWebException(WebException webException)
    {
        if (webException == null)
        {
            return;
        }

        switch (webException.Status)
        {
            case WebExceptionStatus.NameResolutionFailure:
            case WebExceptionStatus.ConnectFailure:
                throw new Business.TryGoOfflineException(webException.Message);
        }
    }

    /// <summary>
    /// Same rule as HandleWebException, keyed on HttpRequestError: only NameResolutionError and
    /// ConnectionError become TryGoOfflineException.
    /// </summary>
    private static void HandleHttpRequestException(HttpRequestException httpRequestException)
    {
        if (httpRequestException == null)
        {
            return;
        }

        switch (httpRequestException.HttpRequestError)
        {
            case HttpRequestError.NameResolutionError:
            case HttpRequestError.ConnectionError:
                throw new Business.TryGoOfflineException(httpRequestException.Message);
        }
    }

    /// <summary>
    /// Copies server-side profiler logs into the local profiler, only when remote profiling is
    /// enabled.
    /// </summary>
    private static void ProcessProfilerLogs(BaseResultEntity result)
    {
        if (!ProfileManager.IsRemoteEnabled)
        {
            return;
        }

        // A null result or null ProfilerLogs falls back to an empty collection, so nothing is
        // logged. Each entry is prefixed with "REMOTE: ".
        var logs = result?.ProfilerLogs ?? [];
        logs.ForEach(l => ProfileManager.LogDebug("REMOTE: " + l));
    }

    /// <summary>
    /// Maps the data source's pre-authentication fields onto the proxy configuration. ProxyUrl
    /// reuses the same Server value that CreateWebClient uses for the base address, and UserName is
    /// passed as the forced user name.
    /// </summary>
    private static PreAuthenticationProxyConfiguration GetPreAuthenticationProxyConfiguration(RDMSConnectionDataSource dataSource) => new()
    {
        IsEnabled = dataSource.UsePreAuthenticationProxy,
        UsePreAuthUserForBRAROVANConnection = dataSource.UsePreAuthenticatedUserForBRAROVANConnection,
        ProxyUrl = dataSource.Server,
        Token = dataSource.PreAuthToken,
        TokenId = dataSource.PreAuthTokenId,
        ExpiresOn = dataSource.PreAuthTokenExpiresOn,
        AlwaysAskUsername = dataSource.AlwaysAskUsername,
        ForcedUserName = dataSource.UserName,
        SetDataSourcePreAuthToken = dataSource.SetPreAuthTokens,
    };

    #endregion
}
