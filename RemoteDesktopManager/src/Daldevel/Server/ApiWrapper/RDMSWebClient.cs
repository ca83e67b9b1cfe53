// Stand-in for the maker's server client SDK (Daldevel.Server.ApiWrapper), which is not to be had: the web API client
// of the maker's server. Each call is one JSON POST to the server's api route named after the call, with the arguments
// as the body, and the answer is read back into the result type. A status other than 2xx throws HttpRequestException.
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Daldevel.Server.ApiWrapper
{
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Business.Models;
    using Daldevel.RemoteDesktopManager.Business.Models.DPS;
    using Daldevel.RemoteDesktopManager.Business.Results;
    using global::RemoteDesktopManager.Business.Shared.Dashboard;
    using global::RemoteDesktopManager.Business.Shared.Models;
    using Daldevel.Server.V2.Infractructure.Models;
    using System.Security;
    using Daldevel.Server.ApiWrapper.Models;
    using Daldevel.Server.ApiWrapper.Models.Gateway;
    using Daldevel.Server.ApiWrapper.Paging;
    using Daldevel.Server.Models;
    using Daldevel.Server.Models.Shared.Models.SecureMessage;
    using Daldevel.Server.Models.Shared.Models.SecureMessage.Attachment;
    using Gateway = Daldevel.Server.ApiWrapper.Models.Gateway.Gateway;
    using Daldevel.Server.Pam.Dto;
    using Daldevel.Server.Pam.Dto.Log;
    using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;

    public class RDMSWebClient
    {
        private readonly string baseUrl;
        private readonly Action<string, DebugLevel> logAction;
        private readonly int timeout;
        private readonly string application;
        private readonly string version;
        private readonly string platform;
        private readonly IOAuthTokenStore tokenStore;
        private readonly Func<bool> logRequests;

        /// <param name="timeout">Minutes a request may take.</param>
        public RDMSWebClient(string url, Action<string, DebugLevel> logAction, int timeout, string application, string version, string platform,
            IOAuthTokenStore tokenStore, PreAuthenticationProxyConfiguration preAuthenticationProxyConfiguration, Func<bool> logRequests)
        {
            baseUrl = url.TrimEnd('/') + "/";
            this.logAction = logAction;
            this.timeout = timeout;
            this.application = application;
            this.version = version;
            this.platform = platform;
            this.tokenStore = tokenStore;
            PreAuthenticationProxyConfiguration = preAuthenticationProxyConfiguration;
            this.logRequests = logRequests;
        }

        public string BearerToken { get; set; }

        public X509Certificate2 ClientCertificate { get; set; }

        public ClientCertificateOption ClientCertificateOption { get; set; } = ClientCertificateOption.Manual;

        public PreAuthenticationProxyConfiguration PreAuthenticationProxyConfiguration { get; }

        /// <summary>Asks the server to send its profiler lines back with each result.</summary>
        public bool ProfilerEnabled { get; set; }

        public bool UseWindowsAuthentication { get; set; }

        public bool UserCanceled { get; set; }

        public Action<string, string> showErrorMessageAction;

        public Action<CancellationTokenSource, CancellationToken> showWaitingPanelAction;

        private HttpClient http;
        private (ClientCertificateOption, X509Certificate2, bool) httpSettings;

        /// <summary>One HTTP client, made again only when the certificate or Windows sign-in settings change.</summary>
        private HttpClient GetHttpClient()
        {
            var settings = (ClientCertificateOption, ClientCertificate, UseWindowsAuthentication);
            if (http == null || settings != httpSettings)
            {
                var handler = new HttpClientHandler { ClientCertificateOptions = ClientCertificateOption, UseDefaultCredentials = UseWindowsAuthentication };
                if (ClientCertificate != null)
                    handler.ClientCertificates.Add(ClientCertificate);
                http?.Dispose();
                http = new HttpClient(handler) { Timeout = TimeSpan.FromMinutes(Math.Max(1, timeout)) };
                httpSettings = settings;
            }

            return http;
        }

        private T Call<T>(string action, object arguments, CancellationToken cancellationToken = default)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, baseUrl + action)
            {
                Content = new StringContent(JsonConvert.SerializeObject(arguments), Encoding.UTF8, "application/json"),
            };
            var token = tokenStore?.AccessToken ?? BearerToken;
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            request.Headers.Add("X-Application", $"{application};{version};{platform}");
            if (ProfilerEnabled)
                request.Headers.Add("X-Profiler", "true");
            if (logRequests?.Invoke() == true)
                logAction?.Invoke($"POST {request.RequestUri}", DebugLevel.WebRequest);

            using var response = GetHttpClient().Send(request, cancellationToken);
            var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}", null, response.StatusCode);
            return string.IsNullOrEmpty(text) ? default : JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary>Signs in; the answer is kept for LoginInfoData.</summary>
        public InfoDataEntity<LoginEntity> LoginWithPartial(string userName, LoginParameters parameters, CancellationToken? cancellationToken)
        {
            var result = Call<InfoDataEntity<LoginEntity>>(nameof(LoginWithPartial), new { userName, parameters }, cancellationToken ?? default);
            loginInfo = result;
            return result;
        }

        /// <summary>Signs in through the server's OAuth route (the refresh token of the last sign-in, when there is one, with
        /// the login hint). Unless the server takes the refresh token, it answers the address where the user signs in, which
        /// is opened in the browser, and a code; the route is asked again with the code until the user has signed in there.
        /// The tokens it gives are kept in the token store, and the signed-in user for LoginInfoData. A sign-in the server
        /// refused throws InvalidCredentialException with the server's message.</summary>
        public System.Threading.Tasks.Task<OAuthTokens> LoginOAuth(CancellationToken cancellationToken, int mode, OAuthTokens tokens, string loginHint, bool isWindowsAuth) => System.Threading.Tasks.Task.Run(async () =>
        {
            var result = Call<OAuthLogin>(nameof(LoginOAuth), new { mode, tokens?.RefreshToken, loginHint, isWindowsAuth }, cancellationToken);
            if (result.SignInUrl != null)
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(result.SignInUrl) { UseShellExecute = true })?.Dispose();
            while (result.Result == SaveResult.Busy)
            {
                await System.Threading.Tasks.Task.Delay(500, cancellationToken);
                result = Call<OAuthLogin>(nameof(LoginOAuth), new { result.Code }, cancellationToken);
            }

            if (result.Tokens == null)
                throw new System.Security.Authentication.InvalidCredentialException(result.ErrorMessage);
            tokenStore?.SetTokens(result.Tokens);
            loginInfo = new InfoDataEntity<LoginEntity>(result.Login);
            return result.Tokens;
        }, cancellationToken);

        /// <summary>The answer of the OAuth route: the tokens and the signed-in user, or, while the user has not signed in
        /// (Busy), the code to ask again with and, first, the address to sign in at.</summary>
        private class OAuthLogin : BaseResultEntity
        {
            public string Code { get; set; }
            public LoginEntity Login { get; set; }
            public string SignInUrl { get; set; }
            public OAuthTokens Tokens { get; set; }
        }

        /// <summary>The answer of the last sign-in.</summary>
        public InfoDataEntity<LoginEntity> LoginInfoData() => loginInfo;

        private InfoDataEntity<LoginEntity> loginInfo;

        public InfoDataEntity<PublicWebInstanceInfo> GetPublicWebInstanceInformation() => Call<InfoDataEntity<PublicWebInstanceInfo>>(nameof(GetPublicWebInstanceInformation), null);

        public InfoDataEntity<PrivateWebInstanceInfo> GetPrivateWebInstanceInformation() => Call<InfoDataEntity<PrivateWebInstanceInfo>>(nameof(GetPrivateWebInstanceInformation), null);

        public InfoDataEntity<CustomImage> AddCustomImage(CustomImage customImage) => Call<InfoDataEntity<CustomImage>>(nameof(AddCustomImage), new { customImage });
        public BaseResultEntity AddEntryTemplate(ConnectionInfoEntity connection) => Call<BaseResultEntity>(nameof(AddEntryTemplate), new { connection });
        public BaseResultEntity AddGlobalEntry(ConnectionInfoEntity connection) => Call<BaseResultEntity>(nameof(AddGlobalEntry), new { connection });
        public BaseResultEntity AddLogEntry(ConnectionLogEntity logEntry, Guid? recordingGatewayID, Guid? recordingGatewaySessionID) => Call<BaseResultEntity>(nameof(AddLogEntry), new { logEntry, recordingGatewayID, recordingGatewaySessionID });
        public BaseResultEntity ApproveAccessRequest(Guid id, AccessRequestEntity accessRequest) => Call<BaseResultEntity>(nameof(ApproveAccessRequest), new { id, accessRequest });
        public BaseResultEntity ApproveRepositoryAccessRequest(Guid id, string authorizedUserName) => Call<BaseResultEntity>(nameof(ApproveRepositoryAccessRequest), new { id, authorizedUserName });
        public InfoDataEntity<bool> CanSealConnection(string connectionId) => Call<InfoDataEntity<bool>>(nameof(CanSealConnection), new { connectionId });
        public InfoDataEntity<BrarovanPamCheckout> CancelCheckoutRequest(Guid checkoutId) => Call<InfoDataEntity<BrarovanPamCheckout>>(nameof(CancelCheckoutRequest), new { checkoutId });
        public InfoDataEntity<GatewayHealth> CheckGatewayHealth(Guid gatewayId) => Call<InfoDataEntity<GatewayHealth>>(nameof(CheckGatewayHealth), new { gatewayId });
        public BaseResultEntity CheckIn(Guid connectionID) => Call<BaseResultEntity>(nameof(CheckIn), new { connectionID });
        public BaseResultEntity CheckOut(Guid connectionID, string comment, DateTime? expirationDate) => Call<BaseResultEntity>(nameof(CheckOut), new { connectionID, comment, expirationDate });
        public InfoDataEntity<PamHeartbeatResult> CheckPamCredentialSynchronizationStatus(Guid id) => Call<InfoDataEntity<PamHeartbeatResult>>(nameof(CheckPamCredentialSynchronizationStatus), new { id });
        public InfoDataEntity<BrarovanPamCheckout> CheckoutPamCredential(BrarovanPamCheckout checkout) => Call<InfoDataEntity<BrarovanPamCheckout>>(nameof(CheckoutPamCredential), new { checkout });
        public InfoDataEntity<ConnectionHandbookPage> CreateConnectionHandbookPage(ConnectionHandbookPage connectionHandbookPage) => Call<InfoDataEntity<ConnectionHandbookPage>>(nameof(CreateConnectionHandbookPage), new { connectionHandbookPage });
        public InfoDataEntity<string> CreatePasswordConfiguration(PasswordConfiguration passwordConfiguration) => Call<InfoDataEntity<string>>(nameof(CreatePasswordConfiguration), new { passwordConfiguration });
        public InfoDataEntity<string> DaldevelSendCreateLink(DaldevelSendMessage message) => Call<InfoDataEntity<string>>(nameof(DaldevelSendCreateLink), new { message });
        public BaseResultEntity DaldevelSendSendMessage(DaldevelSendMessage message) => Call<BaseResultEntity>(nameof(DaldevelSendSendMessage), new { message });
        public BaseResultEntity DeleteAttachment(AttachmentItem attachment) => Call<BaseResultEntity>(nameof(DeleteAttachment), new { attachment });
        public BaseResultEntity DeleteConnection(string connectionId) => Call<BaseResultEntity>(nameof(DeleteConnection), new { connectionId });
        public BaseResultEntity DeleteConnectionHandbookHistory(string historyID) => Call<BaseResultEntity>(nameof(DeleteConnectionHandbookHistory), new { historyID });
        public BaseResultEntity DeleteConnectionHandbookHistoryForPage(string connectionID, string pageID) => Call<BaseResultEntity>(nameof(DeleteConnectionHandbookHistoryForPage), new { connectionID, pageID });
        public BaseResultEntity DeleteConnectionHandbookPage(Guid pageID) => Call<BaseResultEntity>(nameof(DeleteConnectionHandbookPage), new { pageID });
        public BaseResultEntity DeleteCustomImage(Guid customImageId) => Call<BaseResultEntity>(nameof(DeleteCustomImage), new { customImageId });
        public BaseResultEntity DeleteEntryTemplate(ConnectionInfoEntity connection) => Call<BaseResultEntity>(nameof(DeleteEntryTemplate), new { connection });
        public BaseResultEntity DeleteGlobalEntry(ConnectionInfoEntity connection) => Call<BaseResultEntity>(nameof(DeleteGlobalEntry), new { connection });
        public BaseResultEntity DeleteHistory(Guid? connectionID, int? historyID, DateTime? date) => Call<BaseResultEntity>(nameof(DeleteHistory), new { connectionID, historyID, date });
        public BaseResultEntity DeletePasswordConfiguration(PasswordConfiguration configuration) => Call<BaseResultEntity>(nameof(DeletePasswordConfiguration), new { configuration });
        public BaseResultEntity DeleteRepository(Guid repositoryId, Guid? newRepositoryID) => Call<BaseResultEntity>(nameof(DeleteRepository), new { repositoryId, newRepositoryID });
        public BaseResultEntity DeleteRoleInfo(Guid id) => Call<BaseResultEntity>(nameof(DeleteRoleInfo), new { id });
        public BaseResultEntity DeleteSecureMessage(string id) => Call<BaseResultEntity>(nameof(DeleteSecureMessage), new { id });
        public BaseResultEntity DeleteSecureMessages() => Call<BaseResultEntity>(nameof(DeleteSecureMessages), null);
        public BaseResultEntity DenyAccessRequest(Guid id, AccessRequestEntity accessRequest) => Call<BaseResultEntity>(nameof(DenyAccessRequest), new { id, accessRequest });
        public BaseResultEntity DenyRepositoryAccessRequest(Guid id, string authorizedUserName) => Call<BaseResultEntity>(nameof(DenyRepositoryAccessRequest), new { id, authorizedUserName });
        public InfoDataEntity<byte[]> DownloadAttachmentDocument(Guid attachmentID, bool offlineCacheSync, CancellationToken? cancellationToken) => Call<InfoDataEntity<byte[]>>(nameof(DownloadAttachmentDocument), new { attachmentID, offlineCacheSync, cancellationToken });
        public InfoDataEntity<RecordingDownload> DownloadRecording(Guid recordingId) => Call<InfoDataEntity<RecordingDownload>>(nameof(DownloadRecording), new { recordingId });
        public BaseResultEntity EntriesDeleteHistory(Guid? connectionID, int? historyID, DateTime? date) => Call<BaseResultEntity>(nameof(EntriesDeleteHistory), new { connectionID, historyID, date });
        public InfoDataEntity<string[]> GenerateAlternateBackupCodes() => Call<InfoDataEntity<string[]>>(nameof(GenerateAlternateBackupCodes), null);
        public InfoDataEntity<TokenContainer> GenerateGatewayToken(Guid connectionId, string alternateHost) => Call<InfoDataEntity<TokenContainer>>(nameof(GenerateGatewayToken), new { connectionId, alternateHost });
        public InfoDataEntity<TokenContainer> GenerateGatewayToken(Guid connectionId, Guid gatewayId, string alternateHost, ApplicationProtocols applicationProtocol) => Call<InfoDataEntity<TokenContainer>>(nameof(GenerateGatewayToken), new { connectionId, gatewayId, alternateHost, applicationProtocol });
        public InfoDataEntity<TokenContainer> GenerateNetScanToken(Guid gatewayId) => Call<InfoDataEntity<TokenContainer>>(nameof(GenerateNetScanToken), new { gatewayId });
        public InfoDataEntity<RecordingTokenContainer> GenerateRecordingToken(Guid connectionId, Guid sessionId) => Call<InfoDataEntity<RecordingTokenContainer>>(nameof(GenerateRecordingToken), new { connectionId, sessionId });
        public InfoDataEntity<AccessRequestEntity> GetAccessRequest(string id) => Call<InfoDataEntity<AccessRequestEntity>>(nameof(GetAccessRequest), new { id });
        public InfoDataEntity<AccountInfoEntity> GetAccountInfo() => Call<InfoDataEntity<AccountInfoEntity>>(nameof(GetAccountInfo), null);
        public InfoDataEntity<BrarovanPamCheckout[]> GetActivePendingPamCheckouts() => Call<InfoDataEntity<BrarovanPamCheckout[]>>(nameof(GetActivePendingPamCheckouts), null);
        public InfoDataEntity<BrarovanPamCheckout[]> GetActivePendingPamCheckoutsByFolderId(Guid folderId) => Call<InfoDataEntity<BrarovanPamCheckout[]>>(nameof(GetActivePendingPamCheckoutsByFolderId), new { folderId });
        public InfoMultipleDataEntity<ConnectionLogEntity> GetAdministrationLogs(LogAdministrationFilter logFilter) => Call<InfoMultipleDataEntity<ConnectionLogEntity>>(nameof(GetAdministrationLogs), new { logFilter });
        public InfoMultipleDataEntity<AccessRequestEntity> GetAllAccessRequests() => Call<InfoMultipleDataEntity<AccessRequestEntity>>(nameof(GetAllAccessRequests), null);
        public InfoMultipleDataEntity<ConnectionHandbookPage> GetAllConnectionHandbookBelowMaximumSize(Guid repositoryId, int maximumSizeInMb) => Call<InfoMultipleDataEntity<ConnectionHandbookPage>>(nameof(GetAllConnectionHandbookBelowMaximumSize), new { repositoryId, maximumSizeInMb });
        public InfoMultipleDataEntity<ConnectionStateInformation> GetAllConnectionStates(Guid repositoryId) => Call<InfoMultipleDataEntity<ConnectionStateInformation>>(nameof(GetAllConnectionStates), new { repositoryId });
        public InfoDataEntity<List<BrarovanPamAccountViewModel>> GetAllPrivilegedAccounts(BrarovanPamAccountQueryParameters parameters) => Call<InfoDataEntity<List<BrarovanPamAccountViewModel>>>(nameof(GetAllPrivilegedAccounts), new { parameters });
        public InfoMultipleDataEntity<UserListItem> GetApplicationsList() => Call<InfoMultipleDataEntity<UserListItem>>(nameof(GetApplicationsList), null);
        public InfoDataEntity<AttachmentItem> GetAttachmentById(Guid attachementId) => Call<InfoDataEntity<AttachmentItem>>(nameof(GetAttachmentById), new { attachementId });
        public InfoMultipleDataEntity<AttachmentItem> GetAttachments(string connectionID) => Call<InfoMultipleDataEntity<AttachmentItem>>(nameof(GetAttachments), new { connectionID });
        public InfoMultipleDataEntity<AttachmentItem> GetAttachmentsInVaultRespectingSizeConstraint(Guid repositoryId, int sizeInMB) => Call<InfoMultipleDataEntity<AttachmentItem>>(nameof(GetAttachmentsInVaultRespectingSizeConstraint), new { repositoryId, sizeInMB });
        public InfoDataEntity<CacheValues> GetCacheValues(string repositoryID) => Call<InfoDataEntity<CacheValues>>(nameof(GetCacheValues), new { repositoryID });
        public InfoDataEntity<ConnectionStateInformationDetail> GetCheckOut(Guid connectionID) => Call<InfoDataEntity<ConnectionStateInformationDetail>>(nameof(GetCheckOut), new { connectionID });
        public InfoDataEntity<ConnectionInfoEntity> GetConnectionFromHistory(Guid connectionID, int historyID) => Call<InfoDataEntity<ConnectionInfoEntity>>(nameof(GetConnectionFromHistory), new { connectionID, historyID });
        public InfoDataEntity<Gateway> GetConnectionGateway(Guid connectionId) => Call<InfoDataEntity<Gateway>>(nameof(GetConnectionGateway), new { connectionId });
        public InfoDataEntity<ConnectionHandbookPage> GetConnectionHandbookPage(Guid connectionId, Guid pageId) => Call<InfoDataEntity<ConnectionHandbookPage>>(nameof(GetConnectionHandbookPage), new { connectionId, pageId });
        public InfoMultipleDataEntity<ConnectionHandbookPage> GetConnectionHandbookPages(Guid connectionID) => Call<InfoMultipleDataEntity<ConnectionHandbookPage>>(nameof(GetConnectionHandbookPages), new { connectionID });
        public InfoMultipleDataEntity<ConnectionHandbookPageHistory> GetConnectionHandbookPagesHistory(Guid connectionID) => Call<InfoMultipleDataEntity<ConnectionHandbookPageHistory>>(nameof(GetConnectionHandbookPagesHistory), new { connectionID });
        public InfoMultipleDataEntity<ConnectionLastUsageEntity> GetConnectionLastUsageLog() => Call<InfoMultipleDataEntity<ConnectionLastUsageEntity>>(nameof(GetConnectionLastUsageLog), null);
        public InfoDataEntity<string> GetConnectionOverridesHash() => Call<InfoDataEntity<string>>(nameof(GetConnectionOverridesHash), null);
        public InfoMultipleDataEntity<ConnectionType> GetConnectionTypes(Guid[] repositoryIDs) => Call<InfoMultipleDataEntity<ConnectionType>>(nameof(GetConnectionTypes), new { repositoryIDs });
        public InfoMultipleDataEntity<ConnectionInfoEntity> GetConnectionsWithMultiVaultFilter(Guid[] repositoryIDs, MultiVaultSearchItemParameters searchParameters) => Call<InfoMultipleDataEntity<ConnectionInfoEntity>>(nameof(GetConnectionsWithMultiVaultFilter), new { repositoryIDs, searchParameters });
        public InfoDataEntity<byte[]> GetCredentialEntryDetails(Guid connectionId) => Call<InfoDataEntity<byte[]>>(nameof(GetCredentialEntryDetails), new { connectionId });
        public InfoDataEntity<EntrySummary> GetCredentialTree(Guid repositoryId) => Call<InfoDataEntity<EntrySummary>>(nameof(GetCredentialTree), new { repositoryId });
        public InfoDataEntity<UserEntity> GetCurrentUser(LoginParameters parameters) => Call<InfoDataEntity<UserEntity>>(nameof(GetCurrentUser), new { parameters });
        public InfoDataEntity<DashboardWidgetVaultLayout> GetCustomDashboardLayout(Guid vaultLayoutId, Guid userId, Guid vaultId) => Call<InfoDataEntity<DashboardWidgetVaultLayout>>(nameof(GetCustomDashboardLayout), new { vaultLayoutId, userId, vaultId });
        public InfoMultipleDataEntity<Gateway> GetDaldevelGateways() => Call<InfoMultipleDataEntity<Gateway>>(nameof(GetDaldevelGateways), null);
        public InfoDataEntity<DataSourceSettingsEntity> GetData(DataOptionsEntity options) => Call<InfoDataEntity<DataSourceSettingsEntity>>(nameof(GetData), new { options });
        public InfoDataEntity<DataSourceSettingsEntity> GetDataSafe(DataOptionsEntity options) => Call<InfoDataEntity<DataSourceSettingsEntity>>(nameof(GetDataSafe), new { options });
        public InfoDataEntity<DataSourceInfoEntity> GetDataSourceInfo() => Call<InfoDataEntity<DataSourceInfoEntity>>(nameof(GetDataSourceInfo), null);
        public InfoMultipleDataEntity<DataSourceLicense> GetDataSourceLicenses() => Call<InfoMultipleDataEntity<DataSourceLicense>>(nameof(GetDataSourceLicenses), null);
        public InfoDataEntity<DataSourcePermissionModel> GetDataSourcePermissions() => Call<InfoDataEntity<DataSourcePermissionModel>>(nameof(GetDataSourcePermissions), null);
        public InfoMultipleDataEntity<DataSourceSettingHistoryEntity> GetDataSourceSettingHistories() => Call<InfoMultipleDataEntity<DataSourceSettingHistoryEntity>>(nameof(GetDataSourceSettingHistories), null);
        public InfoDataEntity<string> GetDataSourceSettingHistoryData(int historyData) => Call<InfoDataEntity<string>>(nameof(GetDataSourceSettingHistoryData), new { historyData });
        public InfoDataEntity<DataSourceSettings> GetDataSourceSettings(bool includeSensitive) => Call<InfoDataEntity<DataSourceSettings>>(nameof(GetDataSourceSettings), new { includeSensitive });
        public InfoDataEntity<bool> GetForcePublicIPValidation() => Call<InfoDataEntity<bool>>(nameof(GetForcePublicIPValidation), null);
        public InfoDataEntity<string> GetEmbeddedAttachment(string connectionID, string privateAttachmentType, bool offlineCacheSync) => Call<InfoDataEntity<string>>(nameof(GetEmbeddedAttachment), new { connectionID, privateAttachmentType, offlineCacheSync });
        public InfoDataEntity<TwoFactorInfo> GetEncrypted2FAInfo(Guid userSecurityEntityID) => Call<InfoDataEntity<TwoFactorInfo>>(nameof(GetEncrypted2FAInfo), new { userSecurityEntityID });
        public InfoMultipleDataEntity<TwoFactorAuthenticationType> GetTwoFactorSupportedType() => Call<InfoMultipleDataEntity<TwoFactorAuthenticationType>>(nameof(GetTwoFactorSupportedType), null);
        public BaseResultEntity SendValidationCode() => Call<BaseResultEntity>(nameof(SendValidationCode), null);
        public InfoDataEntity<ConnectionInfoEntity> GetEntrySensitive(Guid entryId) => Call<InfoDataEntity<ConnectionInfoEntity>>(nameof(GetEntrySensitive), new { entryId });
        public InfoDataEntity<Gateway> GetGateway(Guid gatewayId) => Call<InfoDataEntity<Gateway>>(nameof(GetGateway), new { gatewayId });
        public InfoMultipleDataEntity<string> GetGroupNames() => Call<InfoMultipleDataEntity<string>>(nameof(GetGroupNames), null);
        public InfoMultipleDataEntity<ConnectionHandbookPage> GetHandbookPagesWithFilter(string filter, Guid? connectionID, Guid? repositoryID) => Call<InfoMultipleDataEntity<ConnectionHandbookPage>>(nameof(GetHandbookPagesWithFilter), new { filter, connectionID, repositoryID });
        public InfoMultipleDataEntity<ConnectionHistoryEntity> GetHistory(Guid connectionID) => Call<InfoMultipleDataEntity<ConnectionHistoryEntity>>(nameof(GetHistory), new { connectionID });
        public InfoMultipleDataEntity<ConnectionHistoryEntity> GetHistoryDeleted(Guid repositoryID) => Call<InfoMultipleDataEntity<ConnectionHistoryEntity>>(nameof(GetHistoryDeleted), new { repositoryID });
        public InfoDataEntity<ConnectionStateInformationDetail> GetLockEdit(Guid connectionID) => Call<InfoDataEntity<ConnectionStateInformationDetail>>(nameof(GetLockEdit), new { connectionID });
        public InfoMultipleDataEntity<ConnectionLogEntity> GetLogEntries(LogFilterEntity logFilter) => Call<InfoMultipleDataEntity<ConnectionLogEntity>>(nameof(GetLogEntries), new { logFilter });
        public InfoMultipleDataEntity<LogMessageEntity> GetLogMessages(LogServerFilter filter) => Call<InfoMultipleDataEntity<LogMessageEntity>>(nameof(GetLogMessages), new { filter });
        public InfoMultipleDataEntity<string> GetLogProfilers() => Call<InfoMultipleDataEntity<string>>(nameof(GetLogProfilers), null);
        public InfoMultipleDataEntity<LoginAttemptEntity> GetLoginAttempt(LoginAttemptFilterEntity filter) => Call<InfoMultipleDataEntity<LoginAttemptEntity>>(nameof(GetLoginAttempt), new { filter });
        public InfoMultipleDataEntity<string> GetMachineNames() => Call<InfoMultipleDataEntity<string>>(nameof(GetMachineNames), null);
        public InfoDataEntity<byte[]> GetMaxSessionVersion(string repositoryID) => Call<InfoDataEntity<byte[]>>(nameof(GetMaxSessionVersion), new { repositoryID });
        public InfoDataEntity<OtpResult> GetOTPInfo(Guid credentialId) => Call<InfoDataEntity<OtpResult>>(nameof(GetOTPInfo), new { credentialId });
        public InfoMultipleDataEntity<ConnectionLogEntity> GetOpenedConnectionInfo(Guid connectionID) => Call<InfoMultipleDataEntity<ConnectionLogEntity>>(nameof(GetOpenedConnectionInfo), new { connectionID });
        public InfoMultipleDataEntity<ConnectionLogEntity> GetOpenedConnections(Guid? repositoriId) => Call<InfoMultipleDataEntity<ConnectionLogEntity>>(nameof(GetOpenedConnections), new { repositoriId });
        public InfoDataEntity<BrarovanPamAccountViewModel> GetPamAccount(Guid id) => Call<InfoDataEntity<BrarovanPamAccountViewModel>>(nameof(GetPamAccount), new { id });
        public InfoDataEntity<BrarovanBrokeringTreeItem> GetPamBrokeringTree() => Call<InfoDataEntity<BrarovanBrokeringTreeItem>>(nameof(GetPamBrokeringTree), null);
        public InfoDataEntity<CertificateInfo> GetPamCertificate(Guid id) => Call<InfoDataEntity<CertificateInfo>>(nameof(GetPamCertificate), new { id });
        public InfoDataEntity<BrarovanPamCheckout> GetPamCheckoutById(Guid id) => Call<InfoDataEntity<BrarovanPamCheckout>>(nameof(GetPamCheckoutById), new { id });
        public InfoDataEntity<BrarovanPamCheckout[]> GetPamCheckoutForCredential(Guid pamAccountId) => Call<InfoDataEntity<BrarovanPamCheckout[]>>(nameof(GetPamCheckoutForCredential), new { pamAccountId });
        public InfoDataEntity<BrarovanPamUserSummary[]> GetPamCheckoutReviewers(Guid credentialId) => Call<InfoDataEntity<BrarovanPamUserSummary[]>>(nameof(GetPamCheckoutReviewers), new { credentialId });
        public InfoDataEntity<BrarovanPamCheckout[]> GetPamCheckoutSummary(Guid? pamVaultId) => Call<InfoDataEntity<BrarovanPamCheckout[]>>(nameof(GetPamCheckoutSummary), new { pamVaultId });
        public InfoDataEntity<Server.EntryNextAction.EntryNextAction> GetPamCredentialNextAction(Guid pamCredentialId, bool isForGrantCheckout) => Call<InfoDataEntity<Server.EntryNextAction.EntryNextAction>>(nameof(GetPamCredentialNextAction), new { pamCredentialId, isForGrantCheckout });
        public InfoDataEntity<BrarovanPamCredentialForBrokering> GetPamCredentialsForBrokeringById(Guid credentialPAMID) => Call<InfoDataEntity<BrarovanPamCredentialForBrokering>>(nameof(GetPamCredentialsForBrokeringById), new { credentialPAMID });
        public InfoDataEntity<PamLogsWithCount> GetPamLogs(PamLogQueryParams parameters) => Call<InfoDataEntity<PamLogsWithCount>>(nameof(GetPamLogs), new { parameters });
        public InfoDataEntity<Server.EntryNextAction.EntryNextAction> GetPamNextAction(Guid connectionID) => Call<InfoDataEntity<Server.EntryNextAction.EntryNextAction>>(nameof(GetPamNextAction), new { connectionID });
        public InfoDataEntity<SecureString> GetPamPassword(Guid credentialPAMID) => Call<InfoDataEntity<SecureString>>(nameof(GetPamPassword), new { credentialPAMID });
        public InfoMultipleDataEntity<AttachmentItem> GetPrivateAttachments(string connectionID, string privateAttachmentType) => Call<InfoMultipleDataEntity<AttachmentItem>>(nameof(GetPrivateAttachments), new { connectionID, privateAttachmentType });
        public InfoDataEntity<PagedResult<BrarovanPamAccountViewModel>> GetPrivilegedAccounts(BrarovanPamAccountQueryParameters parameters) => Call<InfoDataEntity<PagedResult<BrarovanPamAccountViewModel>>>(nameof(GetPrivilegedAccounts), new { parameters });
        public InfoMultipleDataEntity<SessionRecordingEpisodeEntity> GetRecordingEpisodes(SessionRecordingFilter filter) => Call<InfoMultipleDataEntity<SessionRecordingEpisodeEntity>>(nameof(GetRecordingEpisodes), new { filter });
        public InfoDataEntity<RecordingInfo> GetRecordings(Guid recordingId) => Call<InfoDataEntity<RecordingInfo>>(nameof(GetRecordings), new { recordingId });
        public InfoMultipleDataEntity<RepositoryEntity> GetRepositories(bool includeDefault, bool includeDeleted, bool includeSettings) => Call<InfoMultipleDataEntity<RepositoryEntity>>(nameof(GetRepositories), new { includeDefault, includeDeleted, includeSettings });
        public InfoDataEntity<RepositoryEntity> GetRepository(Guid repositoryID) => Call<InfoDataEntity<RepositoryEntity>>(nameof(GetRepository), new { repositoryID });
        public InfoDataEntity<RepositoryAccessRequestEntity> GetRepositoryAccessRequestByID(Guid id) => Call<InfoDataEntity<RepositoryAccessRequestEntity>>(nameof(GetRepositoryAccessRequestByID), new { id });
        public InfoMultipleDataEntity<RepositoryAccessRequestEntity> GetRepositoryAccessRequests() => Call<InfoMultipleDataEntity<RepositoryAccessRequestEntity>>(nameof(GetRepositoryAccessRequests), null);
        public InfoMultipleDataEntity<RepositoryAssignmentEntity> GetRepositoryRoles(Guid repositoryId) => Call<InfoMultipleDataEntity<RepositoryAssignmentEntity>>(nameof(GetRepositoryRoles), new { repositoryId });
        public InfoMultipleDataEntity<RepositoryAssignmentEntity> GetRepositoryUsers(Guid repositoryId) => Call<InfoMultipleDataEntity<RepositoryAssignmentEntity>>(nameof(GetRepositoryUsers), new { repositoryId });
        public InfoMultipleDataEntity<RoleAssignment> GetRoleAssignments(Guid roleId) => Call<InfoMultipleDataEntity<RoleAssignment>>(nameof(GetRoleAssignments), new { roleId });
        public InfoMultipleDataEntity<RoleEntity> GetRoles() => Call<InfoMultipleDataEntity<RoleEntity>>(nameof(GetRoles), null);
        public InfoMultipleDataEntity<RoleBaseReference> GetRolesBasic() => Call<InfoMultipleDataEntity<RoleBaseReference>>(nameof(GetRolesBasic), null);
        public InfoDataEntity<BaseSecureMessageAttachment> GetSecureAttachment(string messageId, string attachmentId) => Call<InfoDataEntity<BaseSecureMessageAttachment>>(nameof(GetSecureAttachment), new { messageId, attachmentId });
        public InfoMultipleDataEntity<SecureMessage> GetSecureMessages() => Call<InfoMultipleDataEntity<SecureMessage>>(nameof(GetSecureMessages), null);
        public InfoDataEntity<ServerDiagnostic> GetServerDiagnostic() => Call<InfoDataEntity<ServerDiagnostic>>(nameof(GetServerDiagnostic), null);
        public InfoDataEntity<string> GetServerTime(Guid dataCheck) => Call<InfoDataEntity<string>>(nameof(GetServerTime), new { dataCheck });
        public InfoMultipleDataEntity<byte[]> GetServerVersions() => Call<InfoMultipleDataEntity<byte[]>>(nameof(GetServerVersions), null);
        public InfoDataEntity<PagedResult<BrarovanPamTeamFolderViewModel>> GetTeamFolders(BrarovanPamTeamFolderQueryParameters parameters) => Call<InfoDataEntity<PagedResult<BrarovanPamTeamFolderViewModel>>>(nameof(GetTeamFolders), new { parameters });
        public InfoMultipleDataEntity<TodoEntity> GetTodoData(RDMSTodoFilter todoFilter) => Call<InfoMultipleDataEntity<TodoEntity>>(nameof(GetTodoData), new { todoFilter });
        public InfoDataEntity<UserEntity> GetUser(Guid userId) => Call<InfoDataEntity<UserEntity>>(nameof(GetUser), new { userId });
        public InfoMultipleDataEntity<string> GetUserNames() => Call<InfoMultipleDataEntity<string>>(nameof(GetUserNames), null);
        public InfoMultipleDataEntity<RepositoryAccessRequestEntity> GetUserPendingRepositoryAccessRequests() => Call<InfoMultipleDataEntity<RepositoryAccessRequestEntity>>(nameof(GetUserPendingRepositoryAccessRequests), null);
        public InfoDataEntity<Server.Models.UserRoamingSettingModel> GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId) => Call<InfoDataEntity<Server.Models.UserRoamingSettingModel>>(nameof(GetUserRoamingSettings), new { settingType, cacheId });
        public InfoDataEntity<EntrySummary> GetUserVaultCredentialTree() => Call<InfoDataEntity<EntrySummary>>(nameof(GetUserVaultCredentialTree), null);
        public InfoMultipleDataEntity<UserEntity> GetUsers() => Call<InfoMultipleDataEntity<UserEntity>>(nameof(GetUsers), null);
        public InfoMultipleDataEntity<UserListItem> GetUsersList() => Call<InfoMultipleDataEntity<UserListItem>>(nameof(GetUsersList), null);
        public InfoMultipleDataEntity<Guid> GetUsersWithSubscription() => Call<InfoMultipleDataEntity<Guid>>(nameof(GetUsersWithSubscription), null);
        public BaseResultEntity GrantTemporaryAccess(AccessRequestEntity accessRequest, AccessRequestEntity[] linkedRequests) => Call<BaseResultEntity>(nameof(GrantTemporaryAccess), new { accessRequest, linkedRequests });
        public BaseResultEntity InvalidateCacheElement(ServerCacheElement cacheElement) => Call<BaseResultEntity>(nameof(InvalidateCacheElement), new { cacheElement });
        public InfoDataEntity<bool> IsPasswordProtected(Guid repositoryId) => Call<InfoDataEntity<bool>>(nameof(IsPasswordProtected), new { repositoryId });
        public InfoDataEntity<bool> IsLogged() => Call<InfoDataEntity<bool>>(nameof(IsLogged), null);
        /// <summary>Asks the server to renew the session without a sign-in prompt.</summary>
        public System.Threading.Tasks.Task TrySilentReconnect(CancellationToken cancellationToken) => System.Threading.Tasks.Task.Run(() => Call<BaseResultEntity>(nameof(TrySilentReconnect), null, cancellationToken), cancellationToken);
        public BaseResultEntity LockAccessRequest(Guid id) => Call<BaseResultEntity>(nameof(LockAccessRequest), new { id });
        public BaseResultEntity LockEdit(Guid connectionID) => Call<BaseResultEntity>(nameof(LockEdit), new { connectionID });
        public BaseResultEntity LockRepositoryAccessRequest(Guid requestId, Guid lockedByID) => Call<BaseResultEntity>(nameof(LockRepositoryAccessRequest), new { requestId, lockedByID });
        public BaseResultEntity LogOut() => Call<BaseResultEntity>(nameof(LogOut), null);
        public BaseResultEntity MarkAsClosed(Guid connectionID) => Call<BaseResultEntity>(nameof(MarkAsClosed), new { connectionID });
        public BaseResultEntity MarkAsClosedRunnings(Guid connectionID) => Call<BaseResultEntity>(nameof(MarkAsClosedRunnings), new { connectionID });
        public SaveResult PamCheckin(Guid userId, Guid pamCredentialID) => Call<SaveResult>(nameof(PamCheckin), new { userId, pamCredentialID });
        public BaseResultEntity PatchUserProfile(UserProfilePatchModel model) => Call<BaseResultEntity>(nameof(PatchUserProfile), new { model });
        public BaseResultEntity ReleaseLockEdit(Guid connectionID) => Call<BaseResultEntity>(nameof(ReleaseLockEdit), new { connectionID });
        public BaseResultEntity ReportAnIssue(Issue issue) => Call<BaseResultEntity>(nameof(ReportAnIssue), new { issue });
        public InfoDataEntity<object> ResetPamCredentialPassword(Guid id) => Call<InfoDataEntity<object>>(nameof(ResetPamCredentialPassword), new { id });
        public BaseResultEntity SaveAccessRequest(AccessRequestEntity accessRequest, AccessRequestEntity[] linkedRequests) => Call<BaseResultEntity>(nameof(SaveAccessRequest), new { accessRequest, linkedRequests });
        public BaseResultEntity SaveAccount(UserProfileModel accountInfo) => Call<BaseResultEntity>(nameof(SaveAccount), new { accountInfo });
        public BaseResultEntity SaveAttachment(AttachmentItem attachment, CancellationToken? cancellationToken) => Call<BaseResultEntity>(nameof(SaveAttachment), new { attachment, cancellationToken });
        public BaseResultEntity SaveConnection(ConnectionInfoEntity connection) => Call<BaseResultEntity>(nameof(SaveConnection), new { connection });
        public BaseResultEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connectionOverride) => Call<BaseResultEntity>(nameof(SaveConnectionOverride), new { connectionOverride });
        public BaseResultEntity SaveConnections(ConnectionInfoEntity[] connectionInfos) => Call<BaseResultEntity>(nameof(SaveConnections), new { connectionInfos });
        public BaseResultEntity SaveCustomDashboardLayout(DashboardWidgetVaultLayout layout, Guid userId) => Call<BaseResultEntity>(nameof(SaveCustomDashboardLayout), new { layout, userId });
        public BaseResultEntity SaveDataSourcePermissions(DataSourcePermissionModel model) => Call<BaseResultEntity>(nameof(SaveDataSourcePermissions), new { model });
        public BaseResultEntity SaveDataSourceSettings(DataSourceSettingsEntity dataSourceSettings) => Call<BaseResultEntity>(nameof(SaveDataSourceSettings), new { dataSourceSettings });
        public BaseResultEntity SaveRepository(RepositoryEntity repository) => Call<BaseResultEntity>(nameof(SaveRepository), new { repository });
        public BaseResultEntity SaveRepositoryAccessRequest(RepositoryAccessRequestEntity request) => Call<BaseResultEntity>(nameof(SaveRepositoryAccessRequest), new { request });
        public BaseResultEntity SaveRepositoryRoles(Guid repositoryId, RepositoryAssignmentEntity[] rolesAssigment) => Call<BaseResultEntity>(nameof(SaveRepositoryRoles), new { repositoryId, rolesAssigment });
        public BaseResultEntity SaveRepositoryUsers(Guid repositoryId, RepositoryAssignmentEntity[] usersAssigment) => Call<BaseResultEntity>(nameof(SaveRepositoryUsers), new { repositoryId, usersAssigment });
        public BaseResultEntity SaveTodo(TodoEntity todo) => Call<BaseResultEntity>(nameof(SaveTodo), new { todo });
        public BaseResultEntity ChangeUserPassword(Guid userId, string newPassword) => Call<BaseResultEntity>(nameof(ChangeUserPassword), new { userId, newPassword });
        public BaseResultEntity SaveUser(UserEntity user, SaveUserElement saveElement) => Call<BaseResultEntity>(nameof(SaveUser), new { user, saveElement });
        public BaseResultEntity SaveUserRoamingSetting(UserRoamingSettingModel roamingSetting) => Call<BaseResultEntity>(nameof(SaveUserRoamingSetting), new { roamingSetting });
        public BaseResultEntity SaveUserSettings(string xml) => Call<BaseResultEntity>(nameof(SaveUserSettings), new { xml });
        public BaseResultEntity SendSecureMessage(SecureMessageSaveModel message) => Call<BaseResultEntity>(nameof(SendSecureMessage), new { message });
        public BaseResultEntity SetSecureMessageRead(string id) => Call<BaseResultEntity>(nameof(SetSecureMessageRead), new { id });
        public BaseResultEntity SetSecureMessageUnread(string id) => Call<BaseResultEntity>(nameof(SetSecureMessageUnread), new { id });
        public InfoMultipleDataEntity<ServerUserType> SupportedServerUserTypes() => Call<InfoMultipleDataEntity<ServerUserType>>(nameof(SupportedServerUserTypes), null);
        public BaseResultEntity UnlockAccessRequest(Guid id) => Call<BaseResultEntity>(nameof(UnlockAccessRequest), new { id });
        public BaseResultEntity UnlockRepositoryAccessRequest(Guid requestId) => Call<BaseResultEntity>(nameof(UnlockRepositoryAccessRequest), new { requestId });
        public BaseResultEntity UnsealConnection(string connectionId) => Call<BaseResultEntity>(nameof(UnsealConnection), new { connectionId });
        public BaseResultEntity UpdateAccessRequestStatus(Guid id, AccessRequestStatus status) => Call<BaseResultEntity>(nameof(UpdateAccessRequestStatus), new { id, status });
        public InfoDataEntity<ConnectionHandbookPage> UpdateConnectionHandbookPage(ConnectionHandbookPage connectionHandbookPage) => Call<InfoDataEntity<ConnectionHandbookPage>>(nameof(UpdateConnectionHandbookPage), new { connectionHandbookPage });
        public BaseResultEntity UpdateConnectionHandbookPageSummaries(ConnectionHandbookPageSummary[] summaries) => Call<BaseResultEntity>(nameof(UpdateConnectionHandbookPageSummaries), new { summaries });
        public BaseResultEntity UpdateCustomImage(CustomImage customImage) => Call<BaseResultEntity>(nameof(UpdateCustomImage), new { customImage });
        public BaseResultEntity UpdateEntryTemplate(ConnectionInfoEntity connection) => Call<BaseResultEntity>(nameof(UpdateEntryTemplate), new { connection });
        public BaseResultEntity UpdateGlobalEntry(ConnectionInfoEntity connection) => Call<BaseResultEntity>(nameof(UpdateGlobalEntry), new { connection });
        public BaseResultEntity UpdateLogEntry(ConnectionLogEntity logEntry) => Call<BaseResultEntity>(nameof(UpdateLogEntry), new { logEntry });
        public BaseResultEntity UpdateLogEntryEnd(UpdateLogEntryEntity logEntry) => Call<BaseResultEntity>(nameof(UpdateLogEntryEnd), new { logEntry });
        public BaseResultEntity UpdatePasswordConfiguration(PasswordConfiguration passwordConfiguration) => Call<BaseResultEntity>(nameof(UpdatePasswordConfiguration), new { passwordConfiguration });
        public BaseResultEntity UpdateRepositoryAccessRequest(RepositoryAccessRequestEntity request) => Call<BaseResultEntity>(nameof(UpdateRepositoryAccessRequest), new { request });
        public BaseResultEntity UpdateRepositoryAccessRequestStatus(Guid id, AccessRequestStatus status) => Call<BaseResultEntity>(nameof(UpdateRepositoryAccessRequestStatus), new { id, status });
        public BaseResultEntity UploadAttachmentDocument(Guid attachmentID, byte[] data, CancellationToken? cancellationToken) => Call<BaseResultEntity>(nameof(UploadAttachmentDocument), new { attachmentID, data, cancellationToken });
    }
}
