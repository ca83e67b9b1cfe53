// Stand-in for the maker's Hub client SDK: the Hub's REST client, one request per call.
using static System.Net.Http.HttpMethod;

namespace Daldevel.Hub.Clients
{
    /// <summary>
    /// The Hub's REST API under api/v1: vaults and their entries, entry keys and states, attachments, handbook
    /// pages, logs, users, groups, messages, gateways, PAM checkouts and the sign-in handshake.
    /// </summary>
    public class HubClient : ApiClientBase
    {
        public HubClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
        {
        }

        private static string V(Guid vaultId) => $"api/v1/vaults/{vaultId}";
        private static string E(Guid vaultId, Guid entryId) => $"{V(vaultId)}/entries/{entryId}";

        // Server and sign-in
        public Healthz GetHealthz() => Send<Healthz>(Get, "api/v1/healthz");
        public string GetVersion() => Send<string>(Get, "api/v1/version");
        public ServerConfiguration GetServerConfiguration() => Send<ServerConfiguration>(Get, "api/v1/server-configuration");
        public SystemSettings GetSystemSettings() => Send<SystemSettings>(Get, "api/v1/system-settings");
        public TransactionStates GetTransactionStates() => Send<TransactionStates>(Get, "api/v1/transaction-states");
        public AuthenticationResult PreLogin() => Send<AuthenticationResult>(Post, "api/v1/pre-login");
        public FileResponse Login() => SendFile(Post, "api/v1/login");
        public ProductLicenses GetProductLicenses() => Send<ProductLicenses>(Get, "api/v1/product-licenses");
        /// <summary>Whether the signed-in account already has its personal Hub.</summary>
        public bool HubPersonalExists() => Send<bool>(Get, "api/v1/hub-personal/exists");
        /// <summary>Whether the personal Hub's migration from the legacy service is complete (the system settings say).</summary>
        public bool HubPersonalIsMigrationCompleted() => GetSystemSettings().HubPersonalMigrationComplete;

        // Vaults
        public ICollection<Vault> GetVaults() => Send<List<Vault>>(Get, "api/v1/vaults");
        public ICollection<Vault> GetVaultsObsolete() => Send<List<Vault>>(Get, "api/v1/vaults-obsolete");
        public ICollection<Vault> GetVaultsV3() => Send<List<Vault>>(Get, "api/v3/vaults");
        public ICollection<Vault> GetPublicVaults() => Send<List<Vault>>(Get, "api/v1/public-vaults");
        public ICollection<Vault> GetPublicVaultsObsolete() => Send<List<Vault>>(Get, "api/v1/public-vaults-obsolete");
        public Vault GetVault(Guid vaultId) => Send<Vault>(Get, V(vaultId));
        public Vault GetVaultObsolete(Guid vaultId) => Send<Vault>(Get, V(vaultId) + "/obsolete");
        public Vault PutVault(Guid vaultId, UpsertableVaultDTO body) => Send<Vault>(Put, V(vaultId), body);
        public Vault PutVaultObsolete(Guid vaultId, Vault body) => Send<Vault>(Put, V(vaultId) + "/obsolete", body);
        public ICollection<VaultRole> GetVaultRoles() => Send<List<VaultRole>>(Get, "api/v1/vault-roles");
        public ICollection<EntryRole> GetEntryRoles() => Send<List<EntryRole>>(Get, "api/v1/entry-roles");

