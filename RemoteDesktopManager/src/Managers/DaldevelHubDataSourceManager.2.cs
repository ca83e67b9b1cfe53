/*
 * Reads and writes hub-side global resources, user dashboards, connection and vault logs, and
 * privileged access checkout requests for one data source. Each public method gets a HubClient
 * from GetClient(dataSourceID), converts local model objects to hub payloads or back, and calls
 * one or two client endpoints. Dashboard data and log details are stored as JSON encrypted with
 * the key from GetHubKey(dataSourceID), so reading them back needs the same data source's key. Log
 * readers load the user history at most once per call and resolve every log's user name from it.
 * The checkout policy methods fall back to fixed answers when IsSupportedByServerSince rejects
 * version 2024.1.100.
 */
using Daldevel.Cryptography;
using Daldevel.DataStore.Managed.Common.Model;
using Daldevel.DataStore.Managed.Common.Model.PreferenceModel;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Newtonsoft.Json;
using RemoteDesktopManager.Business.Shared.Dashboard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        /*
         * Methods for Global resources
         */
        public static void SaveGlobalImage(Guid dataSourceID, Guid vaultId, Connection toSave)
        {
            // The hub entry is built from the connection and stored under the connection's own ID,
            // so the local object and the global image share one identifier.
            var client = GetClient(dataSourceID);
            var entry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave, false);
            client.PutGlobalImage(toSave.ID, entry);
        }

        public static void SaveGlobalMacroScriptTool(Guid dataSourceID, Guid vaultId, Connection toSave)
        {
            var client = GetClient(dataSourceID);
            var entry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave, false);
            client.PutGlobalMacroScriptTool(toSave.ID, entry);
        }

        public static void SaveGlobalTemplate(Guid dataSourceID, Guid vaultId, Connection toSave)
        {
            var client = GetClient(dataSourceID);
            // Name is overwritten with TemplateName before conversion so the stored entry carries
            // the template name; this changes the caller's Connection, which keeps the new Name
            // after the call.
            toSave.Name = toSave.TemplateName;
            var entry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave, false);
            client.PutGlobalTemplate(toSave.ID, entry);
        }

        public static void SaveGlobalVaultRoot(Guid dataSourceID, Guid repositoryID, Connection root)
        {
            // Unlike the other global savers, the root goes through
            // ConvertConnectionToEntryForTransfer with the repository ID, and the entry is built
            // before GetClient is called, so a conversion exception is raised before any client is
            // obtained.
            var entry = ConvertConnectionToEntryForTransfer(dataSourceID, repositoryID, null, root, false);
            var client = GetClient(dataSourceID);
            client.PutGlobalRoot(root.ID, entry);
        }

        public static void SaveGlobalVpn(Guid dataSourceID, Guid vaultId, Connection toSave)
        {
            var client = GetClient(dataSourceID);
            var entry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave, false);
            client.PutGlobalVpn(toSave.ID, entry);
        }

        /*
         * Methods for Dashboards
         */
        public static void DeleteDashboard(Guid dataSourceID, Guid dashboardID)
        {
            HubClient client = GetClient(dataSourceID);
            client.DeleteDashboard(dashboardID);
        }

        /// <summary>
        /// Only a 404 from the hub becomes null; any other ApiException status or other exception
        /// propagates. UpsertDashboard relies on null meaning no stored dashboard exists.
        /// </summary>
        public static DashboardWidgetVaultLayout GetUserDashboard(Guid dataSourceID, Guid dashboardID)
        {
            HubClient client = GetClient(dataSourceID);
            try
            {
                UserDashboard dashboard = client.GetUserDashboard(dashboardID);
                return ConvertToDashboardWidgetVaultLayout(dataSourceID, dashboard);
            }
            catch (ApiException ex) when (ex.StatusCode == 404)
            {
                return null;
            }
        }

        public static IEnumerable<DashboardWidgetVaultLayout> GetUserDashboards(Guid dataSourceID, Guid vaultID)
        {
            HubClient client = GetClient(dataSourceID);
            // GetUserDashboardByVault runs now, but each dashboard is decrypted and deserialized
            // only when the caller enumerates the result, and enumerating twice converts twice.
            var userDashboards = from d in client.GetUserDashboardByVault(vaultID) select ConvertToDashboardWidgetVaultLayout(dataSourceID, d);
            return userDashboards;
        }

        public static void UpsertDashboard(Guid dataSourceID, Guid userID, DashboardWidgetVaultLayout widgetVaultLayout)
        {
            HubClient client = GetClient(dataSourceID);
            // The stored copy is looked up by the incoming layout's ID; null means the dashboard
            // is new and is written without merging.
            DashboardWidgetVaultLayout currentUserDashboard = GetUserDashboard(dataSourceID, widgetVaultLayout.ID);

            if (currentUserDashboard != null)
            {
                // Merge rule: incoming configurations win, and stored ones whose ID is absent from
                // the incoming layout are appended. Example: incoming {A, B'} and stored {B, C}
                // give {A, B', C}, so leaving a configuration out of the incoming layout does not
                // remove it from the hub.
                var overridenConfigurations = widgetVaultLayout.DashboardWidgetConfigurations.ToList();
                foreach (DashboardWidgetConfiguration configuration in currentUserDashboard.DashboardWidgetConfigurations)
                {
                    if (widgetVaultLayout.DashboardWidgetConfigurations.All(d => d.ID != configuration.ID))
                    {
                        overridenConfigurations.Add(configuration);
                    }
                }
                // The merged array is written back onto the caller's layout object, so the caller
                // sees the combined list after the call.
                widgetVaultLayout.DashboardWidgetConfigurations = overridenConfigurations.ToArray();
            }

            // userID only sets the metadata owner; the dashboard ID and vault ID come from the
            // layout itself.
            var userDashboard = ConvertToUserDashboard(dataSourceID, widgetVaultLayout, userID);
            client.PutUserDashboard(userDashboard.Id, userDashboard);
        }

        private static DashboardWidgetVaultLayout ConvertToDashboardWidgetVaultLayout(Guid dataSourceID, UserDashboard userDashboard)
        {
            // The encrypted Data is decrypted with the hub key and parsed as JSON, then ID and
            // VaultID are overwritten from the hub record, so the record's values win over
            // whatever the JSON held.
            var hubKey = GetHubKey(dataSourceID);
            var decryptedData = userDashboard.Data.DecryptWithKeyAsUtf8String(hubKey);
            var dashboardWidgetVaultLayout = JsonManager.LoadObjectFromString<DashboardWidgetVaultLayout>(decryptedData);
            dashboardWidgetVaultLayout.ID = userDashboard.Id;
            dashboardWidgetVaultLayout.VaultID = userDashboard.Metadata.VaultId;
            return dashboardWidgetVaultLayout;
        }

        private static UserDashboard ConvertToUserDashboard(Guid dataSourceID, DashboardWidgetVaultLayout widgetVaultLayout, Guid userId)
        {
            // Reverse of ConvertToDashboardWidgetVaultLayout: the whole layout, including its ID
            // and VaultID, is serialized to JSON, encrypted with the hub key and stored as a
            // base64 string in Data.
            var userDashboard = new UserDashboard();
            userDashboard.Id = widgetVaultLayout.ID;
            userDashboard.Metadata = new UserDashboardMetadata();
            userDashboard.Metadata.UserId = userId;
            userDashboard.Metadata.VaultId = widgetVaultLayout.VaultID;
            string serializedObject = JsonManager.SaveObjectToString(widgetVaultLayout);
            var hubKey = GetHubKey(dataSourceID);
            userDashboard.Data = serializedObject.EncryptWithKeyAsBase64String(hubKey);
            return userDashboard;
        }

        /*
         * Methods for Logs
         */

        public static ConnectionLogEntity[] GetConnectionLogs(Guid dataSourceID, Guid repositoryID, Guid connectionID, Connection connection, string lastTick)
        {
            var client = GetClient(dataSourceID);
            // User history is fetched once and shared by every conversion; no authenticated user
            // is passed, so IsPrivate is false for every returned log, and ToArray makes the
            // conversion run before returning.
            ICollection<UserHistory> users = client.GetUsersHistory();
            return client.GetEntryLogsArchived(repositoryID, connectionID, lastTick).Select(log => ConvertLogToConnectionLogEntity(log, dataSourceID, repositoryID, connectionID, users, null, connection)).ToArray();
        }

        public static (ConnectionLogEntity[] logs, bool hasReachedMax, string lastTick) GetSortedEntryLogs(Guid dataSourceId, Guid repositoryId, Guid connectionId, Connection connection, DateTime? startTime, DateTime? endTime, string lastTick = null)
        {
            var client = GetClient(dataSourceId);
            var logs = client.GetSortedEntryLogs(repositoryId, connectionId, startTime, endTime, lastTick);
            // An empty page reports hasReachedMax as true and still returns the server's LastTick;
            // any non-empty page reports false, however few logs it holds.
            if (logs.Logs.Count <= 0)
            {
                return (Array.Empty<ConnectionLogEntity>(), true, logs.LastTick);
            }

            // User history is fetched only after the empty-page check, so an empty page costs a
            // single hub call.
            ICollection<UserHistory> users = client.GetUsersHistory();
            return (logs.Logs.Select(log => ConvertLogToConnectionLogEntity(log, dataSourceId, repositoryId, connectionId, users, null, connection)).ToArray(), false, logs.LastTick);
        }

        public static (ConnectionLogEntity[] logs, bool hasReachedMax, string lastTick) GetSortedVaultLogs(Guid dataSourceID, Guid repositoryID, DateTime? startTime, DateTime? endTime, string lastTick)
        {
            var client = GetClient(dataSourceID);
            ICollection<UserHistory> users = client.GetUsersHistory();
            var logs = client.GetSortedVaultLogsV3(repositoryID, startTime, endTime, lastTick);
            if (logs.Logs.Count <= 0)
            {
                return (Array.Empty<ConnectionLogEntity>(), true, logs.LastTick);
            }

            // The current user lets each log be flagged private when the vault is that user's own
            // vault, and the cached vault supplies the vault name; no connection is passed, so
            // each log gets a random ConnectionID and null connection and group names.
            var currentUser = GetAuthenticatedUser(dataSourceID, false);
            var vaultFromCache = GetVaultFromCache(dataSourceID, repositoryID);
            return (logs.Logs.Select(log => ConvertLogToConnectionLogEntity(dataSourceID, log, repositoryID, users, currentUser, vaultFromCache)).ToArray(), false, logs.LastTick);
        }

        public static IEnumerable<ConnectionLogEntity> GetVaultLogs(Guid dataSourceID, Guid repositoryID, string lastTick)
        {
            var client = GetClient(dataSourceID);
            ICollection<UserHistory> users = client.GetUsersHistory();
            var logs = client.GetVaultLogsArchivedV3(repositoryID, lastTick);

            var currentUser = GetAuthenticatedUser(dataSourceID, false);
            var vaultFromCache = GetVaultFromCache(dataSourceID, repositoryID);
            // The hub calls above run immediately, but decryption and conversion of each log are
            // deferred until the returned sequence is enumerated.
            return logs.Select(log => ConvertLogToConnectionLogEntity(dataSourceID, log, repositoryID, users, currentUser, vaultFromCache));
        }

        public static void InsertLog(Guid dataSourceID, Guid repositoryID, Guid connectionID, LogConnectionOpenedInfo info)
        {
            HubClient client = GetClient(dataSourceID);
            ConnectionLogEntity log = info.ToConnectionLogEntity();
            // The entity goes to JSON, is encrypted with the hub key and then base64-encoded;
            // ConvertLogToConnectionLogEntity undoes these steps in reverse order when the log is
            // read back.
            string data = JsonManager.SaveObjectToString(log).EncryptWithKey(GetHubKey(dataSourceID)).EncodeToBase64String();
            client.PutComment(repositoryID, connectionID, data);
        }

        public static void PostDaldevelSendLogByEmail(Guid dataSourceId, LogConnectionDaldevelSendBase info)
        {
            HubClient client = GetClient(dataSourceId);

            // One log is posted per recipient, so an empty Recipients collection posts nothing.
            var vaultId = info.Connection.RepositoryID.ToGuid();
            var connectionId = info.Connection.ID;
            foreach (string recipient in info.Recipients)
            {
                DaldevelSendLogs log = ConvertLogConnectionInfoToDaldeVelendLogs(dataSourceId, info, recipient, vaultId, ConnectionLogMessage.DaldevelSendByEmail);

                client.PostEntryDaldevelSendLogs(vaultId, connectionId, log);
            }
        }

        public static void PostDaldevelSendLogByLink(Guid dataSourceId, LogConnectionDaldevelSendBase info)
        {
            HubClient client = GetClient(dataSourceId);
            var vaultId = info.Connection.RepositoryID.ToGuid();
            var connectionId = info.Connection.ID;

            // A link share has no recipient, so RecipientEmail is sent as an empty string.
            DaldevelSendLogs log = ConvertLogConnectionInfoToDaldeVelendLogs(dataSourceId, info, string.Empty, vaultId, ConnectionLogMessage.DaldevelSendByPasswordlessLink);
            client.PostEntryDaldevelSendLogs(vaultId, connectionId, log);
        }

        private static DaldevelSendLogs ConvertLogConnectionInfoToDaldeVelendLogs(Guid dataSourceId, LogConnectionDaldevelSendBase info, string recipient, Guid vaultId, ConnectionLogMessage connectionLogMessage)
        {
            // The sender is taken from the cached current user; any message other than
            // DaldevelSendByEmail maps to the Link share method.
            var currentUser = GetCurrentUserFromCache(dataSourceId);
            return new DaldevelSendLogs
            {
                SenderName = currentUser.Name,
                SenderId = currentUser.Id,
                RecipientEmail = recipient,
                ShareMethod = connectionLogMessage == ConnectionLogMessage.DaldevelSendByEmail ? DaldevelSendShareMethod.Email : DaldevelSendShareMethod.Link,
                VaultId = vaultId,
                EntryId = info.Connection.ID,
            };
        }

        private static ConnectionLogEntity ConvertLogToConnectionLogEntity(Guid dataSourceID, Log log, Guid repositoryID, ICollection<UserHistory> users, AuthenticatedUser user, Vault vault)
        {
            // Vault-level logs pass Guid.Empty as the connection ID, so each resulting entity
            // receives a fresh random ConnectionID and no connection name or group.
            return ConvertLogToConnectionLogEntity(log, dataSourceID, repositoryID, Guid.Empty, users, user, null, vault);
        }

        private static ConnectionLogEntity ConvertLogToConnectionLogEntity(Log log, Guid dataSourceID, Guid repositoryID, Guid connectionId, ICollection<UserHistory> users, AuthenticatedUser user = null, Connection connection = null, Vault vault = null)
        {
            ConnectionLogEntity logEntity = new ConnectionLogEntity();

            // When Data is empty, logEntity stays a blank entity, so TicketNumber, Prompt,
            // ActiveTime and ClosePrompt keep their default values.
            if (!string.IsNullOrEmpty(log.Data))
            {
                var hubKey = GetHubKey(dataSourceID);
                string decryptedData = log.Data.Base64StringToByteArray().DecryptWithKeyAsUtf8String(hubKey);
                logEntity = JsonManager.LoadObjectFromString<ConnectionLogEntity>(decryptedData);
            }

            // The log message is a name looked up as a localized format string; with zero
            // arguments the text is used as is, so braces in it are never parsed by string.Format.
            string translationFormat = LocalizationManager.GetBusinessTextFromName(log.Message);
            // The all-F user ID is shown as the translated text "System", and a user ID missing
            // from the history yields an empty name rather than null.
            string username = log.UserId == Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF") ? LocalizationManager.Source.GetTranslation("System") : (users.FirstOrDefault(u => u.Id.Equals(log.UserId))?.Name ?? string.Empty);

            // log.DateTime is treated as the end time and Duration is subtracted for the start.
            // Example: an end of 10:30 with a 15 minute duration gives a start of 10:15, in both
            // local time and UTC.
            var result = new ConnectionLogEntity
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
                Message = log.Arguments.Count == 0 ? translationFormat : string.Format(translationFormat, log.Arguments.ToArray()),
                Username = username,
                LoggedUserName = username,
                CanModify = false,
                TicketNumber = logEntity.TicketNumber,
                Prompt = logEntity.Prompt,
                ActiveTime = logEntity.ActiveTime,
                ClosePrompt = logEntity.ClosePrompt
            };
            // A null vault passes a null name to SetVaultName.
            result.SetVaultName(vault?.Name);
            return result;
        }

        /*
         * Methods for PAM
         */
        public static void ApproveCheckoutRequest(Guid dataSourceId, Guid vaultId, Guid checkoutId, PamCheckout checkout)
        {

            HubClient client = GetClient(dataSourceId);
            // The stored request is fetched first and only Status, ApproverMessage and
            // ExpiresInMinutes are copied from the local checkout, with ApproverId set to the
            // cached current user; every other field, including EntryId, keeps the hub's value.
            CheckoutApprovalRequest currentData = client.GetCheckoutAppprovalRequest(vaultId, checkoutId);
            CheckoutApprovalRequest updatedData = ConvertPamCheckoutToCheckoutApprovalRequest(checkout);

            currentData.Status = updatedData.Status;
            currentData.ApproverId = GetCurrentUserFromCache(dataSourceId).Id;
            currentData.ApproverMessage = updatedData.ApproverMessage;
            currentData.ExpiresInMinutes = updatedData.ExpiresInMinutes;

            // VaultId is the actual id of the vault, do not confuse it with entry id
            client.ApproveCheckoutAppprovalRequest(vaultId, currentData.EntryId, checkoutId, currentData);
        }

        public static PamCheckout CancelCheckoutRequest(Guid dataSourceId, Guid vaultId, Guid checkoutId)
        {
            HubClient client = GetClient(dataSourceId);
            client.CancelCheckoutAppprovalRequest(vaultId, checkoutId);
            // The returned checkout is built locally with only Status set to Cancelled and carries
            // no data from the hub.
            return new PamCheckout { Status = PamCheckoutStatus.Cancelled };
        }

        public static void CheckInPamCredential(Guid dataSourceId, Guid vaultId, Guid pamCredentialId)
        {
            HubClient client = GetClient(dataSourceId);
            client.PutEntryStateCheckin(vaultId, pamCredentialId);
        }

        public static void CheckoutPamCredential(Guid dataSourceId, Guid vaultId, PamCheckout checkout)
        {
            HubClient client = GetClient(dataSourceId);
            CheckoutApprovalRequest dataToSend = ConvertPamCheckoutToCheckoutApprovalRequest(checkout);
            // The request is always sent with Id set to Guid.Empty, whatever ID the local checkout
            // held.
            dataToSend.Id = Guid.Empty;
            client.CreateCheckoutAppprovalRequest(vaultId, dataToSend);
        }

        public static void DenyCheckoutRequest(Guid dataSourceId, Guid vaultId, PamCheckout checkout)
        {
            HubClient client = GetClient(dataSourceId);
            CheckoutApprovalRequest dataToSend = ConvertPamCheckoutToCheckoutApprovalRequest(checkout);
            // Unlike ApproveCheckoutRequest, nothing is fetched first: the converted checkout is
            // sent as is, and its own EntryId and Id select the request.
            client.DenyCheckoutAppprovalRequest(vaultId, dataToSend.EntryId, dataToSend.Id, dataToSend);
        }

        // Retrieves all the pending and approved checkouts.
        // If there are no checkouts, the call will return an empty array.
        public static PamCheckout[] GetActivePendingPamCheckoutsByVault(Guid dataSourceId, Guid vaultId)
        {
            HubClient client = GetClient(dataSourceId);
            // User history is loaded once and used to resolve the user names of every returned
            // checkout.
            var users = GetUserHistory(dataSourceId);

            return client.GetCheckoutAppprovalRequests(vaultId)
                .Where(r => r.Status is CheckoutApprovalRequestStatus.Pending or CheckoutApprovalRequestStatus.Approved)
                .Select(r => ConvertCheckoutApprovalRequestToPamCheckout(r, users))
                .ToArray();
        }

        public static List<IPamAccountViewModel> GetAllPrivilegedAccounts(Guid dataSourceId, Guid vaultId)
        {
            var pamConnections = GetPamConnections(dataSourceId, vaultId);
            // Each PAM connection is wrapped in a PamAccountViewModel, and Cast widens the items
            // to the interface so a List of IPamAccountViewModel can be returned.
            return pamConnections.Select(c => new PamAccountViewModel(c)).Cast<IPamAccountViewModel>().ToList();
        }

        public static bool GetCanApproveOwnCheckout(Guid dataSourceId, Guid vaultId)
        {
            HubClient client = GetClient(dataSourceId);
            // The vault comes from the cache and the system settings from the hub, then the
            // overload decides; callers that already hold both objects can call the overload
            // directly and skip these lookups.
            var vault = GetVaultFromCache(dataSourceId, vaultId);
            var systemSettings = client.GetSystemSettings();
            return GetCanApproveOwnCheckout(dataSourceId, vault, systemSettings);
        }

        public static bool GetCanApproveOwnCheckout(Guid dataSourceId, Vault vault, SystemSettings systemSettings)
        {
            // When the server does not support version 2024.1.100, approving one's own checkout is
            // always allowed, whatever the vault or system policy says.
            if (!IsSupportedByServerSince(dataSourceId, new Version(2024, 1, 100)))
            {
                return true;
            }

            // && binds tighter than ||, so the result is true for a vault policy of Allow, or for
            // FollowSystem when the system policy is AllowByDefault; for example, a vault policy
            // of DualApproval gives false.
            return vault.PamConfigurations.VaultCheckoutPolicy == PAMCheckoutPolicy.Allow ||
                vault.PamConfigurations.VaultCheckoutPolicy == PAMCheckoutPolicy.FollowSystem &&
                systemSettings.PamConfigurations.PamCheckoutPolicy == PAMSystemCheckoutPolicy.AllowByDefault;
        }

        public static PamCheckoutApprovalMode GetCheckoutApprovalMode(Guid dataSourceId, Vault vault, SystemSettings systemSettings)
        {
            // When the server does not support version 2024.1.100, single approval is always
            // reported.
            if (!IsSupportedByServerSince(dataSourceId, new Version(2024, 1, 100)))
            {
                return PamCheckoutApprovalMode.SingleApproval;
            }

            // The conditional operator has the lowest precedence, so the whole || expression is
            // its condition: a vault policy of DualApproval, or FollowSystem with a system default
            // of DualApprovalByDefault, gives dual approval, and every other combination gives
            // single approval.
            return vault.PamConfigurations.VaultCheckoutPolicy == PAMCheckoutPolicy.DualApproval ||
                vault.PamConfigurations.VaultCheckoutPolicy == PAMCheckoutPolicy.FollowSystem &&
                systemSettings.PamConfigurations.PamCheckoutPolicy == PAMSystemCheckoutPolicy.DualApprovalByDefault
                ? PamCheckoutApprovalMode.DualApproval : PamCheckoutApprovalMode.SingleApproval;
        }
    }
}
