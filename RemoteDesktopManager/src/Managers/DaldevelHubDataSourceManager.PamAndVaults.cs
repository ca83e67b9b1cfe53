/*
 * Static manager for one hub data source's privileged-access entries, their checkouts and logs,
 * and its vaults. Each public method resolves a hub client with GetClient(dataSourceId), calls the
 * server, and converts the reply into app entities such as PamCheckout, LogDto, PamPermissions and
 * RepositoryEntity. User names come from the GetUserHistory dictionary keyed by user Guid, and an
 * id missing from it yields an empty string. Several calls use the current endpoint on servers at
 * 2024.3 or later and the Obsolete variant on older ones. vaultsCache, keyed by data source and
 * vault id, is filled by GetVault and GetActiveSharedVaults and read by GetVaultFromCache,
 * GetRepository and GetCachedVaultPermissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daldevel.Analytics;
using Daldevel.Hub.Clients;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        #region Methods

        /// <summary>
        /// Approvers are sorted by Name before conversion, so the returned array is in alphabetical
        /// order.
        /// </summary>
        public static UserEntity[] GetPamCheckoutApprovers(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var approvers = GetClient(dataSourceId).GetEntryApprovers(vaultId, entryId);
            return approvers.OrderBy(u => u.Name).Select(u => ConvertUserToUserEntity(u, dataSourceId, false)).ToArray();
        }

        public static PamCheckout GetPamCheckoutById(Guid dataSourceId, Guid vaultId, Guid id)
        {
            var request = GetClient(dataSourceId).GetCheckoutAppprovalRequest(vaultId, id);
            // The user history is loaded once, so the requester and approver names both resolve
            // from the same dictionary.
            var users = GetUserHistory(dataSourceId);
            return ConvertCheckoutApprovalRequestToPamCheckout(request, users);
        }

        public static PamCheckout[] GetPamCheckouts(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            // Every request for the entry is returned, whatever its status, each converted against
            // one shared user-history lookup.
            var checkouts = GetClient(dataSourceId).GetCheckoutAppprovalRequestsByEntry(vaultId, entryId);
            var users = GetUserHistory(dataSourceId);
            return checkouts.Select(r => ConvertCheckoutApprovalRequestToPamCheckout(r, users)).ToArray();
        }

        public static Connection GetPamConnectionForBrokering(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var client = GetClient(dataSourceId);

            // The entry comes from GetPamEntryIfCheckout, and the vault comes from the cache,
            // which fetches and stores it on a miss.
            Entry entry = client.GetPamEntryIfCheckout(vaultId, entryId);
            Vault vault = GetVaultFromCache(dataSourceId, vaultId);
            SystemSettings systemSettings = client.GetSystemSettings();

            // The plain connection is built first, then its PAM part is filled in. Key decryption
            // and password resolution run last, on the finished connection.
            Connection connection = ConvertEntryToCommonConnection(dataSourceId, vaultId, entry);
            bool canApproveOwnCheckout = GetCanApproveOwnCheckout(dataSourceId, vault, systemSettings);
            ConvertConnectionToPamConnection(connection, vault, entry, canApproveOwnCheckout);

            DecryptHubConnectionKeys(dataSourceId, connection);
            ResolvePasswords(dataSourceId, connection);

            return connection;
        }

        public static LogsWithCount GetPamEntryLogs(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var logs = GetClient(dataSourceId).GetEntryLogsArchived(vaultId, entryId, null);
            return ConvertLogsToLogsWithCount(dataSourceId, logs);
        }

        public static LogsWithCount GetPamVaultLogs(Guid dataSourceId, Guid vaultId)
        {
            var client = GetClient(dataSourceId);

            // Both endpoints return an ICollection<Log>, so only the call differs between newer
            // and older servers.
            ICollection<Log> logs = IsSupportedByServerSince(dataSourceId, new Version(2024, 3)) ?
                client.GetVaultLogsArchived(vaultId, null) :
                client.GetVaultLogsArchivedObsolete(vaultId, null);

            return ConvertLogsToLogsWithCount(dataSourceId, logs);
        }

        public static PamPagedResult<PamTeamFolderViewModel> GetPamVaults(Guid dataSourceId)
        {
            var result = new PamPagedResult<PamTeamFolderViewModel>();

            var client = GetClient(dataSourceId);

            // Only vaults of type Pam that are Active are kept. For example, an active shared
            // vault or an inactive Pam vault is dropped.
            var vaults =
                (IsSupportedByServerSince(dataSourceId, new Version(2024, 3)) ? client.GetVaults() : client.GetVaultsObsolete())
                .Where(v => v.Type == HubVaultType.Pam && v.State == VaultState.Active);

            var pamTeams = new List<PamTeamFolderViewModel>();
            foreach (var team in vaults)
            {
                pamTeams.Add(new PamTeamFolderViewModel { Id = team.Id, Name = team.Name });
            }

            result.Data = pamTeams;
            // No paging happens here, so TotalCount always equals the number of items in Data.
            result.TotalCount = pamTeams.Count;

            return result;
        }

        public static bool IsPamAccountCheckedOutByAnotherUser(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var requests = GetClient(dataSourceId).GetCheckoutAppprovalRequestsByEntry(vaultId, entryId);
            // True only when some Active request was created by someone other than the
            // authenticated user. Pending or Approved requests by others do not count. Because &&
            // short-circuits, GetAuthenticatedUser is called only for Active requests.
            return requests.Any(r => r.Status == CheckoutApprovalRequestStatus.Active && r.Audit.CreatedBy != ((User)GetAuthenticatedUser(dataSourceId, false)).Id);
        }

        public static bool IsPamEnabled(Guid dataSourceId)
        {
            var licenseResult = GetClient(dataSourceId).GetProductLicenses();
            var licenses = licenseResult.ProductLicensesByKey.Values;
            // True when any product license has IsPAMLicense. An empty license set gives false.
            return licenses.Any(l => l.IsPAMLicense);
        }

        public static (bool Success, string Error) TestProvider(Guid dataSourceId, Connection connection)
        {
            // Only gateway providers on DaldevelSecretServerPAM connections can be validated.
            // Every other combination returns the not-supported message.
            if (connection.ConnectionType != ConnectionType.DaldevelSecretServerPAM || connection.PAMProvider.PamType != PamConnectionType.Gateway)
            {
                return (false, UIResources.lblFeatureNotSupported);
            }

            PAMProviderValidationResponse result = GetClient(dataSourceId)
                .ValidatePAMProvider(ConvertConnectionToEntryForTransfer(dataSourceId, Guid.Parse(connection.RepositoryID), connection: connection));

            string error = null;
            // Only the "CouldNotReachX" error code is turned into a message, formatted with the
            // provider's TenantID. Any other server error leaves error null.
            if (result.Error == "CouldNotReachX")
            {
                error = string.Format(MsgResources.CouldNotReachX, connection.PAMProvider?.TenantID);
            }

            // Success is reported only when the response says Success is exactly true.
            return (result?.Success == true, error);
        }

        public static PamHeartbeatResult CheckPamCredentialSynchronizationStatus(Guid dataSourceId, Guid vaultId, Guid Id)
        {
            var result = GetClient(dataSourceId).GetEntryHeartbeat(vaultId, Id);
            return new PamHeartbeatResult(result.IsSuccessful, result.Error);
        }

        public static (bool IsSuccesful, string Error) InitiateAndWaitForPasswordReset(Guid dataSourceId, Guid vaultId, Guid Id)
        {
            // The result comes from the single PostEntryPasswordReset call, and this method does
            // no polling of its own.
            var result = GetClient(dataSourceId).PostEntryPasswordReset(vaultId, Id);
            return (result.IsSuccessful, result.Error);
        }

        /// <summary>
        /// Maps hub statuses to app statuses; for example, Active becomes CheckedOut and Inactive
        /// becomes Returned. Any value not listed throws ArgumentOutOfRangeException, which fails
        /// the whole GetPamCheckouts list.
        /// </summary>
        private static PamCheckoutStatus ConvertCheckoutApprovalRequestStatusToPamCheckoutStatus(CheckoutApprovalRequestStatus approvalRequestStatus) =>
            approvalRequestStatus switch
            {
                CheckoutApprovalRequestStatus.Active => PamCheckoutStatus.CheckedOut,
                CheckoutApprovalRequestStatus.Approved => PamCheckoutStatus.Approved,
                CheckoutApprovalRequestStatus.Pending => PamCheckoutStatus.Requested,
                CheckoutApprovalRequestStatus.Denied => PamCheckoutStatus.Denied,
                CheckoutApprovalRequestStatus.Inactive => PamCheckoutStatus.Returned,
                CheckoutApprovalRequestStatus.Expired => PamCheckoutStatus.Expired,
                _ => throw new ArgumentOutOfRangeException(nameof(approvalRequestStatus), approvalRequestStatus, null)
            };

        private static PamCheckout ConvertCheckoutApprovalRequestToPamCheckout(CheckoutApprovalRequest approvalRequest, Dictionary<Guid, UserHistory> users, PamPermissions permissions = null)
        {
            string approverUsername;
            // When ApproverId is Guid.Empty, the name comes from ApproverIdToNotify; otherwise it
            // comes from ApproverId. For example, an empty ApproverId with a notify id found in
            // the history gives that user's Name, and an id not found gives "".
            approverUsername = approvalRequest.ApproverId == Guid.Empty ? (users.TryGetValue(approvalRequest.ApproverIdToNotify, out UserHistory approverIdToNotifyUser) ? approverIdToNotifyUser.Name : string.Empty) : users.TryGetValue(approvalRequest.ApproverId, out UserHistory approverUser) ? approverUser.Name : string.Empty;

            // CheckoutDateTime is set only for Active requests, from Audit.ModifiedDate; every
            // other status gets null. ResolvedPermissions stays null unless the caller passes
            // permissions.
            PamCheckout pamCheckout = new()
            {
                ID = approvalRequest.Id,
                ApproverID = approvalRequest.ApproverId,
                ApproverMessage = approvalRequest.ApproverMessage,
                ApproverName = approverUsername,
                CredentialID = approvalRequest.EntryId,
                CredentialName = approvalRequest.EntryName,
                Duration = approvalRequest.RequestedMinutes,
                Reason = approvalRequest.RequesterMessage,
                Status = ConvertCheckoutApprovalRequestStatusToPamCheckoutStatus(approvalRequest.Status),
                UserID = approvalRequest.Audit.CreatedBy,
                UserName = users.TryGetValue(approvalRequest.Audit.CreatedBy, out UserHistory userHistory) ? userHistory.Name : string.Empty,
                VaultId = approvalRequest.VaultId,
                ResolvedPermissions = permissions,
                CheckoutDateTime = approvalRequest.Status == CheckoutApprovalRequestStatus.Active ? approvalRequest.Audit.ModifiedDate : null,
                ResetPasswordOnCheckin = approvalRequest.ResetPasswordOnCheckin
            };

            return pamCheckout;
        }

        private static void ConvertConnectionToPamConnection(Connection connection, Vault vault, Entry entry, bool canApproveOwnCheckout)
        {
            // The connection is changed in place. Its existing PAM object is filled, and it takes
            // the connection's ID.
            PamConnection pamConnection = connection.PAM;
            pamConnection.Id = connection.ID;

            pamConnection.Permissions = ConvertEntryPemissionsToBasePamPermissions(entry, vault.AggregatedUserPermissions, canApproveOwnCheckout);

            // PamSsh maps to SshConfig and PamGateway maps to Gateway. Any other entry type keeps
            // the PamType already on the connection.
            pamConnection.PamType = entry.Metadata.Type switch
            {
                EntryType.PamSsh => PamConnectionType.SshConfig,
                EntryType.PamGateway => PamConnectionType.Gateway,
                _ => pamConnection.PamType
            };

            // After this line the connection's type is PAM, which is not the
            // DaldevelSecretServerPAM type accepted by TestProvider's guard.
            connection.ConnectionType = ConnectionType.PAM;
        }

        /// <summary>
        /// Some flags feed several permissions. ViewEntries grants both read and list, and
        /// EditEntries grants update, sensitive-data update and rotation. Export comes only from
        /// the vault permission, and own-checkout approval is passed through unchanged.
        /// </summary>
        private static PamPermissions ConvertEntryPemissionsToBasePamPermissions(Entry entry, VaultPermission vaultPermission, bool canApproveOwnCheckout)
        {
            EntryPermission user = entry.AggregatedUserPermissions;
            TemporaryEntryPermission approver = entry.AggregatedUserTemporaryPermissions;

            // Each flag is the vault-level user permission OR the temporary grant. Because ||
            // short-circuits, a temporary flag is checked only when the user permission is
            // false, and a null temporary flag counts as false.
            return new PamPermissions()
            {
                CanReadAccount = user.ViewEntries || approver.ViewEntries == true,
                CanListAccount = user.ViewEntries || approver.ViewEntries == true,
                CanUpdateAccount = user.EditEntries || approver.EditEntries == true,
                CanUpdateSensitiveData = user.EditEntries || approver.EditEntries == true,
                CanRotateSensitiveData = user.EditEntries || approver.EditEntries == true,
                CanDeleteAccount = user.DeleteEntries || approver.DeleteEntries == true,
                CanExportAccount = vaultPermission.ExportEntries,
                CanReadSensitiveData = user.ViewPassword || approver.ViewPassword == true,
                CanExecuteSensitiveData = user.ExecuteEntries || approver.ExecuteEntries == true,
                CanReadLog = user.ViewEntryLogs || approver.ViewEntryLogs == true,
                CanApproveCheckoutRequest = user.ApproveCheckout || approver.ApproveCheckout == true,
                CanForceCheckin = user.ForceCheckin || approver.ForceCheckin == true,
                CanApproveOwnCheckout = canApproveOwnCheckout
            };
        }

        private static LogsWithCount ConvertLogsToLogsWithCount(Guid dataSourceId, ICollection<Log> logs)
        {
            var users = GetUserHistory(dataSourceId);

            // Count is taken from the collection. LogEntries is a lazy Select, so logs are
            // converted only when enumerated, and again on each enumeration, using the users
            // dictionary captured here.
            return new LogsWithCount()
            {
                Count = logs.Count,
                LogEntries = logs.Select(l => ConvertLogToBaseLogDto(l, users))
            };
        }

        private static LogDto ConvertLogToBaseLogDto(Log log, Dictionary<Guid, UserHistory> users)
        {
            const int firstArgumentIndex = 0;
            const int secondArgumentIndex = 1;

            // log.Message holds a resource name, which is looked up for the localized text.
            string messageInBusinessResource = LocalizationManager.GetBusinessTextFromName(log.Message);
            // For the text "Entry '{1}' password used", the credential name is the second
            // argument. Every other message uses the first. For example, arguments ["a", "Server
            // A"] give a credential named "Server A".
            int argumentIndex = messageInBusinessResource.Equals("Entry '{1}' password used") ? secondArgumentIndex : firstArgumentIndex;
            // ElementAtOrDefault yields null past the end, so a log with no arguments gets a null
            // Credential.
            var argument = log.Arguments.ElementAtOrDefault(argumentIndex);
            CredentialLogEntry credential = !string.IsNullOrEmpty(argument) ? new CredentialLogEntry() { Name = argument } : null;

            // Text is passed through string.Format only when arguments exist, so a message without
            // arguments is used as stored.
            return new LogDto()
            {
                ID = log.Id,
                UserID = log.UserId,
                DateTime = log.DateTime,
                Message = log.Arguments.Count == 0 ? messageInBusinessResource : string.Format(messageInBusinessResource, log.Arguments.ToArray()),
                Username = users.TryGetValue(log.UserId, out UserHistory logUser) ? logUser.Name : string.Empty,
                Credential = credential
            };
        }

        /// <summary>
        /// Reverse mapping: ApproverID goes to ApproverIdToNotify, and Duration fills both
        /// RequestedMinutes and ExpiresInMinutes. Status, audit and ApproverId are left unset.
        /// </summary>
        private static CheckoutApprovalRequest ConvertPamCheckoutToCheckoutApprovalRequest(PamCheckout pamCheckout)
        {
            return new CheckoutApprovalRequest()
            {
                Id = pamCheckout.ID,
                ApproverIdToNotify = pamCheckout.ApproverID,
                EntryId = pamCheckout.CredentialID,
                RequestedMinutes = pamCheckout.Duration,
                ExpiresInMinutes = pamCheckout.Duration,
                RequesterMessage = pamCheckout.Reason,
                VaultId = pamCheckout.VaultId,
                EntryName = pamCheckout.CredentialName,
                ApproverMessage = pamCheckout.ApproverMessage,
                ResetPasswordOnCheckin = pamCheckout.ResetPasswordOnCheckin
            };
        }
        #endregion

        #region Vaults
        public static RepositoryEntity[] GetActiveSharedVaults(System.Guid dataSourceId)
        {
            var client = GetClient(dataSourceId);

            var vaults =
                (IsSupportedByServerSince(dataSourceId, new Version(2024, 3)) ? client.GetVaults() : client.GetVaultsObsolete());

            // The current user is read once and used for every vault conversion in the loop.
            var user = GetCurrentUser(dataSourceId, false);

            var repositories = new List<RepositoryEntity>();
            foreach (var vault in vaults)
            {
                // IsShared() decides which vault types qualify here. This is a separate check from
                // the PAM-only filter in GetPamVaults.
                if (vault.Type.IsShared() && vault.State == VaultState.Active)
                {
                    // Each qualifying vault is cached, so later GetVaultFromCache, GetRepository
                    // and GetCachedVaultPermissions calls need no server round trip for it.
                    vaultsCache.Set(dataSourceId, vault.Id, vault);
                    repositories.Add(ConvertVaultToRepositoryEntity(vault, user));
                }
            }

            return repositories.ToArray();
        }

        public static VaultPermission GetCachedVaultPermissions(Guid dataSourceId, Guid currentRepositoryID)
        {
            // On a cache miss this returns a new default VaultPermission. Unlike
            // GetVaultFromCache, it never calls the server.
            return !vaultsCache.Contains(dataSourceId, currentRepositoryID) ? new VaultPermission() : vaultsCache.Get(dataSourceId, currentRepositoryID).AggregatedUserPermissions;
        }

        public static RepositoryEntity GetDefaultRepository(Guid dataSourceID)
        {
            // This makes the full GetActiveSharedVaults server call and refreshes the cache each
            // time. The first active shared vault in server order is the default.
            var repositories = GetActiveSharedVaults(dataSourceID);
            if (repositories is null || repositories.Length == 0)
            {
                return null;
            }

            return repositories[0];
        }

        public static RepositoryEntity GetRepository(Guid dataSourceId, Guid vaultId)
        {
            // The vault may be fetched from the server and cached when it is not already cached.
            var vault = GetVaultFromCache(dataSourceId, vaultId);
            var user = GetCurrentUser(dataSourceId, false);

            return ConvertVaultToRepositoryEntity(vault, user);
        }

        /// <remarks>This can be very expensive, requires network I/O</remarks>
        public static RepositoryEntity[] GetUnassignedAvailableRepositories(Guid dataSourceId)
        {
            var vaults = GetAllPublicsVaults(dataSourceId);
            var user = GetCurrentUser(dataSourceId, false);

            // Users and groups are indexed by Id for owner lookup; ToDictionary throws
            // ArgumentException if two share an Id.
            var usersById = GetUsers(dataSourceId).ToDictionary(u => u.Id);
            var groupsById = GetGroups(dataSourceId).ToDictionary(g => g.Id);
            var systemVaultManagers = GetSystemVaultManagers(dataSourceId, usersById, groupsById);

            var availableRepositories = new List<RepositoryEntity>();
            foreach (var vault in vaults)
            {
                // A vault counts as available only when the current user lacks ViewVault on it.
                // Each such vault gets its owners set from the user, group and system-manager
                // lookups.
                if (!vault.AggregatedUserPermissions.ViewVault)
                {
                    var repository = ConvertVaultToRepositoryEntity(vault, user);
                    SetVaultOwners(vault, usersById, groupsById, repository, systemVaultManagers);
                    availableRepositories.Add(repository);
                }
            }

            return availableRepositories.ToArray();
        }

        public static Vault GetVault(Guid dataSourceId, Guid vaultId)
        {
            var client = GetClient(dataSourceId);
            // This always calls the server and overwrites any cached entry, so it is the path that
            // refreshes a vault.
            var vault = IsSupportedByServerSince(dataSourceId, new Version(2024, 3)) ? client.GetVault(vaultId) : client.GetVaultObsolete(vaultId);
            vaultsCache.Set(dataSourceId, vaultId, vault);
            return vault;
        }

        public static Vault GetVaultFromCache(Guid dataSourceId, Guid currentRepositoryID)
        {
            // A cache hit returns the stored vault as last fetched; a miss delegates to GetVault,
            // which also stores the result.
            return vaultsCache.Contains(dataSourceId, currentRepositoryID) ? vaultsCache.Get(dataSourceId, currentRepositoryID) : GetVault(dataSourceId, currentRepositoryID);
        }

        public static bool HasVaultChanged(System.Guid dataSourceID, System.Guid repositoryID, long repositoryVersion)
        {
            // DateTime.Now is local time, compared against the UpdatedOn of the stored transaction
            // states.
            var delta = DateTime.Now - timestampTransactionStates.UpdatedOn;

            // Stored states younger than 1000 ms are reused; older ones are fetched again with
            // GetTransactionStates.
            var transactionStates = delta.TotalMilliseconds > 1000 ? GetTransactionStates(dataSourceID) : timestampTransactionStates;

            // The vault is looked up by its Guid string. For example, tick 15 against version 12
            // gives true. A vault absent from the states counts as tick 0, so it gives false for
            // any version of zero or more.
            return (transactionStates.Vaults.TryGetValue(repositoryID.ToString(), out VaultTransactionState value) ? value.Tick : 0) > repositoryVersion;
        }

        public static bool SaveRepository(System.Guid dataSourceID, RepositoryEntity vault)
        {
            // A null entity is rejected before any client is created.
            if (vault is null)
            {
                return false;
            }

            var client = GetClient(dataSourceID);
            if (IsSupportedByServerSince(dataSourceID, new Version(2024, 3)))
            {
                UpsertableVaultDTO dto = ConvertRepositoryEntityToUpsertableVaultDTO(vault);
                var updated = client.PutVault(dto.Id, dto);
                // True only when the returned audit shows CreatedDate equal to ModifiedDate. A
                // saved vault whose modified date differs from its created date gives false.
                return updated.Audit.CreatedDate.Equals(updated.Audit.ModifiedDate);
            }
            else
            {
                Vault savedVault = ConvertRepositoryToVault(vault);
                var updated = client.PutVaultObsolete(savedVault.Id, savedVault);
                return updated.Audit.CreatedDate.Equals(updated.Audit.ModifiedDate);
            }
        }

        /// <summary>
        /// State is always Active and Version is always Version2. VaultType is mapped with
        /// ToHubVaultType, so RepositorySettings must be set.
        /// </summary>
        private static UpsertableVaultDTO ConvertRepositoryEntityToUpsertableVaultDTO(RepositoryEntity vault)
        {
            if (vault is null)
            {
                return null;
            }

            return new UpsertableVaultDTO()
            {
                Id = vault.ID,
                Name = vault.Name,
                Description = vault.Description,
                State = VaultState.Active,
                Type = vault.RepositorySettings.VaultType.ToHubVaultType(),
                Version = VaultVersion.Version2,
            };
        }

        /// <summary>
        /// Older-server counterpart of the DTO conversion, with the same fixed Active state,
        /// Version2 and type mapping. It returns a full Vault for PutVaultObsolete.
        /// </summary>
        private static Vault ConvertRepositoryToVault(RepositoryEntity repository)
        {
            if (repository is null)
            {
                return null;
            }

            return new Vault()
            {
                Id = repository.ID,
                Name = repository.Name,
                Description = repository.Description,
                State = VaultState.Active,
                Type = repository.RepositorySettings.VaultType.ToHubVaultType(),
                Version = VaultVersion.Version2,
            };
        }
        #endregion // Vaults
    }
}