        // Entries
        public ICollection<Entry> GetEntries(Guid vaultId, Guid? folderId = null, long? vaultVersion = null, Guid? dataSourceVersion = null) =>
            Send<List<Entry>>(Get, V(vaultId) + "/entries" + Query(Q("folderId", folderId), Q("vaultVersion", vaultVersion), Q("dataSourceVersion", dataSourceVersion)));
        public ICollection<Entry> GetOfflineVaultEntries(Guid vaultId, long? vaultVersion, Guid? dataSourceVersion) =>
            Send<List<Entry>>(Get, V(vaultId) + "/offline-entries" + Query(Q("vaultVersion", vaultVersion), Q("dataSourceVersion", dataSourceVersion)));
        public ICollection<Entry> GetVaultEntriesForExport(Guid vaultId) => Send<List<Entry>>(Get, V(vaultId) + "/export");
        public PortableEntry GetEntryForExport(Guid vaultId, Guid entryId) => Send<PortableEntry>(Get, E(vaultId, entryId) + "/export");
        public Entry GetEntry(Guid vaultId, Guid entryId) => Send<Entry>(Get, E(vaultId, entryId));
        public Entry GetPamEntryIfCheckout(Guid vaultId, Guid entryId) => Send<Entry>(Get, E(vaultId, entryId) + "/pam-checkout");
        public Entry PutEntry(Guid vaultId, Guid entryId, Entry body) => Send<Entry>(Put, E(vaultId, entryId), body);
        public void DeleteEntry(Guid vaultId, Guid entryId) => Send(Delete, E(vaultId, entryId));
        public EntryBatchResult PostEntryBatch(Guid vaultId, EntryBatch body) => Send<EntryBatchResult>(Post, V(vaultId) + "/entries/batch", body);
        public void MoveEntry(MoveRequest body) => Send(Post, "api/v1/entries/move", body);
        public ICollection<SearchVaultResponse> SearchEntries(EntrySearchCriteria body) => Send<List<SearchVaultResponse>>(Post, "api/v1/entries/search", body);
        public ICollection<Entry> ImportEntriesFromMessage(Guid vaultId, Guid lastEntryId, Guid messageId, object body) =>
            Send<List<Entry>>(Post, V(vaultId) + $"/entries/import/{messageId}" + Query(Q("lastEntryId", lastEntryId)), body);
        public ICollection<DeletedEntry> GetDeletedEntries(Guid vaultId) => Send<List<DeletedEntry>>(Get, V(vaultId) + "/deleted-entries");
        public ApiResponse RestoreDeletedEntry(Guid vaultId, Guid entryId) => SendForStatus(Post, V(vaultId) + $"/deleted-entries/{entryId}/restore");
        public void DeleteAllEntriesPermanently(Guid vaultId) => Send(Delete, V(vaultId) + "/deleted-entries");
        public ICollection<EntryHistory> GetEntryHistory(Guid vaultId, Guid entryId) => Send<List<EntryHistory>>(Get, E(vaultId, entryId) + "/history");
        public Entry GetEntryHistoryVersion(Guid vaultId, Guid entryId, int version) => Send<Entry>(Get, E(vaultId, entryId) + $"/history/{version}");
        public EntryPassword GetEntryHistoryPasswordKey(Guid vaultId, Guid entryId, int version) => Send<EntryPassword>(Get, E(vaultId, entryId) + $"/history/{version}/password-key");
        public EntrySensitive GetEntryHistorySensitiveKey(Guid vaultId, Guid entryId, int version) => Send<EntrySensitive>(Get, E(vaultId, entryId) + $"/history/{version}/sensitive-key");
        public FileResponse DeleteEntryHistory(Guid vaultId, Guid entryId) => SendFile(Delete, E(vaultId, entryId) + "/history");
        public void RestoreEntry(Guid vaultId, Guid entryId, int version) => Send(Post, E(vaultId, entryId) + $"/history/{version}/restore");
        public EntryPassword GetEntryPasswordKey(Guid vaultId, Guid entryId) => Send<EntryPassword>(Get, E(vaultId, entryId) + "/password-key");
        public EntrySensitive GetEntrySensitiveKey(Guid vaultId, Guid entryId) => Send<EntrySensitive>(Get, E(vaultId, entryId) + "/sensitive-key");
        public EntrySensitive GetSensitiveKeyPermission(Guid vaultId, Guid entryId, EntryPermissionType permission) =>
            Send<EntrySensitive>(Get, E(vaultId, entryId) + "/sensitive-key" + Query(Q("permission", permission)));
        public ICollection<User> GetEntryApprovers(Guid vaultId, Guid entryId) => Send<List<User>>(Get, E(vaultId, entryId) + "/approvers");
        public void PutComment(Guid vaultId, Guid entryId, string comment) => Send(Put, E(vaultId, entryId) + "/comment", comment);

