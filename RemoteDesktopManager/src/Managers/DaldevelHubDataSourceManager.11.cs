/*
 * Handles temporary access requests on a hub data source through the HubClient returned by
 * GetClient: creating, granting, approving, denying, cancelling, revoking and listing them.
 * Conversion helpers turn the application's AccessRequestEntity into the hub's
 * TemporaryAccessRequest and back, mapping statuses and entry permissions on the way. Authorizer
 * lookup gathers user ids from the system and vault permissions plus administrators, then narrows
 * them per entry and intersects the results across linked connections. Smaller helpers show a
 * message for a failed pre-login call, store per-data-source hub keys and versions, copy the
 * system transaction state, turn password-typed command parameters into plain text and prompt for
 * an offline private key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        #region Utils

        /// <summary>
        /// Turns an ApiException from a call made before login into one user-facing message and
        /// does not rethrow it. For a 403, the response body is read as the name of a
        /// ForbidResultReason, ignoring case.
        /// </summary>
        static void HandlePreLoginException(ApiException e)
        {
            switch (e.StatusCode)
            {
                case (int) HttpStatusCode.Forbidden:
                {
                    // The TryParse result is ignored. If the body is not a valid name,
                    // forbidResultReason keeps the enum's default value, so it is handled as
                    // whichever reason has that value, or by the default branch if no case matches
                    // it.
                    Enum.TryParse(e.Response, true, out ForbidResultReason forbidResultReason);
                    switch (forbidResultReason)
                    {
                        case ForbidResultReason.InvitationInvalidState:
                            UIManager.ShowErrorMessage(MsgResources.InvitationStateInvalidPleaseContactYourAdministratorToRequestAnInvitation);
                            break;
                        case ForbidResultReason.UserDisabled:
                            UIManager.ShowErrorMessage(MsgResources.UserIsDisabledPleaseContactYourAdministratorToEnableYourAccount);
                            break;
                        case ForbidResultReason.TwoFactorRequired:
                            UIManager.ShowErrorMessage(UIResources.lbl2FARequiredMessage);
                            break;
                        case ForbidResultReason.ServerUnlockRequired:
                            UIManager.ShowErrorMessage(MsgResources.YouMustDoTheInitialSetupViaTheWeb);
                            break;
                        case ForbidResultReason.CompanyDisabled:
                            UIManager.ShowErrorMessage(MsgResources.YourCompanyHasBeenTemporarilyDisabled);
                            break;
                        case ForbidResultReason.GeoIPRestriction:
                            UIManager.ShowErrorMessage(MsgResources.YourIPAddressIsNotAllowed);
                            break;
                        case ForbidResultReason.IPLegacyRestriction:
                            UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                            break;
                        // Both license reasons share one message.
                        case ForbidResultReason.LicenseInvalid:
                        case ForbidResultReason.LicenseLimitReached:
                            UIManager.ShowErrorMessage(MsgResources.InvalidLicense);
                            break;
                        case ForbidResultReason.HubDisabled:
                            UIManager.ShowErrorMessage(MsgResources.YouNeedAnAdministratorApprobationToAccessThisHub);
                            break;
                        // This reason is shown with ShowMessage instead of ShowErrorMessage.
                        case ForbidResultReason.PleaseVisitHubPersonalWebsiteToInitializeYourVault:
                            UIManager.ShowMessage(MsgResources.PleaseVisitHubPersonalWebsiteToInitializeYourVault);
                            break;
                        // An unrecognized reason shows the status, the raw response and the stack
                        // trace as detail lines under an access-denied message.
                        default:
                            UIManager.ShowErrorDetailMessage(MsgResources.AccessDenied, $"Status: {e.StatusCode}", $"Response: {e.Response}", "Stack:", e.StackTrace);
                            break;
                    }

                    break;
                }
                // A 500 shows only the generic message, with no details.
                case (int)HttpStatusCode.InternalServerError:
                    UIManager.ShowErrorMessage(MsgResources.UnknownError);
                    break;
                // Any other status, such as 401 or 404, shows the generic message with status,
                // response and stack details.
                default:
                    UIManager.ShowErrorDetailMessage(MsgResources.UnknownError, $"Status: {e.StatusCode}", $"Response: {e.Response}", "Stack:", e.StackTrace);
                    break;
            }
        }

        /// <summary>
        /// Changes every password-typed command-line parameter to plain text: the five fixed slots
        /// and all extra parameters. The connection is changed in place, and parameters of any
        /// other type are left as they are.
        /// </summary>
        static void SanitizeCommandLineForHub(Connection connection)
        {
            if (connection.Cmd.Parameter1DataType == CmdParamDataType.TextPassword) { connection.Cmd.Parameter1DataType = CmdParamDataType.Text; }
            if (connection.Cmd.Parameter2DataType == CmdParamDataType.TextPassword) { connection.Cmd.Parameter2DataType = CmdParamDataType.Text; }
            if (connection.Cmd.Parameter3DataType == CmdParamDataType.TextPassword) { connection.Cmd.Parameter3DataType = CmdParamDataType.Text; }
            if (connection.Cmd.Parameter4DataType == CmdParamDataType.TextPassword) { connection.Cmd.Parameter4DataType = CmdParamDataType.Text; }
            if (connection.Cmd.Parameter5DataType == CmdParamDataType.TextPassword) { connection.Cmd.Parameter5DataType = CmdParamDataType.Text; }

            // ExtraParametersData must not be null; an empty array leaves nothing to change.
            for (int i = 0; i < connection.Cmd.ExtraParametersData.Length; i++)
            {
                // Assigning through the array index updates the stored element itself.
                if (connection.Cmd.ExtraParametersData[i].Type == CmdParamDataType.TextPassword) { connection.Cmd.ExtraParametersData[i].Type = CmdParamDataType.Text; }
            }
        }

        /// <summary>
        /// Records the hub key in the shared hubKeys store, keyed by data source id.
        /// </summary>
        static void SetHubKey(Guid dataSourceId, byte[] hubKey)
        {
            hubKeys.Set(dataSourceId, hubKey);
        }

        /// <summary>
        /// Copies only the System part of the given states. The assignment changes the object
        /// returned by GetCachedTransactionStates instead of storing a new one, so the object's
        /// other members are kept.
        /// </summary>
        static void SetSystemTransactionState(Guid dataSourceID, TransactionStates states)
        {
            var cachedStates = GetCachedTransactionStates(dataSourceID);
            cachedStates.System = states.System;
        }

        /// <summary>
        /// Records the hub version in the shared hubVersions store, keyed by data source id.
        /// </summary>
        static void SetVersion(Guid dataSourceId, Version version)
        {
            hubVersions.Set(dataSourceId, version);
        }

        /// <summary>
        /// Shows the offline password form for the encryption context. Cancelling returns false
        /// with null bytes; otherwise it returns true with the form's private key bytes. Callers
        /// must check the return value before using passwordBytes.
        /// </summary>
        static bool TryGetHubOfflinePrivateKeyBytes(EncryptionContext encryptionContext, out byte[] passwordBytes)
        {
            var hubOfflinePasswordForm = UIService.ShowHubOfflinePassword(encryptionContext);

            if (hubOfflinePasswordForm.Canceled)
            {
                passwordBytes = null;
                return false;
            }

            passwordBytes = hubOfflinePasswordForm.PrivateKeyBytes;
            return true;
        }
        #endregion

        #region Public

        /// <summary>
        /// Approves a request. After conversion, the approver is replaced by the authenticated
        /// user, and the start and end come from the authorization dates. A missing date becomes
        /// its type's default value. The authenticated user must be a User, because the cast throws
        /// otherwise.
        /// </summary>
        public static void ApproveTemporaryAccessRequest(Guid dataSourceID, Guid vaultID, AccessRequestEntity accessRequest)
        {
            HubClient client = GetClient(dataSourceID);
            User authorizer = (User) GetAuthenticatedUser(dataSourceID);
            TemporaryAccessRequest tempAccessRequest = ConvertAccessRequestToTemporaryAccessRequest(accessRequest, vaultID);
            tempAccessRequest.ApproverId = authorizer.Id;
            tempAccessRequest.StartTime = accessRequest.AuthorizationDate.GetValueOrDefault();
            tempAccessRequest.EndTime = accessRequest.AuthorizationExpirationDate.GetValueOrDefault();

            // The hub finds the request by the Id converted from the entity's ID string.
            client.ApproveTemporaryAccess(vaultID, tempAccessRequest.Id, tempAccessRequest.ToDTOApprove());
        }

        public static void CancelRequest(Guid dataSourceID, Guid vaultID, Guid requestID)
        {
            var client = GetClient(dataSourceID);
            client.CancelTemporaryAccess(vaultID, requestID);
        }
        
        /// <summary>
        /// Returns true only for status code 200, so any other success code, such as 201, gives
        /// false.
        /// </summary>
        public static bool CreateTemporaryAccessRequest(Guid dataSourceID, Guid vaultID, AccessRequestEntity accessRequest, AccessRequestEntity[] linkedAccessRequests = null)
        {
            TemporaryAccessRequest tempAccessRequest = ConvertAccessRequestToTemporaryAccessRequest(accessRequest, vaultID, linkedAccessRequests);
            
            // The converted EntryPermission is sent again as RequestedEntryPermission, so the
            // request carries the permission being asked for.
            tempAccessRequest.RequestedEntryPermission = tempAccessRequest.EntryPermission;
            var response = GetClient(dataSourceID).PostTemporaryAccess(vaultID, tempAccessRequest.ToDTOCreate());

            return response.StatusCode == 200;
        }

        /// <summary>
        /// The route uses temporaryRequestID, while the body is built from the converted entity.
        /// </summary>
        public static void DenyTemporaryAccessRequest(Guid dataSourceID, Guid vaultID, Guid temporaryRequestID, AccessRequestEntity accessRequest)
        {
            HubClient client = GetClient(dataSourceID);
            TemporaryAccessRequest tempAccessRequest = ConvertAccessRequestToTemporaryAccessRequest(accessRequest, vaultID);

            client.DenyTemporaryAccess(vaultID, temporaryRequestID, tempAccessRequest.ToDTODeny());
        }

        /// <summary>
        /// Returns the user id strings that may authorize temporary access to the connection and to
        /// every linked connection. Vault, users, groups and entries are loaded first, then the
        /// system and vault authorizer sets are built once and reused for each connection.
        /// </summary>
        public static string[] GetTempAccessAuthorizersForEntry(Guid dataSourceId, Guid vaultId, Connection connection, Connection[] linkedConnections)
        {
            var vault = GetVaultFromCache(dataSourceId, vaultId);

            var users = GetUsers(dataSourceId);
            var groups = GetGroups(dataSourceId).ToDictionary(g => g.Id, g => g);
            // Entries are keyed by id so that each connection can find its hub entry. ToDictionary
            // throws if two entries share an id.
            var entries = GetVaultEntries(GetClient(dataSourceId), GetCurrentUserFromCache(dataSourceId), vaultId).ToDictionary(e => e.Id, e => e);

            HashSet<string> usedInExpr;
            HashSet<string> peopleInExpr;
            (usedInExpr, peopleInExpr) = GetVaultAndSystemTemporaryAccessAuthorizers(dataSourceId, vault, users, groups);

            // When the connection has no hub entry, hubEntry stays null and is passed on as null.
            entries.TryGetValue(connection.ID, out Entry hubEntry);
            var authorizers = GetAuthorizersFromEntry(connection, usedInExpr, peopleInExpr, hubEntry, groups, entries);

            IEnumerable<string> desc = authorizers;
            foreach (var linkedConnection in linkedConnections)
            {
                // Each linked connection is evaluated with its own hub entry.
                entries.TryGetValue(linkedConnection.ID, out Entry linkedHubEntry);
                var linkedConnectionAuthorizers = GetAuthorizersFromEntry(linkedConnection, usedInExpr, peopleInExpr, linkedHubEntry, groups, entries);
                // Keeps only ids found for every connection. Example: the main connection gives
                // {A,B,C} and two linked connections give {B,C} and {C,D}, so the result is {C}.
                // With no linked connections the result is the main set; linkedConnections itself
                // must not be null.
                desc = desc.Intersect(linkedConnectionAuthorizers);
            }

            // ToArray runs the deferred Intersect chain, which also drops duplicate ids.
            return desc.ToArray();
        }

        /// <summary>
        /// Users are fetched on each call so that requester and approver names can be resolved.
        /// </summary>
        public static AccessRequestEntity GetTemporaryAccessRequest(Guid dataSourceID, Guid vaultID, Guid tempRequestID)
        {
            HubClient client = GetClient(dataSourceID);
            TemporaryAccessRequest tempAccessRequest = client.GetTemporaryAccessRequest(vaultID, tempRequestID);
            ICollection<User> users = client.GetUsers();

            return ConvertTemporaryAccessRequestToRDMAccessRequestEntity(tempAccessRequest, users);
        }

        /// <summary>
        /// Lists requests for the vault. Each hub request gives one entity, plus one clone per
        /// linked entry id, with ParentID set to the parent request's id and ConnectionID to the
        /// linked entry. Example: a request with two linked entries gives three entities.
        /// </summary>
        public static AccessRequestEntity[] GetTemporaryAccessRequests(Guid dataSourceID, Guid vaultID)
        {
            HubClient client = GetClient(dataSourceID);
            ICollection<TemporaryAccessRequest> tempAccessRequests = client.GetTemporaryAccessRequests(vaultID);
            ICollection<User> users = client.GetUsers();

            Dictionary<Guid, Connection> connections = new Dictionary<Guid, Connection>();
            // Linked entry names come only from connectionsCache. If the vault is not cached, the
            // empty dictionary leaves every linked name empty.
            if (connectionsCache.Contains(dataSourceID, vaultID))
            {
                connections = connectionsCache.Get(dataSourceID, vaultID);
            }
            
            var accessRequests = new List<AccessRequestEntity>();
            foreach (TemporaryAccessRequest tempAccessRequest in tempAccessRequests)
            {
                AccessRequestEntity accessRequest = ConvertTemporaryAccessRequestToRDMAccessRequestEntity(tempAccessRequest, users);
                accessRequests.Add(accessRequest);

                // LinkedEntriesIds must not be null here, since Count is read directly.
                if (tempAccessRequest.LinkedEntriesIds.Count > 0)
                {
                    foreach (Guid entryId in tempAccessRequest.LinkedEntriesIds)
                    {
                        var linkedRequest = accessRequest.Clone();
                        linkedRequest.ParentID = tempAccessRequest.Id.ToString();
                        linkedRequest.ConnectionID = entryId.ToString();

                        linkedRequest.ConnectionName = connections.TryGetValue(entryId, out Connection entry)
                            ? entry.Name 
                            : String.Empty;

                        accessRequests.Add(linkedRequest);
                    }
                }
            }

            return accessRequests.ToArray();
        }
        
        /// <summary>
        /// Returns two sets, and callers depend on their order. The first set is the one that also
        /// gets every administrator's id; the second is filled only by the permission helpers.
        /// System permissions are applied before vault permissions, and repeated ids collapse
        /// because both are sets.
        /// </summary>
        public static (HashSet<string>, HashSet<string>) GetVaultAndSystemTemporaryAccessAuthorizers(Guid dataSourceID, Vault vault, IEnumerable<User> users, Dictionary<Guid, Group> groups)
        {
            var authorizers = new HashSet<string>();
            var authorizerUsers = new HashSet<string>();
            SystemSettings systemSettings = GetClient(dataSourceID).GetSystemSettings();

            SetAuthorizersAndUsersFromVaultPermissions(systemSettings.SystemVaultPermissions.Users, authorizerUsers, authorizers);
            SetAuthorizersAndUsersFromGroupsFromVaultPermissions(systemSettings.SystemVaultPermissions.Groups, authorizerUsers, authorizers, groups);
            SetAuthorizersAndUsersFromVaultPermissions(vault.VaultPermissions.Users, authorizerUsers, authorizers);
            SetAuthorizersAndUsersFromGroupsFromVaultPermissions(vault.VaultPermissions.Groups, authorizerUsers, authorizers, groups);

            // Administrators are added whatever the vault or system permissions say.
            foreach (User user in users)
            {
                if (user.IsAdministrator)
                {
                    authorizerUsers.Add(user.Id.ToString());
                }
            }

            return (authorizerUsers, authorizers);
        }

        /// <summary>
        /// Grants access directly, including linked entries, with the authorization dates as start
        /// and end. It returns true whenever the client call returns without throwing.
        /// </summary>
        public static bool GrantTemporaryAccess(Guid dataSourceID, Guid vaultID, AccessRequestEntity accessRequest, AccessRequestEntity[] linkedAccessRequests = null)
        {
            HubClient client = GetClient(dataSourceID);
            TemporaryAccessRequest tempAccessRequest = ConvertAccessRequestToTemporaryAccessRequest(accessRequest, vaultID, linkedAccessRequests);

            tempAccessRequest.StartTime = accessRequest.AuthorizationDate.GetValueOrDefault();
            tempAccessRequest.EndTime = accessRequest.AuthorizationExpirationDate.GetValueOrDefault();
            
            client.GrantTemporaryAccess(vaultID, tempAccessRequest.ToDTOGrant());

            return true;
        }

        /// <summary>
        /// Revokes by request id within the given vault.
        /// </summary>
        public static void RevokeRequest(Guid dataSourceID, Guid vauldID, Guid requestID)
        {
            var client = GetClient(dataSourceID);
            client.RevokeTemporaryAccess(vauldID, requestID);
        }
        #endregion

        #region ConvertXToY

        /// <summary>
        /// Builds a hub request from an entity. String ids are turned into Guids with ToGuid, and a
        /// missing requested date becomes its default value. CustomTimeFrame is true only when both
        /// requested dates are present.
        /// </summary>
        static TemporaryAccessRequest ConvertAccessRequestToTemporaryAccessRequest(AccessRequestEntity accessRequest, Guid vaultID, AccessRequestEntity[] linkedAccessRequests = null)
        {
            bool hasTimeFrame = accessRequest.RequestedDate.HasValue && accessRequest.RequestedExpirationDate.HasValue;

            // Convert.ToInt32 on the total minutes rounds to the nearest whole number, with ties
            // going to the even number. For example, 90.5 minutes becomes 90 and 91.5 becomes 92.
            // It throws OverflowException when the value exceeds the int range.
            var tempAccessRequest = new TemporaryAccessRequest
            {
                Id = accessRequest.ID.ToGuid(),
                ApproverId = accessRequest.RequestedToID.ToGuid(),
                EntryId = accessRequest.ConnectionID.ToGuid(),
                RequestFor = accessRequest.RequestedUserID.ToGuid(),
                RequesterMessage = accessRequest.RequestMessage,
                RequestedMinutes = accessRequest.RequestedDuration,
                VaultId = vaultID,
                ExpiresInMinutes = Convert.ToInt32(accessRequest.AuthorizedDuration.TotalMinutes),
                ApproverMessage = accessRequest.AuthorizationMessage,
                EntryName = accessRequest.ConnectionName,
                StartTime = accessRequest.RequestedDate.GetValueOrDefault(),
                EndTime = accessRequest.RequestedExpirationDate.GetValueOrDefault(),
                CustomTimeFrame = hasTimeFrame,
                EntryPermission = ConvertHubEntryPermissionToEntryPermission(accessRequest.HubEntryPermission),
            };

            // Without linked requests, LinkedEntriesIds keeps the value set by
            // TemporaryAccessRequest. ToHashSet collapses duplicate connection ids.
            if (linkedAccessRequests != null)
            {
                tempAccessRequest.LinkedEntriesIds = linkedAccessRequests.Select(r => r.ConnectionID.ToGuid()).ToHashSet();
            }

            return tempAccessRequest;
        }

        /// <summary>
        /// Maps hub entry permissions to an application PermissionSet. View is always true.
        /// ManageAttachments sets both attachment flags, and ManageDocumentation sets all three
        /// handbook flags. EditEntries also allows ResetPassword, and ViewEntries decides Checkout.
        /// </summary>
        static PermissionSet ConvertHubEntryPermissionsToPermissionSet(EntryPermission entryPermission)
        {
            return new PermissionSet
            {
                Attachment = entryPermission.ManageAttachments,
                Add = entryPermission.AddEntries,
                ConnectionHistory = entryPermission.ViewEntryHistory,
                Delete = entryPermission.DeleteEntries,
                Edit = entryPermission.EditEntries,
                EditAttachment = entryPermission.ManageAttachments,
                EditHandbook = entryPermission.ManageDocumentation,
                Execute = entryPermission.ExecuteEntries,
                Handbook = entryPermission.ManageDocumentation,
                DeleteHandbook = entryPermission.ManageDocumentation,
                View = true,
                ViewSensitiveInformation = entryPermission.ViewSensitive,
                ViewPassword = entryPermission.ViewPassword,
                ReadLogs = entryPermission.ViewEntryLogs,
                ForceCheckin = entryPermission.ForceCheckin,
                ResetPassword = entryPermission.EditEntries,
                Checkout = entryPermission.ViewEntries,
            };
        }

        /// <summary>
        /// Pending becomes Requested, Granted becomes Authorized and Denied becomes Refused. Any
        /// status not listed falls back to Expired.
        /// </summary>
        static AccessRequestStatus ConvertTemporaryAccessRequestStatus(TemporaryAccessRequestStatus status)
        {
            switch (status)
            {
                case TemporaryAccessRequestStatus.Pending:
                    return AccessRequestStatus.Requested;

                case TemporaryAccessRequestStatus.Expired:
                    return AccessRequestStatus.Expired;

                case TemporaryAccessRequestStatus.Granted:
                    return AccessRequestStatus.Authorized;

                case TemporaryAccessRequestStatus.Revoked:
                    return AccessRequestStatus.Revoked;

                case TemporaryAccessRequestStatus.Denied:
                    return AccessRequestStatus.Refused;

                default:
                    return AccessRequestStatus.Expired;
            }
        }

        /// <summary>
        /// Looks up the requester and the approver by id in users. When one is missing, the
        /// null-conditional accesses leave its id, name and email null. With CustomTimeFrame, the
        /// dates are kept and the duration is 0; otherwise the dates are default and the duration
        /// is RequestedMinutes, so 60 minutes gives RequestedDuration 60.
        /// </summary>
        static AccessRequestEntity ConvertTemporaryAccessRequestToRDMAccessRequestEntity(TemporaryAccessRequest temporaryAccessRequest, ICollection<User> users)
        {
            User requester = users.FirstOrDefault(u => u.Id == temporaryAccessRequest.RequestFor);
            User approver = users.FirstOrDefault(u => u.Id == temporaryAccessRequest.ApproverId);

            var request = new AccessRequestEntity
            {
                ID = temporaryAccessRequest.Id.ToString(),
                RequestedExpirationDate = temporaryAccessRequest.CustomTimeFrame ? temporaryAccessRequest.EndTime : default,
                RequestedDate = temporaryAccessRequest.CustomTimeFrame ? temporaryAccessRequest.StartTime : default,
                RequestedDuration = temporaryAccessRequest.CustomTimeFrame ? 0 : temporaryAccessRequest.RequestedMinutes,
                RequestedUserID = requester?.Id.ToString(),
                RequestedLoggedUserName = requester?.Name,
                RequestedUserName = requester?.Email,
                RequestedAction = AccessRequestAction.Requested,
                RepositoryID = temporaryAccessRequest.VaultId.ToString(),
                ConnectionID = temporaryAccessRequest.EntryId.ToString(),
                ConnectionName = temporaryAccessRequest.EntryName,
                RequestMessage = temporaryAccessRequest.RequesterMessage,
                HubEntryPermission = ConvertEntryPermissionRoleToHubEntryPermission(string.Empty, temporaryAccessRequest.EntryPermission, temporaryAccessRequest.EntryPermission.RoleId)
            };

            // Only granted requests carry approval details. When the requester and approver ids
            // match, including when both users are missing, the authorizer name and email are
            // blank.
            if (temporaryAccessRequest.TemporaryAccessRequestStatus == TemporaryAccessRequestStatus.Granted)
            {
                request.AuthorizationMessage = temporaryAccessRequest.ApproverMessage;
                request.AuthorizedLoggedUserName = requester?.Id == approver?.Id ? String.Empty : approver?.Name;
                request.AuthorizedUserName = requester?.Id == approver?.Id ? String.Empty : approver?.Email;
                request.AuthorizationDate = temporaryAccessRequest.StartTime;
                request.AuthorizationExpirationDate = temporaryAccessRequest.EndTime;
            }

            // Status and PermissionSet are set for every status, after the optional grant details.
            request.Status = ConvertTemporaryAccessRequestStatus(temporaryAccessRequest.TemporaryAccessRequestStatus);
            request.PermissionSet = ConvertHubEntryPermissionsToPermissionSet(temporaryAccessRequest.EntryPermission);

            return request;
        }
        #endregion
    }
}
