/*
 * Translates between the hub client's vaults, entries, checkout requests and logs and the app's
 * connection, checkout, log and repository models, mainly for privileged-access (PAM) accounts.
 * Each public method gets the client for the data source, fetches hub objects, then converts them
 * into the app's models. The state these methods share is vaultsCache, keyed by data source and
 * vault id: GetVault and GetActiveSharedVaults write it, and GetVaultFromCache and
 * GetCachedVaultPermissions read it. HasVaultChanged reads timestampTransactionStates. Building a
 * PAM connection takes a fixed order: common conversion first, then the PAM conversion, and only
 * then anything that needs the resolved permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Properties;
using Vault = Daldevel.Hub.Clients.Vault;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        #region PAM Methods

        /// <summary>
        /// Builds the full account view from several sources: the vault (cached when possible),
        /// system settings, the entry and the user-name history. The account's permissions are
        /// resolved before its checkout requests are mapped, so that each checkout can carry them.
        /// </summary>
        public static IPamAccountViewModel GetPamAccount(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var client = GetClient(dataSourceId);

            var vault = GetVaultFromCache(dataSourceId, vaultId);
            var settings = client.GetSystemSettings();
            var entry = client.GetEntry(vaultId, entryId);
            var users = GetUserHistory(dataSourceId);

            // Whether a user may approve their own checkout depends on both the vault and the
            // system-wide settings.
            var canApproveOwnCheckout = GetCanApproveOwnCheckout(dataSourceId, vault, settings);

            var connection = ConvertEntryToCommonConnection(dataSourceId, vaultId, entry);

            // Must run after the common conversion on the line above, because it fills
            // connection.PAM on that same object and switches its type to PAM.
            ConvertConnectionToPamConnection(connection, vault, entry, canApproveOwnCheckout);

            var checkouts = client.GetCheckoutAppprovalRequestsByEntry(vaultId, entryId);

            // Passing connection.PAM.Permissions attaches the account's resolved permissions to
            // each checkout. GetPamCheckoutById and GetPamCheckouts omit this argument, so their
            // checkouts have null ResolvedPermissions.
            connection.PAM.Checkouts = checkouts.Select(r => ConvertCheckoutApprovalRequestToPamCheckout(r, users, connection.PAM.Permissions)).ToArray();

            return new PamAccountViewModel(connection);
        }

        /// <summary>
        /// Returns the connection already loaded for the vault when one has the same ID. Only when
        /// none matches does it fetch the entry from the hub.
        /// </summary>
        public static Connection GetPamProvider(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var existingConnection = GetCurrentConnections(dataSourceId, vaultId).FirstOrDefault(x => x.ID == entryId);

            if (existingConnection == null)
            {
                // The fallback reads from the global PAM provider vault rather than vaultId, yet
                // the conversion below is still passed the caller's vaultId.
                var entry = GetClient(dataSourceId).GetEntry(HubPamSubDataSource.GlobalPAMProviderVault, entryId);

                existingConnection = ConvertEntryToCommonConnection(dataSourceId, vaultId, entry);
            }

            return existingConnection;
        }

        /// <summary>
        /// Approvers come back sorted by name and are converted with the flag set to false.
        /// </summary>
        public static UserEntity[] GetPamCheckoutApprovers(Guid dataSourceId, Guid vaultId, Guid entryId)
            => GetClient(dataSourceId)
                .GetEntryApprovers(vaultId, entryId)
                .OrderBy(u => u.Name)
                .Select(u => ConvertUserToUserEntity(u, dataSourceId, false)).ToArray();

        /// <summary>
        /// Looks up a single request by its own id. Names are resolved from the user history, and
        /// no permissions are attached.
        /// </summary>
        public static PamCheckout GetPamCheckoutById(Guid dataSourceId, Guid vaultId, Guid id)
        {
            var approvalRequest = GetClient(dataSourceId).GetCheckoutAppprovalRequest(vaultId, id);
            var users = GetUserHistory(dataSourceId);

            return ConvertCheckoutApprovalRequestToPamCheckout(approvalRequest, users);
        }

        public static PamCheckout[] GetPamCheckouts(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var approvalRequests = GetClient(dataSourceId).GetCheckoutAppprovalRequestsByEntry(vaultId, entryId);
            var users = GetUserHistory(dataSourceId);

            return approvalRequests
                .Select(r => ConvertCheckoutApprovalRequestToPamCheckout(r, users))
                .ToArray();
        }

        /// <summary>
        /// Prepares a connection for launching. It goes through the same common and PAM conversions
        /// as GetPamAccount, then decrypts the hub connection keys, then resolves passwords. Keys
        /// are decrypted before passwords are resolved.
        /// </summary>
        public static Connection GetPamConnectionForBrokering(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var client = GetClient(dataSourceId);

            var entry = client.GetPamEntryIfCheckout(vaultId, entryId);
            var vault = GetVaultFromCache(dataSourceId, vaultId);
            var settings = client.GetSystemSettings();

            var connection = ConvertEntryToCommonConnection(dataSourceId, vaultId, entry);

            var canApproveOwnCheckout = GetCanApproveOwnCheckout(dataSourceId, vault, settings);

            ConvertConnectionToPamConnection(connection, vault, entry, canApproveOwnCheckout);

            DecryptHubConnectionKeys(dataSourceId, connection);

            ResolvePasswords(dataSourceId, connection);

            return connection;
        }

        public static LogsWithCount GetPamEntryLogs(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            // Null is passed as the last argument. The raw logs are then mapped with user names by
            // ConvertLogsToLogsWithCount.
            var logs = GetClient(dataSourceId).GetEntryLogsArchived(vaultId, entryId, null);

            return ConvertLogsToLogsWithCount(dataSourceId, logs);
        }

        public static LogsWithCount GetPamVaultLogs(Guid dataSourceId, Guid vaultId)
        {
            var logs = GetClient(dataSourceId).GetVaultLogsArchivedV3(vaultId, null);

            return ConvertLogsToLogsWithCount(dataSourceId, logs);
        }

        /// <summary>
        /// Lists only team vaults in the Normal state. The whole list arrives in one call, so
        /// TotalCount always equals the number of items in Data.
        /// </summary>
        public static PamPagedResult<PamTeamFolderViewModel> GetPamVaults(Guid dataSourceId)
        {
            PamPagedResult<PamTeamFolderViewModel> result = new PamPagedResult<PamTeamFolderViewModel>();

            IEnumerable<Vault> vaults = GetClient(dataSourceId)
                .GetVaultsV3().Where(v => v.Type == VaultType.Team && v.State == VaultState.Normal);

            List<PamTeamFolderViewModel> pamVaults = new List<PamTeamFolderViewModel>();

            foreach (Vault vault in vaults)
            {
                pamVaults.Add(new PamTeamFolderViewModel {Id = vault.Id, Name = vault.Name });
            }

            result.Data = pamVaults;
            result.TotalCount = pamVaults.Count;

            return result;
        }

        public static bool IsPamAccountCheckedOutByAnotherUser(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var approvalRequests = GetClient(dataSourceId).GetCheckoutAppprovalRequestsByEntry(vaultId, entryId);

            // True when any request is Active and was created by someone other than the
            // authenticated user. Because of &&, the authenticated user is looked up once per
            // Active request. An empty request list gives false.
            return approvalRequests.Any(r =>
                r.Status == CheckoutApprovalRequestStatus.Active && ((User)GetAuthenticatedUser(dataSourceId, false)).Id != r.Audit.CreatedBy);
        }

        public static bool IsPamEnabled(Guid dataSourceId)
            => GetClient(dataSourceId).GetProductLicenses().ProductLicensesByKey.Values.Any(l => l.IsPAMLicense);

        /// <summary>
        /// Validates a provider connection through the hub. Only PAM connections whose provider
        /// type is HubCredential are sent. Any other connection returns false with a "not
        /// supported" message, without calling the hub.
        /// </summary>
        public static (bool success, string message) TestProvider(Guid dataSourceId, Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.PAM || connection.PAMProvider.PamType != PamConnectionType.HubCredential)
            {
                return (false, UIResources.lblFeatureNotSupported);
            }

            // Guid.Parse throws when RepositoryID is not a valid Guid string.
            var entryForTransfer =
                ConvertConnectionToEntryForTransfer(dataSourceId, Guid.Parse(connection.RepositoryID), connection: connection, isSideChannel: false);

            var validationResult = GetClient(dataSourceId).ValidatePAMProvider(entryForTransfer);

            string msg = null;
            // Only the "CouldNotReachX" error gets a message, formatted with the provider's tenant
            // ID. Every other outcome returns a null message.
            if (validationResult.Error == "CouldNotReachX")
            {
                msg = string.Format(MsgResources.CouldNotReachX, connection.PAMProvider?.TenantID);
            }

            return (validationResult?.Success ?? false, msg);
        }

        /// <summary>
        /// Wraps the hub's heartbeat result for the entry: its success flag and its error text.
        /// </summary>
        public static PamHeartbeatResult CheckPamCredentialSynchronizationStatus(Guid dataSourceId, Guid vaultId, Guid Id)
        {
            var result = GetClient(dataSourceId).GetEntryHeartbeat(vaultId, Id);
            return new PamHeartbeatResult(result.IsSuccessful, result.Error);
        }

        /// <summary>
        /// Returns exactly the success flag and error text that the hub's password-reset call
        /// reports.
        /// </summary>
        public static (bool success, string error) InitiateAndWaitForPasswordReset(Guid dataSourceId, Guid vaultId, Guid Id)
        {
            var result = GetClient(dataSourceId).PostEntryPasswordReset(vaultId, Id);
            return (result.IsSuccessful, result.Error);
        }

        /// <summary>
        /// Maps each hub status to the PAM status of the same name. Any other value throws
        /// ArgumentOutOfRangeException, which also stops the checkout conversions that call this
        /// method.
        /// </summary>
        private static PamCheckoutStatus ConvertCheckoutApprovalRequestStatusToPamCheckoutStatus(CheckoutApprovalRequestStatus approvalRequestStatus)
        {
            switch (approvalRequestStatus)
            {
                case CheckoutApprovalRequestStatus.Active:
                    return PamCheckoutStatus.Active;

                case CheckoutApprovalRequestStatus.Approved:
                    return PamCheckoutStatus.Approved;

                case CheckoutApprovalRequestStatus.Canceled:
                    return PamCheckoutStatus.Canceled;

                case CheckoutApprovalRequestStatus.Expired:
                    return PamCheckoutStatus.Expired;

                case CheckoutApprovalRequestStatus.Rejected:
                    return PamCheckoutStatus.Rejected;

                case CheckoutApprovalRequestStatus.Finished:
                    return PamCheckoutStatus.Finished;
            }

            throw new ArgumentOutOfRangeException(nameof(approvalRequestStatus), approvalRequestStatus, null);
        }

        /// <summary>
        /// ApproverName uses ApproverIdToNotify while ApproverId is Guid.Empty, and ApproverId once
        /// it is set. Any id missing from the user history gives an empty name. CheckoutDateTime is
        /// set only for Active requests and comes from Audit.ModifiedDate. For example, an Active
        /// request last modified at 10:00 shows 10:00, while a Finished one shows null.
        /// </summary>
        private static PamCheckout ConvertCheckoutApprovalRequestToPamCheckout(CheckoutApprovalRequest approvalRequest,
            Dictionary<Guid, UserHistory> users, PamPermissions permissions = null)
            => new PamCheckout
            {
                ID = approvalRequest.Id,

                ApproverID = approvalRequest.ApproverId,
                ApproverMessage = approvalRequest.ApproverMessage,
                ApproverName = approvalRequest.ApproverId == Guid.Empty
                    ? (users.TryGetValue(approvalRequest.ApproverIdToNotify, out var approverToNotify) ? approverToNotify.Name : string.Empty)
                    : (users.TryGetValue(approvalRequest.ApproverId, out var approver) ? approver.Name : string.Empty),

                CredentialID = approvalRequest.EntryId,
                CredentialName = approvalRequest.EntryName,

                Duration = approvalRequest.RequestedMinutes,
                Reason = approvalRequest.RequesterMessage,

                Status = ConvertCheckoutApprovalRequestStatusToPamCheckoutStatus(approvalRequest.Status),

                UserID = approvalRequest.Audit.CreatedBy,
                UserName = users.TryGetValue(approvalRequest.Audit.CreatedBy, out var userHistory) ? userHistory.Name : string.Empty,

                VaultId = approvalRequest.VaultId,
                ResolvedPermissions = permissions,
                CheckoutDateTime = approvalRequest.Status != CheckoutApprovalRequestStatus.Active ? null : (DateTime?)approvalRequest.Audit.ModifiedDate,

                ResetPasswordOnCheckin = approvalRequest.ResetPasswordOnCheckin
            };

        /// <summary>
        /// Fills the connection's existing PAM section in place. It copies the connection ID and
        /// builds permissions from the entry plus the vault's aggregated permissions. The PAM type
        /// is set from the entry's metadata: credential entries become HubCredential, provider
        /// entries become HubProvider, and any other entry type keeps the current PamType. Finally
        /// the connection is marked as PAM.
        /// </summary>
        private static void ConvertConnectionToPamConnection(Connection connection, Vault vault, Entry entry, bool canApproveOwnCheckout)
        {
            var pamConnection = connection.PAM;

            pamConnection.Id = connection.ID;
            pamConnection.Permissions = ConvertEntryPemissionsToBasePamPermissions(entry, vault.AggregatedUserPermissions, canApproveOwnCheckout);
            pamConnection.PamType = entry.Metadata.Type switch
            {
                EntryType.PAMCredential => PamConnectionType.HubCredential,
                EntryType.PAMPAMProvider => PamConnectionType.HubProvider,
                _ => pamConnection.PamType
            };

            connection.ConnectionType = ConnectionType.PAM;
        }

        private static PamPermissions ConvertEntryPemissionsToBasePamPermissions(Entry entry, VaultPermission vaultPermission, bool canApproveOwnCheckout)
        {
            // Example: ViewEntries false with temporary ViewEntries true gives both CanReadAccount
            // and CanListAccount true, since both flags come from the same pair.
            var userPermissions = entry.AggregatedUserPermissions;
            var userTemporaryPermissions = entry.AggregatedUserTemporaryPermissions;

            // Each flag reads the temporary permission only when the permanent one is false. A
            // null temporary value at that point counts as false.
            // Edit rights grant update, sensitive-data update and rotation together. Export comes
            // from the vault, not the entry.
            return new PamPermissions
            {
                CanReadAccount = userPermissions.ViewEntries || userTemporaryPermissions.ViewEntries == true,
                CanListAccount = userPermissions.ViewEntries || userTemporaryPermissions.ViewEntries == true,
                CanUpdateAccount = userPermissions.EditEntries || userTemporaryPermissions.EditEntries == true,
                CanUpdateSensitiveData = userPermissions.EditEntries || userTemporaryPermissions.EditEntries == true,
                CanRotateSensitiveData = userPermissions.EditEntries || userTemporaryPermissions.EditEntries == true,
                CanDeleteAccount = userPermissions.DeleteEntries || userTemporaryPermissions.DeleteEntries == true,
                CanExportAccount = vaultPermission.ExportEntries,
                CanReadSensitiveData = userPermissions.ViewPassword || userTemporaryPermissions.ViewPassword == true,
                CanExecuteSensitiveData = userPermissions.ExecuteEntries || userTemporaryPermissions.ExecuteEntries == true,
                CanReadLog = userPermissions.ViewEntryLogs || userTemporaryPermissions.ViewEntryLogs == true,
                CanApproveCheckoutRequest = userPermissions.ApproveCheckout || userTemporaryPermissions.ApproveCheckout == true,
                CanForceCheckin = userPermissions.ForceCheckin || userTemporaryPermissions.ForceCheckin == true,
                CanApproveOwnCheckout = canApproveOwnCheckout
            };
        }

        /// <summary>
        /// Count is taken from the collection right away, but LogEntries is a deferred Select. Each
        /// LogDto is built only when the sequence is enumerated, and it is rebuilt on every
        /// enumeration, using the user history captured here.
        /// </summary>
        private static LogsWithCount ConvertLogsToLogsWithCount(Guid dataSourceId, ICollection<Log> logs)
        {
            var users = GetUserHistory(dataSourceId);

            return new LogsWithCount
            {
                Count = logs.Count,
                LogEntries = logs.Select(l => ConvertLogToBaseLogDto(l, users))
            };
        }

        private static LogDto ConvertLogToBaseLogDto(Log log, Dictionary<Guid, UserHistory> users)
        {
            // The stored message is a resource name. It is resolved to localized text before the
            // argument index is chosen and before formatting.
            string message = LocalizationManager.GetBusinessTextFromName(log.Message);

            // Logs present the credential's name as the second argument of the mssage
            int nameParamIndex = message.Equals("Entry '{1}' password used") ? 1 : 0;

            // Example: for "Entry '{1}' password used" with arguments ["x", "DB admin"], the name
            // is "DB admin". ElementAtOrDefault returns null when there are too few arguments, and
            // a null or empty name leaves Credential null.
            string credentialName = log.Arguments.ElementAtOrDefault(nameParamIndex);
            CredentialLogEntry credential = (!string.IsNullOrEmpty(credentialName)) ? new() { Name = credentialName } : null;

            // Format runs only when there are arguments, so a message without arguments is used as
            // is. A log user missing from the user history gets an empty Username.
            return new LogDto
            {
                ID = log.Id,

                UserID = log.UserId,
                DateTime = log.DateTime,
                Message = log.Arguments.Count == 0 ? message : string.Format(message, log.Arguments.ToArray<object>()),
                Username = users.TryGetValue(log.UserId, out UserHistory logUser) ? logUser.Name : string.Empty,

                Credential = credential
            };
        }

        /// <summary>
        /// Reverse mapping, used to send a checkout request. Duration fills both RequestedMinutes
        /// and ExpiresInMinutes. ApproverID becomes the approver to notify, not the acting
        /// approver. Status and audit data are not set.
        /// </summary>
        private static CheckoutApprovalRequest ConvertPamCheckoutToCheckoutApprovalRequest(PamCheckout pamCheckout)
        {
            return new CheckoutApprovalRequest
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

        #endregion PAM Methods

        /// <summary>
        /// Returns shared vaults in the Normal state. As a side effect it caches each of them, so
        /// later GetVaultFromCache calls for these vaults need no network request.
        /// </summary>
        public static RepositoryEntity[] GetActiveSharedVaults(Guid dataSourceId)
        {
            var vaults = GetClient(dataSourceId).GetVaultsV3();

            var currentUser = GetCurrentUser(dataSourceId, false);

            var vaultsToReturn = new List<RepositoryEntity>();

            foreach (var vault in vaults)
            {
                if (vault.Type.IsShared() &&
                    vault.State == VaultState.Normal)
                {
                    vaultsCache.Set(dataSourceId, vault.Id, vault);

                    vaultsToReturn.Add(ConvertVaultToRepositoryEntity(vault, currentUser));
                }
            }

            return vaultsToReturn.ToArray();
        }

        /// <summary>
        /// Reads only the cache and never fetches. An uncached vault yields a default
        /// VaultPermission. GetVaultFromCache, by contrast, fetches on a miss.
        /// </summary>
        public static VaultPermission GetCachedVaultPermissions(Guid dataSourceId, Guid currentRepositoryID)
        {
            if (!vaultsCache.Contains(dataSourceId, currentRepositoryID))
            {
                return new VaultPermission();
            }
            else
            {
                return vaultsCache.Get(dataSourceId, currentRepositoryID).AggregatedUserPermissions;
            }
        }

        /// <summary>
        /// Picks the first active shared vault in the order the hub returns them, or null when
        /// there are none. Calling GetActiveSharedVaults also refreshes the cache for those vaults.
        /// </summary>
        public static RepositoryEntity GetDefaultRepository(Guid dataSourceID)
        {
            var repositories = GetActiveSharedVaults(dataSourceID);

            if (repositories == null || repositories.Length == 0)
            {
                return null;
            }

            return repositories[0];
        }

        public static RepositoryEntity GetRepository(Guid dataSourceId, Guid vaultId)
        {
            var vault = GetVaultFromCache(dataSourceId, vaultId);
            var currentUser = GetCurrentUser(dataSourceId, false);

            return ConvertVaultToRepositoryEntity(vault, currentUser);
        }

        /// <summary>
        /// Returns the public vaults the current user cannot view, each with its owners filled in.
        /// </summary>
        public static RepositoryEntity[] GetUnassignedAvailableRepositories(Guid dataSourceId)
        {
            var vaults = GetAllPublicsVaults(dataSourceId);
            var currentUser = GetCurrentUser(dataSourceId, false);

            // Pre-compute for optimization.
            var fullUsersCache = GetUsers(dataSourceId).ToDictionary(u => u.Id);
            var fullGroupsCache = GetGroups(dataSourceId).ToDictionary(g => g.Id);
            var systemVaultManagers = GetSystemVaultManagers(dataSourceId, fullUsersCache, fullGroupsCache);

            var vaultsToReturn = new List<RepositoryEntity>();

            foreach (var vault in vaults)
            {
                if (!vault.AggregatedUserPermissions.ViewVault)
                {
                    var entityToReturn = ConvertVaultToRepositoryEntity(vault, currentUser);

                    SetVaultOwners(vault, fullUsersCache, fullGroupsCache, entityToReturn, systemVaultManagers);

                    vaultsToReturn.Add(entityToReturn);
                }
            }

            return vaultsToReturn.ToArray();
        }

        /// <summary>
        /// Always calls the hub and overwrites any cached copy, so this method is the way to
        /// refresh a vault.
        /// </summary>
        public static Vault GetVault(Guid dataSourceId, Guid vaultId)
        {
            var vault = GetClient(dataSourceId).GetVaultV3(vaultId);

            vaultsCache.Set(dataSourceId, vaultId, vault);

            return vault;
        }

        /// <summary>
        /// A cache hit returns with no network call. A miss goes through GetVault, which fetches
        /// the vault and caches it.
        /// </summary>
        public static Vault GetVaultFromCache(Guid dataSourceId, Guid currentRepositoryID)
        {
            if (vaultsCache.Contains(dataSourceId, currentRepositoryID))
            {
                return vaultsCache.Get(dataSourceId, currentRepositoryID);
            }
            else
            {
                return GetVault(dataSourceId, currentRepositoryID);
            }
        }

        public static bool HasVaultChanged(Guid dataSourceID, Guid repositoryID, long repositoryVersion)
        {
            // Reuses timestampTransactionStates if it was updated no more than 1000 ms ago.
            // Otherwise it asks for fresh transaction states.
            TransactionStates transactionStates = (DateTime.Now - timestampTransactionStates.UpdatedOn).TotalMilliseconds > 1000
                ? GetTransactionStates(dataSourceID)
                : timestampTransactionStates;

            // Transaction states are keyed by the vault id in its default string form.
            string repositoryIDString = repositoryID.ToString();

            // A vault missing from the states counts as tick 0, so it never reports a change for a
            // version of 0 or more. Example: tick 42 with repositoryVersion 40 gives true; with 42
            // it gives false.
            return (transactionStates.Vaults.TryGetValue(repositoryIDString, out var vaultTransactionState)
                ? vaultTransactionState.Tick
                : 0) > repositoryVersion;
        }

        /// <summary>
        /// A null vault returns false without calling the hub.
        /// </summary>
        public static bool SaveRepository(Guid dataSourceID, RepositoryEntity vault)
        {
            if (vault == null)
            {
                return false;
            }

            var client = GetClient(dataSourceID);

            var upsertableVaultDTO = ConvertRepositoryEntityToUpsertableVaultDTO(vault);

            var saved = client.PutVaultV3(upsertableVaultDTO.Id, upsertableVaultDTO);

            // The result reports whether the saved vault's creation and modification timestamps
            // are equal, as they are for a record the put has just created. It does not report
            // whether the put succeeded.
            return saved.Audit.CreatedDate.Equals(saved.Audit.ModifiedDate);
        }

        /// <summary>
        /// State is always Normal and Version always V3. Only the id, name, description and
        /// converted vault type come from the entity.
        /// </summary>
        private static UpsertableVaultDTO ConvertRepositoryEntityToUpsertableVaultDTO(RepositoryEntity vault)
        {
            if (vault == null)
            {
                return null;
            }

            return new UpsertableVaultDTO
            {
                Id = vault.ID,
                Name = vault.Name,
                Description = vault.Description,
                State = VaultState.Normal,
                Type = vault.RepositorySettings.VaultType.ToHubVaultType(),
                Version = VaultVersion.V3
            };
        }
    }
}