        // Global entries
        public ICollection<Entry> GetGlobalEntries() => Send<List<Entry>>(Get, "api/v1/global-entries");
        public void PutGlobalRoot(Guid entryId, Entry body) => Send(Put, $"api/v1/global-entries/root/{entryId}", body);
        public void PutGlobalContact(Guid entryId, Entry body) => Send(Put, $"api/v1/global-entries/contacts/{entryId}", body);
        public void PutGlobalImage(Guid entryId, Entry body) => Send(Put, $"api/v1/global-entries/images/{entryId}", body);
        public void PutGlobalMacroScriptTool(Guid entryId, Entry body) => Send(Put, $"api/v1/global-entries/macros/{entryId}", body);
        public void PutGlobalTemplate(Guid entryId, Entry body) => Send(Put, $"api/v1/global-entries/templates/{entryId}", body);
        public void PutGlobalVpn(Guid entryId, Entry body) => Send(Put, $"api/v1/global-entries/vpns/{entryId}", body);
        public void DeleteGlobalContact(Guid entryId) => Send(Delete, $"api/v1/global-entries/contacts/{entryId}");
        public void DeleteGlobalImage(Guid entryId) => Send(Delete, $"api/v1/global-entries/images/{entryId}");
        public void DeleteGlobalMacroScriptTool(Guid entryId) => Send(Delete, $"api/v1/global-entries/macros/{entryId}");
        public void DeleteGlobalTemplate(Guid entryId) => Send(Delete, $"api/v1/global-entries/templates/{entryId}");
        public void DeleteGlobalVpn(Guid entryId) => Send(Delete, $"api/v1/global-entries/vpns/{entryId}");

        // Entry states
        public EntryState GetEntryState(Guid vaultId, Guid entryId) => Send<EntryState>(Get, E(vaultId, entryId) + "/state");
        public ICollection<EntryState> GetEntryStates(Guid vaultId) => Send<List<EntryState>>(Get, V(vaultId) + "/entry-states");
        public void DeleteEntryState(Guid vaultId, Guid entryId) => Send(Delete, E(vaultId, entryId) + "/state");
        public void PutEntryStateCheckout(Guid vaultId, Guid entryId, EntryState body) => Send(Put, E(vaultId, entryId) + "/state/checkout", body);
        public void PutEntryStateCheckin(Guid vaultId, Guid entryId) => Send(Put, E(vaultId, entryId) + "/state/checkin");
        public void PutEntryStateOpen(Guid vaultId, Guid entryId) => Send(Put, E(vaultId, entryId) + "/state/open");
        public void PutEntryStateClose(Guid vaultId, Guid entryId) => Send(Put, E(vaultId, entryId) + "/state/close");
        public void PutEntryStateLock(Guid vaultId, Guid entryId, string machineName) => Send(Put, E(vaultId, entryId) + "/state/lock", machineName);
        public void PutEntryStateUnlock(Guid vaultId, Guid entryId) => Send(Put, E(vaultId, entryId) + "/state/unlock");
        public void PutEntryStateBrokenFlag(Guid vaultId, Guid entryId) => Send(Put, E(vaultId, entryId) + "/state/broken");
        public void DeleteEntryStateBrokenFlag(Guid vaultId, Guid entryId) => Send(Delete, E(vaultId, entryId) + "/state/broken");

        // Opened entries
        public ICollection<OpenedEntry> GetHubOpenEntries() => Send<List<OpenedEntry>>(Get, "api/v1/opened-entries");
        public ICollection<OpenedEntry> GetVaultOpenEntries(Guid vaultId) => Send<List<OpenedEntry>>(Get, V(vaultId) + "/opened-entries");
        public ICollection<OpenedEntry> GetEntryOpenEntries(Guid vaultId, Guid entryId) => Send<List<OpenedEntry>>(Get, E(vaultId, entryId) + "/opened-entries");
        public void PutOpenEntry(Guid entryId, OpenedEntry body) => Send(Put, $"api/v1/opened-entries/{entryId}", body);
        public void DeleteOpenEntry(Guid entryId, OpenedEntry body) => Send(Delete, $"api/v1/opened-entries/{entryId}", body);

