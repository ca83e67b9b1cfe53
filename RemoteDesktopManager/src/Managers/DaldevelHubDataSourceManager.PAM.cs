/*
 * Bridges the application's objects (connections, dashboard layouts, log entities, PAM checkouts)
 * to hub client calls for one data source. Each public method gets a client with
 * GetClient(dataSourceID), converts its input with a private helper, and calls one or a few client
 * endpoints. Dashboard layouts and log payloads are JSON that is encrypted or decrypted with the
 * key from GetHubKey, so the write and read paths must use the same key. Log reads page through
 * results with a lastTick cursor and resolve user names from the hub's user history. Some calls
 * use IsSupportedByServerSince to pick an endpoint or a policy rule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Daldevel.Hub.Clients;
using Daldevel.Utils;

using RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

using Entities = Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// Stores a connection as a global template, keyed by the connection's ID.
        /// </summary>
        public static void SaveGlobalTemplate(Guid dataSourceID, Guid vaultId, Connection toSave)
        {
            var client = GetClient(dataSourceID);
            // Overwrites the caller's Name with TemplateName before conversion, so the stored
            // entry carries the template name; the passed Connection stays changed after the call.
            toSave.Name = toSave.TemplateName;
            // Passes false and an empty connection array, the same arguments SaveGlobalVpn uses.
            var hubEntry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave, false, Array.Empty<Connection>());
            client.PutGlobalTemplate(toSave.ID, hubEntry);
        }

        public static void SaveGlobalVaultRoot(Guid dataSourceID, Guid repositoryID, Connection root)
        {
            // Unlike the other saves, this uses the transfer conversion with a default third
            // argument and a null last argument; the root's ID keys the PUT.
            var entra = ConvertConnectionToEntryForTransfer(dataSourceID, repositoryID, default, root, false, null);
            GetClient(dataSourceID).PutGlobalRoot(root.ID, entra);
        }

        public static void SaveGlobalVpn(Guid dataSourceID, Guid vaultId, Connection toSave)
        {
            var client = GetClient(dataSourceID);
            var hubEntry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave, false, Array.Empty<Connection>());
            client.PutGlobalVpn(toSave.ID, hubEntry);
        }

        public static void DeleteDashboard(Guid dataSourceID, Guid dashboardID)
        {
            var client = GetClient(dataSourceID);
            client.DeleteDashboard(dashboardID);
        }

        /// <summary>
        /// Returns null when the hub answers 404, so callers must handle a missing dashboard; any
        /// other API error propagates.
        /// </summary>
        public static global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout GetUserDashboard(Guid dataSourceID, Guid dashboardID)
        {
            var client = GetClient(dataSourceID);
            try
            {
                var dashboard = client.GetUserDashboard(dashboardID);
                var toReturn = ConvertToDashboardWidgetVaultLayout(dataSourceID, dashboard);
                return toReturn;
            }
            catch (ApiException e) when (e.StatusCode == 404)
            {
                return null;
            }
        }

        public static IEnumerable<global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout> GetUserDashboards(Guid dataSourceID, Guid vaultID)
        {
            var client = GetClient(dataSourceID);
            // Select is deferred, so decryption and JSON parsing run each time the result is
            // enumerated, and a decryption failure appears at enumeration rather than here.
            var dashboards = client.GetUserDashboardByVault(vaultID)
                .Select(d => ConvertToDashboardWidgetVaultLayout(dataSourceID, d));
            return dashboards;
        }

        public static void UpsertDashboard(Guid dataSourceID, Guid userID, global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout widgetVaultLayout)
        {
            var client = GetClient(dataSourceID);
            // The layout's ID becomes the PUT key, so saving a layout with an existing ID replaces
            // that dashboard.
            var dashboard = ConvertToUserDashboard(dataSourceID, widgetVaultLayout, userID);
            client.PutUserDashboard(dashboard.Id, dashboard);
        }

        private static global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout ConvertToDashboardWidgetVaultLayout(Guid dataSourceID, UserDashboard userDashboard)
        {
            var hubKey = GetHubKey(dataSourceID);
            // Data is decrypted with the hub key into UTF-8 JSON; this is the inverse of
            // ConvertToUserDashboard.
            var decryptedData = Daldevel.Cryptography.Managed.DecryptWithKeyAsUtf8String(userDashboard.Data, hubKey);
            var widgetVaultLayout = JsonManager.LoadObjectFromString<global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout>(decryptedData);
            // ID and VaultID are taken from the hub record, so the server's values win over any
            // values inside the encrypted JSON.
            widgetVaultLayout.ID = userDashboard.Id;
            widgetVaultLayout.VaultID = userDashboard.Metadata.VaultId;
            return widgetVaultLayout;
        }

        /// <summary>
        /// UserId and VaultId travel in clear metadata, while the whole serialized layout goes into
        /// the encrypted Data field.
        /// </summary>
        private static UserDashboard ConvertToUserDashboard(Guid dataSourceID, global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout widgetVaultLayout, Guid userId)
        {
            var userDashboard = new UserDashboard();
            userDashboard.Id = widgetVaultLayout.ID;
            userDashboard.Metadata = new UserDashboardMetadata();
            userDashboard.Metadata.UserId = userId;
            userDashboard.Metadata.VaultId = widgetVaultLayout.VaultID;
            var json = JsonManager.SaveObjectToString(widgetVaultLayout);
            var hubKey = GetHubKey(dataSourceID);
            userDashboard.Data = Daldevel.Cryptography.Managed.EncryptWithKeyAsBase64String(json, hubKey);
            return userDashboard;
        }

        #region Logging

        public static Entities.ConnectionLogEntity[] GetConnectionLogs(Guid dataSourceID, Guid repositoryID, Guid connectionID, Connection connection, string lastTick)
        {
            var client = GetClient(dataSourceID);
            // User history is fetched once and shared by every converted log to resolve user
            // names.
            var users = client.GetUsersHistory();

            var logEntities = client.GetEntryLogsArchived(repositoryID, connectionID, lastTick)
                .Select(log => ConvertLogToConnectionLogEntity(log, dataSourceID, repositoryID, connectionID, users, null, connection));
            return logEntities.ToArray();
        }

        /// <param name="lastTick">
        /// The last tick from which the method will continue.
        /// If equals to <see langword="null"/>, returns the tick for the last log, and there will be no available logs after.
        /// </param>
        /// <returns>An array of <seealso cref="Entities.ConnectionLogEntity"/>, and a boolean indicating if there are still logs available.</returns>
        public static (Entities.ConnectionLogEntity[] logEntities, bool lastBatch, string lastTick) GetSortedEntryLogs(Guid dataSourceId, Guid repositoryId, Guid connectionId, Connection connection, DateTime? startTime, DateTime? endTime, string lastTick = null)
        {
            var client = GetClient(dataSourceId);
            var logs = client.GetSortedEntryLogs(repositoryId, connectionId, startTime, endTime, lastTick);
            // An empty page returns early without calling GetUsersHistory. lastBatch is true only
            // for an empty page, so callers keep paging until a request returns no logs.
            if (logs.Logs.Count == 0)
                return (Array.Empty<Entities.ConnectionLogEntity>(), true, logs.LastTick);

            var users = client.GetUsersHistory();
            var connectionLogs = logs.Logs.Select(log => ConvertLogToConnectionLogEntity(log, dataSourceId, repositoryId, connectionId, users, null, connection));
            return (connectionLogs.ToArray(), false, logs.LastTick);
        }

        /// <param name="lastTick">
        /// The last tick from which the method will continue.
        /// If equals to <see langword="null"/>, returns the tick for the last log, and there will be no available logs after.
        /// </param>
        /// <returns>An array of <seealso cref="Entities.ConnectionLogEntity"/>, and a boolean indicating if there are still logs available.</returns>
        public static (Entities.ConnectionLogEntity[] logEntities, bool lastBatch, string lastTick) GetSortedVaultLogs(Guid dataSourceID, Guid repositoryID, DateTime? startTime, DateTime? endTime, string lastTick)
        {
            var client = GetClient(dataSourceID);
            // Unlike the entry variant, user history is fetched even when the page turns out to be
            // empty.
            var users = client.GetUsersHistory(); 
            // Picks the newer sorted endpoint when IsSupportedByServerSince reports the server
            // supports it, and otherwise falls back to the Obsolete endpoint with the same
            // arguments.
            var logsResponse = IsSupportedByServerSince(dataSourceID, new Version(2024, 3)) ? client.GetSortedVaultLogs(repositoryID, startTime, endTime, lastTick) : client.GetSortedVaultLogsObsolete(repositoryID, startTime, endTime, lastTick);

            if (logsResponse.Logs.Count == 0)
                return (Array.Empty<Entities.ConnectionLogEntity>(), true, logsResponse.LastTick);

            // The authenticated user decides IsPrivate: a log is private when repositoryID equals
            // the user's VaultId.
            var user = GetAuthenticatedUser(dataSourceID, false);
            var vault = GetVaultFromCache(dataSourceID, repositoryID);

            // This overload passes Guid.Empty as the connection ID, so each entity gets a fresh
            // random ConnectionID.
            var logEntities = logsResponse.Logs.Select(log => ConvertLogToConnectionLogEntity(dataSourceID, log, repositoryID, users, user, vault));
            return (logEntities.ToArray(), false, logsResponse.LastTick);
        }

        /// <summary>
        /// Returns a deferred sequence: conversion and decryption run on enumeration. Each
        /// enumeration also generates new random ConnectionIDs, so two passes over the result do
        /// not yield matching IDs.
        /// </summary>
        public static IEnumerable<Entities.ConnectionLogEntity> GetVaultLogs(Guid dataSourceID, Guid repositoryID, string lastTick)
        {
            var client = GetClient(dataSourceID);
            var users = client.GetUsersHistory();
            var logs = IsSupportedByServerSince(dataSourceID, new Version(2024, 3)) ? client.GetVaultLogsArchived(repositoryID, lastTick) : client.GetVaultLogsArchivedObsolete(repositoryID, lastTick);

            var user = GetAuthenticatedUser(dataSourceID, false);
            var vault = GetVaultFromCache(dataSourceID, repositoryID);

            var logEntities = logs.Select(log => ConvertLogToConnectionLogEntity(dataSourceID, log, repositoryID, users, user, vault));
            return logEntities;
        }

        public static void InsertLog(Guid dataSourceID, Guid repositoryID, Guid connectionID, LogConnectionOpenedInfo info)
        {
            var client = GetClient(dataSourceID);
            var connectionLogEntity = info.ToConnectionLogEntity();
            var hubKey = GetHubKey(dataSourceID);
            // The entity becomes JSON, is encrypted with the hub key and is Base64 encoded. This
            // is the exact reverse of the decode path in ConvertLogToConnectionLogEntity (Base64
            // to bytes, decrypt, parse).
            string encodedLogMessage = Daldevel.Cryptography.Utils.EncodeToBase64String(Daldevel.Cryptography.Managed.EncryptWithKey(JsonManager.SaveObjectToString(connectionLogEntity), hubKey));
            client.PutComment(repositoryID, connectionID, encodedLogMessage);
        }

        public static void PostDaldevelSendLogByEmail(Guid dataSourceId, LogConnectionDaldevelSendBase info)
        {
            var client = GetClient(dataSourceId);
            var vaultId = info.Connection.RepositoryID.ToGuid();
            var entryId = info.Connection.ID;
            // One hub log is posted per recipient; an empty Recipients list posts nothing.
            foreach (var recipient in info.Recipients)
            {
                var hubLog = ConvertLogConnectionInfoToDaldeVelendLogs(dataSourceId, info, recipient, vaultId, RemoteDesktopManager.ConnectionLogMessage.DaldevelSendEmailSent);
                client.PostEntryDaldevelSendLogs(vaultId, entryId, hubLog);
            }
        }

        public static void PostDaldevelSendLogByLink(Guid dataSourceId, LogConnectionDaldevelSendBase info)
        {
            var client = GetClient(dataSourceId);
            var vaultId = info.Connection.RepositoryID.ToGuid();
            var entryId = info.Connection.ID;
            // A link share is logged once, with an empty recipient email.
            var hubLog = ConvertLogConnectionInfoToDaldeVelendLogs(dataSourceId, info, string.Empty, vaultId, RemoteDesktopManager.ConnectionLogMessage.DaldevelSendLinkCreated);
            client.PostEntryDaldevelSendLogs(vaultId, entryId, hubLog);
        }

        private static DaldevelSendLogs ConvertLogConnectionInfoToDaldeVelendLogs(Guid dataSourceId, LogConnectionDaldevelSendBase info, string recipient, Guid vaultId, RemoteDesktopManager.ConnectionLogMessage connectionLogMessage)
        {
            // The sender is the current user from the cache for this data source.
            var hubUser = GetCurrentUserFromCache(dataSourceId, false);
            var hubLog = new DaldevelSendLogs
            {
                SenderId = hubUser.Id,
                SenderName = hubUser.Name,
                RecipientEmail = recipient,
                ShareMethod = connectionLogMessage == RemoteDesktopManager.ConnectionLogMessage.DaldevelSendEmailSent ? DaldevelSendShareMethod.Email : DaldevelSendShareMethod.Link,
                VaultId = vaultId,
                EntryId = info.Connection.ID,
            };
            return hubLog;
        }

        private static Entities.ConnectionLogEntity ConvertLogToConnectionLogEntity(Guid dataSourceID, Log log, Guid repositoryID, ICollection<UserHistory> users, AuthenticatedUser user, Vault vault)
        {
            // Vault-wide logs have no connection, so Guid.Empty is passed as the connection ID and
            // null as the connection, and the vault is forwarded for its name.
            return ConvertLogToConnectionLogEntity(log, dataSourceID, repositoryID, Guid.Empty, users, user, null, vault);
        }

        private static Entities.ConnectionLogEntity ConvertLogToConnectionLogEntity(Log log, Guid dataSourceID, Guid repositoryID, Guid connectionId, ICollection<UserHistory> users, AuthenticatedUser user = null, Connection connection = null, Vault vault = null)
        {
            var logData = new Entities.ConnectionLogEntity();
            // Data is optional; when it is null or empty, TicketNumber, Prompt, ActiveTime and
            // ClosePrompt come from a default-constructed entity.
            if (!string.IsNullOrEmpty(log.Data))
            {
                var hubKey = GetHubKey(dataSourceID);
                logData = JsonManager.LoadObjectFromString<Entities.ConnectionLogEntity>(Daldevel.Cryptography.Managed.DecryptWithKeyAsUtf8String(Daldevel.Cryptography.Utils.Base64StringToByteArray(log.Data), hubKey));
            }

            // log.Message is a resource name that is resolved to localized text, not display text
            // itself.
            var message = LocalizationManager.GetBusinessTextFromName(log.Message);

            // The all-F user ID maps to the translated "System". Any other ID takes the first
            // matching user-history name, or an empty string when no user matches.
            var userName = log.UserId == Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF") ? LocalizationManager.Source.GetTranslation("System") : users.FirstOrDefault(u => u.Id.Equals(log.UserId))?.Name ?? string.Empty;

            var connectionLogEntity = new Entities.ConnectionLogEntity
            {
                RepositoryID = repositoryID,
                IsPrivate = repositoryID.Equals(user?.VaultId),
                ConnectionID = Guid.Empty.Equals(connectionId) ? Guid.NewGuid() : connectionId,
                ConnectionName = connection?.Name,
                GroupName = connection?.Group,
                ID = log.Id,
                StartDateTime = log.DateTime.ToLocalTime() - log.Duration,
                StartDateTimeUTC = log.DateTime.ToUniversalTime() - log.Duration,
                EndDateTime = log.DateTime.ToLocalTime(),
                EndDateTimeUTC = log.DateTime.ToUniversalTime(),
                Message = log.Arguments.Count == 0 ? message : string.Format(message, log.Arguments.ToArray()),
                Username = userName,
                LoggedUserName = userName,
                CanModify = false,
                TicketNumber = logData.TicketNumber,
                Prompt = logData.Prompt,
                ActiveTime = logData.ActiveTime,
                ClosePrompt = logData.ClosePrompt,
            };
            // The vault name is null for entry logs, which pass no vault.
            connectionLogEntity.SetVaultName(vault?.Name);

            return connectionLogEntity;
        }

        #endregion

        #region PAM

        public static void ApproveCheckoutRequest(Guid dataSourceId, Guid vaultId, Guid checkoutId, PamCheckout checkout)
        {
            var client = GetClient(dataSourceId);
            // Reads the server's current request, so fields the caller does not set keep their
            // server values.
            var checkoutRequest = client.GetCheckoutAppprovalRequest(vaultId, checkoutId);
            var pendingUpdate = ConvertPamCheckoutToCheckoutApprovalRequest(checkout);
            // Only Status, ApproverMessage and ExpiresInMinutes come from the caller's checkout;
            // the approver is always the current cached user.
            checkoutRequest.Status = pendingUpdate.Status;
            checkoutRequest.ApproverId = GetCurrentUserFromCache(dataSourceId, false).Id;
            checkoutRequest.ApproverMessage = pendingUpdate.ApproverMessage;
            checkoutRequest.ExpiresInMinutes = pendingUpdate.ExpiresInMinutes;
            // EntryId comes from the server's copy of the request, not from the caller's checkout.
            client.ApproveCheckoutAppprovalRequest(vaultId, checkoutRequest.EntryId, checkoutId, checkoutRequest);
        }

        public static PamCheckout CancelCheckoutRequest(Guid dataSourceId, Guid vaultId, Guid checkoutId)
        {
            var client = GetClient(dataSourceId);
            client.CancelCheckoutAppprovalRequest(vaultId, checkoutId);
            // The returned checkout has only Status set to Cancelled; every other field keeps its
            // default.
            var checkout = new PamCheckout();
            checkout.Status = PamCheckoutStatus.Cancelled;
            return checkout;
        }

        public static void CheckInPamCredential(Guid dataSourceId, Guid vaultId, Guid pamCredentialId)
        {
            var client = GetClient(dataSourceId);
            client.PutEntryStateCheckin(vaultId, pamCredentialId);
        }

        public static void CheckoutPamCredential(Guid dataSourceId, Guid vaultId, PamCheckout checkout)
        {
            var client = GetClient(dataSourceId);
            // The caller's checkout is converted into an approval request, which is created as a
            // new request in the vault.
            var pendingUpdate = ConvertPamCheckoutToCheckoutApprovalRequest(checkout);
            pendingUpdate.Id = default; // So it is new and not conflicting
            client.CreateCheckoutAppprovalRequest(vaultId, pendingUpdate);
        }

        public static void DenyCheckoutRequest(Guid dataSourceId, Guid vaultId, PamCheckout checkout)
        {
            var client = GetClient(dataSourceId);
            // Unlike approval, nothing is fetched first: EntryId, Id and every other field come
            // from the caller's checkout as converted.
            var checkoutRequest = ConvertPamCheckoutToCheckoutApprovalRequest(checkout);
            client.DenyCheckoutAppprovalRequest(vaultId, checkoutRequest.EntryId, checkoutRequest.Id, checkoutRequest);
        }

        public static PamCheckout[] GetActivePendingPamCheckoutsByVault(Guid dataSourceId, Guid vaultId)
        {
            var client = GetClient(dataSourceId);
            var users = GetUserHistory(dataSourceId);
            // Only Approved or Pending requests are kept; any other status is dropped.
            var checkouts = client.GetCheckoutAppprovalRequests(vaultId).Where(r => r.Status == CheckoutApprovalRequestStatus.Approved || r.Status == CheckoutApprovalRequestStatus.Pending);
            // Null permissions are passed here, unlike GetPamAccount, which passes the account's
            // PAM permissions.
            return checkouts.Select(r => ConvertCheckoutApprovalRequestToPamCheckout(r, users, null)).ToArray();
        }

        /// <summary>
        /// The PAM accounts among a vault's entries.
        /// </summary>
        public static Connection[] GetPamConnections(Guid dataSourceId, Guid vaultId)
        {
            // The converter receives every vault entry in a dictionary keyed by Id so it can look
            // up other entries; ToDictionary throws if two entries share an Id.
            var entries = GetVaultEntries(GetClient(dataSourceId), GetCurrentUserFromCache(dataSourceId, false), vaultId).ToDictionary(e => e.Id, e => e);
            return entries.Values
                .Select(e => ConvertEntryToConnection(dataSourceId, vaultId, e, entries))
                .Where(c => c != null && c.ConnectionType == ConnectionType.PAM)
                .ToArray();
        }

        public static List<IPamAccountViewModel> GetAllPrivilegedAccounts(Guid dataSourceId, Guid vaultId)
        {
            var connections = GetPamConnections(dataSourceId, vaultId);
            // Each PAM connection is wrapped in a PamAccountViewModel, and the list is typed as
            // the interface.
            return connections.Select(c => new PamAccountViewModel(c)).ToList<IPamAccountViewModel>();
        }

        public static bool GetCanApproveOwnCheckout(Guid dataSourceId, Guid vaultId)
        {
            // Convenience overload: loads the cached vault and the system settings, then applies
            // the policy rule below.
            var client = GetClient(dataSourceId);
            var vault = GetVaultFromCache(dataSourceId, vaultId);
            var systemSettings = client.GetSystemSettings();
            return GetCanApproveOwnCheckout(dataSourceId, vault, systemSettings);
        }

        public static bool GetCanApproveOwnCheckout(Guid dataSourceId, Vault vault, SystemSettings systemSettings)
        {
            // On a supporting server, self-approval is allowed when the vault policy is Enable, or
            // when the policy is Inherit and the system policy is Enable; Require or any other
            // value gives false.
            if (!IsSupportedByServerSince(dataSourceId, new Version(2024, 1, 100)))
                return true; // By default, it will be true for older versions
            else
                return vault.PamConfigurations.VaultCheckoutPolicy == PAMCheckoutPolicy.Enable || (vault.PamConfigurations.VaultCheckoutPolicy == PAMCheckoutPolicy.Inherit && systemSettings.PamConfigurations.PamCheckoutPolicy == PAMSystemCheckoutPolicy.Enable);
        }

        public static PamCheckoutApprovalMode GetCheckoutApprovalMode(Guid dataSourceId, Vault vault, SystemSettings systemSettings)
        {
            // Older servers always use Automatic. Otherwise, approval is requested only when
            // Require is set on the vault directly or inherited from the system policy; every
            // other case is Automatic.
            if (!IsSupportedByServerSince(dataSourceId, new Version(2024, 1, 100)))
                return PamCheckoutApprovalMode.Automatic;
            else if (vault.PamConfigurations.VaultCheckoutPolicy == PAMCheckoutPolicy.Require || (vault.PamConfigurations.VaultCheckoutPolicy == PAMCheckoutPolicy.Inherit && systemSettings.PamConfigurations.PamCheckoutPolicy == PAMSystemCheckoutPolicy.Require))
                return PamCheckoutApprovalMode.RequestApproval;
            else
                return PamCheckoutApprovalMode.Automatic;
        }

        public static IPamAccountViewModel GetPamAccount(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            var client = GetClient(dataSourceId);
            var vault = GetVaultFromCache(dataSourceId, vaultId);
            var systemSettings = client.GetSystemSettings();
            // The entry is fetched from the server rather than from the cached vault entries.
            var entry = client.GetEntry(vaultId, entryId);
            var users = GetUserHistory(dataSourceId);
            var canApproveOwnCheckout = GetCanApproveOwnCheckout(dataSourceId, vault, systemSettings);
            var connection = ConvertEntryToCommonConnection(dataSourceId, vaultId, entry);
            // Must run before the checkout mapping below, which reads connection.PAM.Permissions
            // and assigns connection.PAM.Checkouts, so connection.PAM must already be set.
            ConvertConnectionToPamConnection(connection, vault, entry, canApproveOwnCheckout);

            // Every request for the entry is mapped, with no status filter, unlike
            // GetActivePendingPamCheckoutsByVault.
            var checkoutRequests = client.GetCheckoutAppprovalRequestsByEntry(vaultId, entryId);
            connection.PAM.Checkouts = checkoutRequests.Select(r => ConvertCheckoutApprovalRequestToPamCheckout(r, users, connection.PAM.Permissions)).ToArray();

            return new PamAccountViewModel(connection);
        }

        public static Connection GetPamProvider(Guid dataSourceId, Guid vaultId, Guid entryId)
        {
            // Looks first among the current connections of the given vault.
            var provider = GetCurrentConnections(dataSourceId, vaultId).FirstOrDefault(x => x.ID == entryId);
            if (provider == null) // Maybe it was a global provider
            {
                var client = GetClient(dataSourceId);
                // When the vault has no match, the entry is read from the global PAM provider
                // vault, but it is converted with the requested vaultId.
                var entry = client.GetEntry(HubPamSubDataSource.GlobalPAMProviderVault, entryId);
                provider = ConvertEntryToCommonConnection(dataSourceId, vaultId, entry);
            }
            return provider;
        }

        #endregion
    }
}