        // Attachments
        public ICollection<Attachment> GetAttachments(Guid vaultId, Guid entryId) => Send<List<Attachment>>(Get, E(vaultId, entryId) + "/attachments");
        public ICollection<Attachment> GetAllAttachmentsFromVault(Guid vaultId) => Send<List<Attachment>>(Get, V(vaultId) + "/attachments");
        public ICollection<Attachment> GetAllAttachmentsFromVaultObsolete(Guid vaultId) => Send<List<Attachment>>(Get, V(vaultId) + "/attachments-obsolete");
        public FileResponse GetAttachmentFile(Guid vaultId, Guid entryId, Guid attachmentId) => SendFile(Get, E(vaultId, entryId) + $"/attachments/{attachmentId}/file");
        public AttachmentPassword GetAttachmentPasswordKey(Guid vaultId, Guid entryId, Guid attachmentId) => Send<AttachmentPassword>(Get, E(vaultId, entryId) + $"/attachments/{attachmentId}/password-key");
        public void PutAttachment(Guid vaultId, Guid entryId, Guid attachmentId, Attachment body, byte[] file) => Send(Put, E(vaultId, entryId) + $"/attachments/{attachmentId}", body, file);
        public void DeleteAttachment(Guid vaultId, Guid entryId, Guid attachmentId) => Send(Delete, E(vaultId, entryId) + $"/attachments/{attachmentId}");

        // Handbook pages
        public ICollection<HandbookPage> GetHandbookPages(Guid vaultId, Guid entryId) => Send<List<HandbookPage>>(Get, E(vaultId, entryId) + "/handbook-pages");
        public ICollection<HandbookPage> GetHandbookPagesFromVault(Guid vaultId) => Send<List<HandbookPage>>(Get, V(vaultId) + "/handbook-pages");
        public ICollection<HandbookPage> GetHandbookPagesFromVaultObsolete(Guid vaultId) => Send<List<HandbookPage>>(Get, V(vaultId) + "/handbook-pages-obsolete");
        public HandbookPage GetHandbookPage(Guid vaultId, Guid entryId, Guid pageId) => Send<HandbookPage>(Get, E(vaultId, entryId) + $"/handbook-pages/{pageId}");
        public ICollection<HandbookPageHistory> GetHandbookPageHistories(Guid vaultId, Guid entryId, Guid pageId) => Send<List<HandbookPageHistory>>(Get, E(vaultId, entryId) + $"/handbook-pages/{pageId}/history");
        public void PutHandbookPage(Guid vaultId, Guid entryId, Guid pageId, HandbookPage body) => Send(Put, E(vaultId, entryId) + $"/handbook-pages/{pageId}", body);
        public void DeleteHandbookPage(Guid vaultId, Guid entryId, Guid pageId) => Send(Delete, E(vaultId, entryId) + $"/handbook-pages/{pageId}");
        public void DeleteHandbookPageHistory(Guid vaultId, Guid entryId, Guid pageId, int version) => Send(Delete, E(vaultId, entryId) + $"/handbook-pages/{pageId}/history/{version}");

        // Logs
        public LogsResponse GetSortedEntryLogs(Guid vaultId, Guid entryId, DateTime? startTime, DateTime? endTime, string lastTick) =>
            Send<LogsResponse>(Get, E(vaultId, entryId) + "/logs" + Query(Q("start", startTime), Q("end", endTime), Q("lastTick", lastTick)));
        public LogsResponse GetSortedVaultLogs(Guid vaultId, DateTime? startTime, DateTime? endTime, string lastTick) =>
            Send<LogsResponse>(Get, V(vaultId) + "/logs" + Query(Q("start", startTime), Q("end", endTime), Q("lastTick", lastTick)));
        public LogsResponse GetSortedVaultLogsObsolete(Guid vaultId, DateTime? startTime, DateTime? endTime, string lastTick) =>
            Send<LogsResponse>(Get, V(vaultId) + "/logs-obsolete" + Query(Q("start", startTime), Q("end", endTime), Q("lastTick", lastTick)));
        public ICollection<Log> GetEntryLogsArchived(Guid vaultId, Guid entryId, string lastTick) => Send<List<Log>>(Get, E(vaultId, entryId) + "/logs/archived" + Query(Q("lastTick", lastTick)));
        public ICollection<Log> GetVaultLogsArchived(Guid vaultId, string lastTick) => Send<List<Log>>(Get, V(vaultId) + "/logs/archived" + Query(Q("lastTick", lastTick)));
        public ICollection<Log> GetVaultLogsArchivedObsolete(Guid vaultId, string lastTick) => Send<List<Log>>(Get, V(vaultId) + "/logs/archived-obsolete" + Query(Q("lastTick", lastTick)));
        public void PostEntryDaldevelSendLogs(Guid vaultId, Guid entryId, DaldevelSendLogs body) => Send(Post, E(vaultId, entryId) + "/send-logs", body);
        public void PostPasswordCopyInApp(Message body, Guid vaultId, Guid? entryId) => Send(Post, V(vaultId) + "/password-copy" + Query(Q("entryId", entryId)), body);

        // Users, groups and the current user's data
        public AuthenticatedUser GetCurrentUser() => Send<AuthenticatedUser>(Get, "api/v1/users/me");
        public Task<User> GetCurrentUserAsync() => SendAsync<User>(Get, "api/v1/users/me", null, CancellationToken.None);
        public ICollection<User> GetUsers() => Send<List<User>>(Get, "api/v1/users");
        public ICollection<UserHistory> GetUsersHistory() => Send<List<UserHistory>>(Get, "api/v1/users/history");
        public ICollection<Group> GetGroups() => Send<List<Group>>(Get, "api/v1/groups");
        public FileResponse PutUserSettings(Guid userId, UserSettings body) => SendFile(Put, $"api/v1/users/{userId}/settings", body);
        public UserAccountsSettings GetCurrentUserAccountsSettings(Guid userId) => Send<UserAccountsSettings>(Get, $"api/v1/users/{userId}/accounts-settings");
        public void PutCurrentUserAccountsSettings(Guid userId, UserAccountsSettings body) => Send(Put, $"api/v1/users/{userId}/accounts-settings", body);
        public void PostUserLicenses(Guid userId, IEnumerable<string> serials) => Send(Post, $"api/v1/users/{userId}/licenses", serials);
        public UserFavorites GetUserFavorites() => Send<UserFavorites>(Get, "api/v1/users/me/favorites");
        public void PutUserFavorites(UserFavorites body) => Send(Put, "api/v1/users/me/favorites", body);
        public ICollection<RecentEntry> GetUserRecentEntries(Guid userId) => Send<List<RecentEntry>>(Get, $"api/v1/users/{userId}/recent-entries");
        public void PutUserRecentEntries(Guid userId, RecentEntry body) => Send(Put, $"api/v1/users/{userId}/recent-entries", body);
        public void DeleteUserRecentEntries(Guid userId) => Send(Delete, $"api/v1/users/{userId}/recent-entries");
        public ICollection<EntryOverride> GetUserEntryOverrides(Guid userId) => Send<List<EntryOverride>>(Get, $"api/v1/users/{userId}/entry-overrides");
        public void PutUserEntryOverride(Guid userId, Guid vaultId, Guid entryId, EntryOverride body) => Send(Put, $"api/v1/users/{userId}/entry-overrides/{vaultId}/{entryId}", body);
        public void DeleteUserEntryOverride(Guid userId, Guid vaultId, Guid entryId) => Send(Delete, $"api/v1/users/{userId}/entry-overrides/{vaultId}/{entryId}");
        public UserDashboard GetUserDashboard(Guid dashboardId) => Send<UserDashboard>(Get, $"api/v1/dashboards/{dashboardId}");
        public ICollection<UserDashboard> GetUserDashboardByVault(Guid vaultId) => Send<List<UserDashboard>>(Get, V(vaultId) + "/dashboards");
        public void PutUserDashboard(Guid dashboardId, UserDashboard body) => Send(Put, $"api/v1/dashboards/{dashboardId}", body);
        public void DeleteDashboard(Guid dashboardId) => Send(Delete, $"api/v1/dashboards/{dashboardId}");

        // Messages
        public ICollection<Message> GetMessages() => Send<List<Message>>(Get, "api/v1/messages");
        public void PostMessage(Message body) => Send(Post, "api/v1/messages", body);
        public void PutMessage(Guid messageId, Message body) => Send(Put, $"api/v1/messages/{messageId}", body);
        public void DeleteMessage(Guid messageId) => Send(Delete, $"api/v1/messages/{messageId}");

        // Password templates and PAM any-identity templates
        public ICollection<PasswordTemplate> GetPasswordTemplates() => Send<List<PasswordTemplate>>(Get, "api/v1/password-templates");
        public void PutPasswordTemplate(Guid templateId, PasswordTemplate body) => Send(Put, $"api/v1/password-templates/{templateId}", body);
        public void DeletePasswordTemplate(Guid templateId) => Send(Delete, $"api/v1/password-templates/{templateId}");
        /// <summary>Each template's data (JSON).</summary>
        public ICollection<string> GetAllPamAnyIdentityTemplates() => Send<List<string>>(Get, "api/v1/pam/any-identity-templates");
        public string GetPamAnyIdentityTemplate(Guid templateId) => Send<string>(Get, $"api/v1/pam/any-identity-templates/{templateId}");
        public void PostPamAnyIdentityTemplate(PamAnyIdentityTemplate body) => Send(Post, "api/v1/pam/any-identity-templates", body);
        public void PutPamAnyIdentityTemplate(Guid templateId, PamAnyIdentityTemplate body) => Send(Put, $"api/v1/pam/any-identity-templates/{templateId}", body);
        public void DeletePamAnyIdentityTemplate(Guid templateId) => Send(Delete, $"api/v1/pam/any-identity-templates/{templateId}");

        // Access requests
        public ICollection<VaultAccessRequest> GetVaultAccessRequests() => Send<List<VaultAccessRequest>>(Get, "api/v1/vault-access-requests");
        public VaultAccessRequest GetVaultAccessRequest(Guid vaultId, Guid requestId) => Send<VaultAccessRequest>(Get, V(vaultId) + $"/access-requests/{requestId}");
        public void PostVaultAccess(VaultAccessRequest body) => Send(Post, "api/v1/vault-access-requests", body);
        public void ApproveVaultAccess(Guid vaultId, Guid requestId, VaultAccessRequest body) => Send(Put, V(vaultId) + $"/access-requests/{requestId}/approve", body);
        public void DenyVaultAccess(Guid vaultId, Guid requestId, VaultAccessRequest body) => Send(Put, V(vaultId) + $"/access-requests/{requestId}/deny", body);
        public void CancelVaultAccess(Guid vaultId, Guid requestId) => Send(Put, V(vaultId) + $"/access-requests/{requestId}/cancel");
        public ICollection<TemporaryAccessRequest> GetTemporaryAccessRequests(Guid vaultId) => Send<List<TemporaryAccessRequest>>(Get, V(vaultId) + "/temporary-access");
        public TemporaryAccessRequest GetTemporaryAccessRequest(Guid vaultId, Guid requestId) => Send<TemporaryAccessRequest>(Get, V(vaultId) + $"/temporary-access/{requestId}");
        public FileResponse PostTemporaryAccess(Guid vaultId, TemporaryAccessRequestDto body) => SendFile(Post, V(vaultId) + "/temporary-access", body);
        public void GrantTemporaryAccess(Guid vaultId, TemporaryAccessRequestDto body) => Send(Post, V(vaultId) + "/temporary-access/grant", body);
        public void ApproveTemporaryAccess(Guid vaultId, Guid requestId, TemporaryAccessRequestDto body) => Send(Put, V(vaultId) + $"/temporary-access/{requestId}/approve", body);
        public void DenyTemporaryAccess(Guid vaultId, Guid requestId, TemporaryAccessRequestDto body) => Send(Put, V(vaultId) + $"/temporary-access/{requestId}/deny", body);
        public void CancelTemporaryAccess(Guid vaultId, Guid requestId) => Send(Put, V(vaultId) + $"/temporary-access/{requestId}/cancel");
        public void RevokeTemporaryAccess(Guid vaultId, Guid requestId) => Send(Put, V(vaultId) + $"/temporary-access/{requestId}/revoke");

        // Checkout approval requests and PAM tasks
        public ICollection<CheckoutApprovalRequest> GetCheckoutAppprovalRequests(Guid vaultId) => Send<List<CheckoutApprovalRequest>>(Get, V(vaultId) + "/checkout-requests");
        public ICollection<CheckoutApprovalRequest> GetCheckoutAppprovalRequestsByEntry(Guid vaultId, Guid entryId) => Send<List<CheckoutApprovalRequest>>(Get, E(vaultId, entryId) + "/checkout-requests");
        public CheckoutApprovalRequest GetCheckoutAppprovalRequest(Guid vaultId, Guid requestId) => Send<CheckoutApprovalRequest>(Get, V(vaultId) + $"/checkout-requests/{requestId}");
        public CheckoutApprovalRequest CreateCheckoutAppprovalRequest(Guid vaultId, CheckoutApprovalRequest body) => Send<CheckoutApprovalRequest>(Post, V(vaultId) + "/checkout-requests", body);
        public void ApproveCheckoutAppprovalRequest(Guid vaultId, Guid entryId, Guid requestId, CheckoutApprovalRequest body) => Send(Put, E(vaultId, entryId) + $"/checkout-requests/{requestId}/approve", body);
        public void DenyCheckoutAppprovalRequest(Guid vaultId, Guid entryId, Guid requestId, CheckoutApprovalRequest body) => Send(Put, E(vaultId, entryId) + $"/checkout-requests/{requestId}/deny", body);
        public void CancelCheckoutAppprovalRequest(Guid vaultId, Guid requestId) => Send(Put, V(vaultId) + $"/checkout-requests/{requestId}/cancel");
        public PamActionResult GetEntryHeartbeat(Guid vaultId, Guid entryId) => Send<PamActionResult>(Get, E(vaultId, entryId) + "/heartbeat");
        public PamActionResult PostEntryPasswordReset(Guid vaultId, Guid entryId) => Send<PamActionResult>(Post, E(vaultId, entryId) + "/password-reset");
        public PAMProviderValidationResponse ValidatePAMProvider(Entry body) => Send<PAMProviderValidationResponse>(Post, "api/v1/pam/providers/validate", body);
        public Task<PAMTask> PostPAMTaskAsync(PAMTask body, CancellationToken token) => SendAsync<PAMTask>(Post, "api/v1/pam/tasks", body, token);
        public Task<PAMTask> GetTaskByIdAsync(Guid taskId, Guid vaultId, CancellationToken token) => SendAsync<PAMTask>(Get, V(vaultId) + $"/pam/tasks/{taskId}", null, token);

        // Gateways
        public ICollection<Gateway> GetGateways() => Send<List<Gateway>>(Get, "api/v1/gateways");
        public Gateway GetGateway(Guid gatewayId) => Send<Gateway>(Get, $"api/v1/gateways/{gatewayId}");
        public GatewayPrivateKey GetGatewayPrivateKey(Guid gatewayId) => Send<GatewayPrivateKey>(Get, $"api/v1/gateways/{gatewayId}/private-key");
        public void PutGatewaySession(Guid gatewayId, Guid sessionId, GatewaySession body) => Send(Put, $"api/v1/gateways/{gatewayId}/sessions/{sessionId}", body);
    }
}
