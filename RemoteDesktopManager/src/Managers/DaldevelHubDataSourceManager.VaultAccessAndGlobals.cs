/*
 * Maps the desktop client's own objects to and from the Hub's web models for one data source, and
 * sends each request through the client returned by GetClient(dataSourceId). Covered areas are PAM
 * any-identity templates, role permissions, encrypted user favorites, vault access requests and
 * global-vault entries. PAM templates are stored as JSON in a Data field, and favorites as JSON
 * encrypted with the data source's hub key. GetGlobalEntries loads every global entry, converts
 * each one to a connection and makes sure a root connection exists. It then stores the set in the
 * per-vault connection cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Models.Shared.Pam;
using Daldevel.Server.Models.Shared.Pam.Dto;
using Daldevel.Utils;
using Newtonsoft.Json;
using RestSharp;
using Formatting = Newtonsoft.Json.Formatting;
using Group = Daldevel.Hub.Clients.Group;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        public const VaultVersion LatestVaultVersion = VaultVersion.v6;

        private const int MAX_NESTED_FOLDERS = 20;
        private const int TRANSACTION_STATES_MIN_OFFSET_MS = 1000;    // 1 second

        #region PAM

        public static void AddPamAnyIdentityTemplate(Guid dataSourceId, PamProviderTemplate template)
        {
            var hubClient = GetClient(dataSourceId);

            // A template without an Id gets a fresh one here. It is set on the caller's template
            // object, so the serialized Data carries the same Id.
            template.Id = template.Id ?? Guid.NewGuid();
            var modelTemplate = new PamAnyIdentityTemplate
            {
                Id = template.Id.Value,
                Name = template.Name,
                Data = JsonManager.SaveObjectToString(template, Formatting.None),
            };

            hubClient.PostPamAnyIdentityTemplate(modelTemplate);
        }

        public static void DeletePamAnyIdentityTemplate(Guid dataSourceId, Guid templateId)
        {
            var hubClient = GetClient(dataSourceId);
            hubClient.DeletePamAnyIdentityTemplate(templateId);
        }

        public static IEnumerable<PamProviderTemplateSummary> GetAllPamAnyIdentityTemplate(Guid dataSourceId)
        {
            var hubClient = GetClient(dataSourceId);
            var templates = hubClient.GetAllPamAnyIdentityTemplates();

            // Select is lazy, so each JSON string is deserialized only when the caller enumerates
            // the result; a malformed template therefore fails during enumeration, not in this
            // call.
            return templates.Select(x => new PamProviderTemplateSummary(JsonManager.LoadObjectFromString<Server.Models.Shared.Pam.Dto.PamProviderTemplate>(x)));
        }

        public static Server.Models.Shared.Pam.Dto.PamProviderTemplate GetPamAnyIdentityTemplate(Guid dataSourceId, Guid templateId)
        {
            var hubClient = GetClient(dataSourceId);
            return JsonManager.LoadObjectFromString<PamProviderTemplate>(hubClient.GetPamAnyIdentityTemplate(templateId));
        }

        public static PamScriptCommandType[] GetEnabledPAMTemplateCommands(Guid dataSourceId, Business.Connection connection)
        {
            // The PAM provider entry is found from the connection's repository and PAM provider
            // id. ProviderId.Value throws InvalidOperationException when the connection has no
            // provider id.
            var entry = GetPamProvider(dataSourceId, connection.RepositoryID.ToGuid(), connection.PAM.ProviderId.Value);

            // The provider entry names the any-identity template, and that template's Commands
            // dictionary maps each command type to its settings.
            var dict = GetPamAnyIdentityTemplate(dataSourceId, entry.PAMProvider.AnyIdentityTemplateID.ToGuid()).Commands;
            // Only commands flagged IsActive are kept, and each key is translated into this
            // client's command type. For example, three commands with one inactive produce two
            // results.
            var result = dict
                .Where(x => x.Value.IsActive)
                .Select(x => RDMSPamHelper.ConvertScriptCommandType(x.Key));

            return result.ToArray();
        }

        public static void UpdatePamAnyIdentityTemplate(Guid dataSourceId, PamProviderTemplate template)
        {
            var hubClient = GetClient(dataSourceId);

            // A null Id falls back to a new Guid for the PUT route and model only; the template
            // object itself is serialized as given.
            var modelTemplate = new PamAnyIdentityTemplate
            {
                Id = template.Id ?? Guid.NewGuid(),
                Name = template.Name,
                Data = JsonManager.SaveObjectToString(template, Formatting.None),
            };

            hubClient.PutPamAnyIdentityTemplate(modelTemplate.Id, modelTemplate);
        }

        #endregion
        #region Permission

        /// <summary>
        /// Takes the permission held by the role, stamps the role's Id into its RoleId, and returns
        /// it, so the permission can later be traced back to its role.
        /// </summary>
        public static HubEntryPermission ConvertHubEntryRoleToHubEntryPermission(HubEntryRole role)
        {
            var hubEntryPermission = role.Permission;
            hubEntryPermission.RoleId = role.Id;
            return hubEntryPermission;
        }

        /// <summary>
        /// Does the same for vault roles: the role's Id becomes RoleId on the returned vault
        /// permission.
        /// </summary>
        public static HubVaultPermission ConvertHubVaultRoleToHubEntryPermission(HubVaultRole role)
        {
            var hubEntryPermission = role.Permission;
            hubEntryPermission.RoleId = role.Id;
            return hubEntryPermission;
        }

        /// <summary>
        /// Each Hub entry role is converted with its name localized for the UI.
        /// </summary>
        public static List<HubEntryRole> GetEntryRoles(Guid dataSourceId)
        {
            return GetClient(dataSourceId)
                .GetEntryRoles()
                .Select(ConvertEntryRoleToHubEntryRole)
                .ToList();
        }
        /// <summary>
        /// Each Hub vault role is converted with its name localized for the UI. Its permission
        /// keeps RoleId as Guid.Empty, because no role id is passed to the permission conversion.
        /// </summary>
        public static List<HubVaultRole> GetVaultRoles(Guid dataSourceId)
        {
            return GetClient(dataSourceId)
                .GetVaultRoles()
                .Select(ConvertVaultRoleToHubVaultRole)
                .ToList();
        }
        private static HubEntryRole ConvertEntryRoleToHubEntryRole(EntryRole role)
        {
            return new HubEntryRole
            {
                Id = role.Id,
                Name = LocalizationManager.GetUIText(role.Name),
                Permission = ConvertEntryPermissionRoleToHubEntryPermission(string.Empty, role.Permission, role.Id),
            };
        }

        /// <summary>
        /// Copies every flag one-to-one, together with RoleId, into the Hub request model. A flag
        /// added to either type has to be added here and in
        /// ConvertVaultPermissionToHubVaultPermission, or it is silently dropped.
        /// </summary>
        private static VaultPermissionRole ConvertHubVaultPermissionToVaultPermissionRole(HubVaultPermission permission)
        {
            return new VaultPermissionRole
            {
                RoleId = permission.RoleId,
                AddEntries = permission.AddEntries,
                ClearHistory = permission.ClearHistory,
                DeleteEntries = permission.DeleteEntries,
                EditEntries = permission.EditEntries,
                ExecuteEntries = permission.ExecuteEntries,
                ExportEntries = permission.ExportEntries,
                ManageAttachments = permission.ManageAttachments,
                ManageDocumentation = permission.ManageDocumentation,
                ManageVault = permission.ManageVault,
                RestoreEntries = permission.RestoreEntries,
                TemporaryAccessApprover = permission.TemporaryAccessApprover,
                ViewActivityLogs = permission.ViewActivityLogs,
                ViewDeletedEntries = permission.ViewDeletedEntries,
                ViewEntryHistory = permission.ViewEntryHistory,
                ViewEntryLogs = permission.ViewEntryLogs,
                ViewPassword = permission.ViewPassword,
                ViewSensitive = permission.ViewSensitive,
                ViewPasswordHistory = permission.ViewPasswordHistory,
                ViewSensitiveHistory = permission.ViewSensitiveHistory,
                ViewVault = permission.ViewVault,
                ForceCheckin = permission.ForceCheckin,
                ApproveCheckout = permission.ApproveCheckout,
                ViewEntries = permission.ViewEntries,
            };
        }

        /// <summary>
        /// This is the reverse mapping of the method above. When no roleId is given, RoleId becomes
        /// Guid.Empty.
        /// </summary>
        private static HubVaultPermission ConvertVaultPermissionToHubVaultPermission(VaultPermission permission, Guid? roleId = null)
        {
            return new HubVaultPermission()
            {
                RoleId = roleId ?? Guid.Empty,
                AddEntries = permission.AddEntries,
                ClearHistory = permission.ClearHistory,
                DeleteEntries = permission.DeleteEntries,
                EditEntries = permission.EditEntries,
                ExecuteEntries = permission.ExecuteEntries,
                ExportEntries = permission.ExportEntries,
                ManageAttachments = permission.ManageAttachments,
                ManageDocumentation = permission.ManageDocumentation,
                ManageVault = permission.ManageVault,
                RestoreEntries = permission.RestoreEntries,
                TemporaryAccessApprover = permission.TemporaryAccessApprover,
                ViewActivityLogs = permission.ViewActivityLogs,
                ViewDeletedEntries = permission.ViewDeletedEntries,
                ViewEntryHistory = permission.ViewEntryHistory,
                ViewEntryLogs = permission.ViewEntryLogs,
                ViewPassword = permission.ViewPassword,
                ViewSensitive = permission.ViewSensitive,
                ViewPasswordHistory = permission.ViewPasswordHistory,
                ViewSensitiveHistory = permission.ViewSensitiveHistory,
                ViewVault = permission.ViewVault,
                ForceCheckin = permission.ForceCheckin,
                ApproveCheckout = permission.ApproveCheckout,
                ViewEntries = permission.ViewEntries,
            };
        }

        private static HubVaultRole ConvertVaultRoleToHubVaultRole(VaultRole role)
        {
            return new HubVaultRole
            {
                Id = role.Id,
                Name = LocalizationManager.GetUIText(role.Name),
                Permission = ConvertVaultPermissionToHubVaultPermission(role.Permission),
            };
        }

        #endregion
        #region Favorites

        public static FavoriteFolderContainer GetFavorites(Guid dataSourceID)
        {
            // Favorites are stored on the Hub as one encrypted blob per user. This method reverses
            // SaveFavorites: it decrypts the blob with the hub key and parses the JSON.
            var hubClient = GetClient(dataSourceID);
            var favoritesData = hubClient.GetUserFavorites();
            // The decrypted text is JSON despite the variable name. Decryption uses the same hub
            // key that SaveFavorites encrypts with, so the two must stay paired.
            var favoritesBase64String = Managed.DecryptWithKeyAsUtf8String(favoritesData.Data, GetHubKey(dataSourceID));
            return JsonManager.LoadObjectFromString<FavoriteFolderContainer>(favoritesBase64String);
        }

        /// <summary>
        /// Gives callers the favorites in the XML form produced by SerializationManager, which is
        /// the same form the public SaveFavorites accepts.
        /// </summary>
        public static string GetFavoritesAsXMLString(Guid dataSourceID)
        {
            var favorites = GetFavorites(dataSourceID);
            return SerializationManager.SaveObjectToString(favorites);
        }

        public static void SaveFavorites(Guid dataSourceID, string cacheID, string data)
        {
            // The incoming data is XML from SerializationManager. It is turned back into the
            // container and then stored as encrypted JSON, so the XML form never reaches the Hub.
            var favorites = SerializationManager.LoadObjectFromString<FavoriteFolderContainer>(data);
            SaveFavorites(dataSourceID, favorites);
        }

        private static void SaveFavorites(Guid dataSourceID, FavoriteFolderContainer favorites)
        {
            var hubClient = GetClient(dataSourceID);
            // The container is serialized to compact JSON, encrypted with the data source's hub
            // key and Base64-encoded, and the whole favorites set is replaced by a single PUT.
            var favoritesBase64String = Managed.EncryptWithKeyAsBase64String(JsonManager.SaveObjectToString(favorites, Formatting.None), GetHubKey(dataSourceID));
            var favoritesData = new UserFavorites
            {
                Data = favoritesBase64String,
            };
            hubClient.PutUserFavorites(favoritesData);
        }

        #endregion
        #region VaultAccessRequest

        public static void ApproveVaultAccessRequest(Guid dataSourceId, RepositoryAccessRequestEntity request)
        {
            var hubClient = GetClient(dataSourceId);

            var onlineRequest = ConvertRepositoryAccessRequestToVaultAccessRequest(request);

            // The vault id and request id for the route come from the converted request, which are
            // the request's RepositoryID and ID parsed as Guids.
            hubClient.ApproveVaultAccess(onlineRequest.VaultId, onlineRequest.Id, onlineRequest);
        }

        public static void CancelVaultAccessRequest(Guid dataSourceId, Guid repositoryId, Guid requestId)
        {
            var hubClient = GetClient(dataSourceId);

            hubClient.CancelVaultAccess(repositoryId, requestId);
        }

        public static void CreateVaultAccessRequest(Guid dataSourceId, RepositoryAccessRequestEntity request)
        {
            var hubClient = GetClient(dataSourceId);

            var onlineRequest = ConvertRepositoryAccessRequestToVaultAccessRequest(request);

            hubClient.PostVaultAccess(onlineRequest);
        }

        public static void DenyVaultAccessRequest(Guid dataSourceId, RepositoryAccessRequestEntity request)
        {
            var hubClient = GetClient(dataSourceId);

            // The route ids are parsed straight from the entity, and the converted request is sent
            // as the body.
            hubClient.DenyVaultAccess(request.RepositoryID.ToGuid(), request.ID.ToGuid(), ConvertRepositoryAccessRequestToVaultAccessRequest(request));
        }

        public static RepositoryAccessRequestEntity[] GetUsersPendingVaultAccessRequests(Guid dataSourceId, Guid userId)
        {
            var requests = GetVaultAccessRequests(dataSourceId);

            // Keeps only requests whose requested user equals userId; the selection is by user
            // alone, on the full list returned by GetVaultAccessRequests.
            return requests.Where(r => r.RequestedUserID.ToGuid() == userId).ToArray();
        }

        public static RepositoryAccessRequestEntity GetVaultAccessRequest(Guid dataSourceId, Guid vaultId, Guid requestId)
        {
            var hubClient = GetClient(dataSourceId);

            var onlineRequest = hubClient.GetVaultAccessRequest(vaultId, requestId);
            // The public vault list and the user history are loaded so the converted request can
            // carry a vault name and requester name, not just ids.
            var vaults = GetAllPublicsVaults(dataSourceId);
            var usersHistory = GetUserHistory(dataSourceId);

            return ConvertVaultAccessRequestToRepositoryAccessRequestEntity(onlineRequest, vaults, usersHistory);
        }

        public static RepositoryAccessRequestEntity[] GetVaultAccessRequests(Guid dataSourceId)
        {
            var hubClient = GetClient(dataSourceId);

            var onlineRequests = hubClient.GetVaultAccessRequests();
            // Vaults and user history are fetched once and shared by every request in the list,
            // not looked up per request.
            var vaults = GetAllPublicsVaults(dataSourceId);
            var usersHistory = GetUserHistory(dataSourceId);

            return onlineRequests.Select(r => ConvertVaultAccessRequestToRepositoryAccessRequestEntity(r, vaults, usersHistory)).ToArray();
        }

        /// <summary>
        /// The entity's string ids are parsed to Guids with ToGuid. The authorizing user becomes
        /// ApproverId, and the requested user becomes RequestFor.
        /// </summary>
        private static VaultAccessRequest ConvertRepositoryAccessRequestToVaultAccessRequest(RepositoryAccessRequestEntity request)
        {
            var onlineRequest = new VaultAccessRequest
            {
                Id = request.ID.ToGuid(),
                ApproverMessage = request.AuthorizationMessage,
                ApproverId = request.AuthorizedUserID.ToGuid(),
                VaultId = request.RepositoryID.ToGuid(),
                RequesterMessage = request.RequestMessage,
                RequestFor = request.RequestedUserID.ToGuid(),
                VaultPermissionRole = ConvertHubVaultPermissionToVaultPermissionRole(request.HubVaultPermission)
            };

            return onlineRequest;
        }

        /// <summary>
        /// Turns a Hub request into the client entity. The vaults and history passed in only fill
        /// display names, and a missing vault or user leaves its name empty or null rather than
        /// failing.
        /// </summary>
        private static RepositoryAccessRequestEntity ConvertVaultAccessRequestToRepositoryAccessRequestEntity(VaultAccessRequest request, Vault[] vaults, Dictionary<Guid, UserHistory> usersHistory)
        {
            var r = new RepositoryAccessRequestEntity()
            {
                ID = request.Id.ToString(),
                AccessRequestType = RepositoryAccessRequestType.VaultAccess,
                AuthorizationMessage = request.ApproverMessage,
                RepositoryID = request.VaultId.ToString(),
                RequestMessage = request.RequesterMessage,
                RequestedDate = request.Audit.CreatedDate.ToUniversalTime(),
                CreationDate = request.Audit.CreatedDate,
                RequestedUserID = request.RequestFor.ToString(),
                RequestedUserName = usersHistory.TryGetValue(request.RequestFor, out var userHistory) ? userHistory.Name : string.Empty,
                RequestedLoggedUserName = usersHistory.TryGetValue(request.RequestFor, out _) ? userHistory.Name : string.Empty,
                Status = ConvertTemporaryAccessRequestStatus(request.Status),
                VaultName = vaults.FirstOrDefault(v => v.Id == request.VaultId)?.Name,
                HubVaultPermission = ConvertVaultPermissionToHubVaultPermission(request.VaultPermissionRole, request.VaultPermissionRole.RoleId),
            };

            return r;
        }

        #endregion
        #region VaultGlobal
        /// <summary>
        /// The Delete* methods below each forward one id to the matching Hub global endpoint, with
        /// no local cache or state change.
        /// </summary>
        public static void DeleteGlobalContact(Guid dataSourceId, Guid entryId)
        {
            var hubClient = GetClient(dataSourceId);

            hubClient.DeleteGlobalContact(entryId);
        }

        public static void DeleteGlobalImage(Guid dataSourceId, Guid entryId)
        {
            var hubClient = GetClient(dataSourceId);

            hubClient.DeleteGlobalImage(entryId);
        }

        public static void DeleteGlobalMacroScriptTool(Guid dataSourceId, Guid entryId)
        {
            var hubClient = GetClient(dataSourceId);

            hubClient.DeleteGlobalMacroScriptTool(entryId);
        }

        public static void DeleteGlobalTemplate(Guid dataSourceId, Guid entryId)
        {
            var hubClient = GetClient(dataSourceId);

            hubClient.DeleteGlobalTemplate(entryId);
        }

        public static void DeleteGlobalVpn(Guid dataSourceId, Guid entryId)
        {
            var hubClient = GetClient(dataSourceId);

            hubClient.DeleteGlobalVpn(entryId);
        }

        /// <summary>
        /// Builds the full connection list of the global vault. When isHubPersonal is true, an
        /// entry that fails to convert for any reason is logged and skipped; otherwise only crypto
        /// failures are skipped and any other exception propagates. The result is also written to
        /// the connection cache for vaultId.
        /// </summary>
        public static Business.Connection[] GetGlobalEntries(Guid dataSourceId, Guid vaultId, bool isHubPersonal = false)
        {
            // Entries are keyed by Id so ConvertEntryToConnection can resolve references between
            // them. ToDictionary throws if the Hub returns two entries with the same Id.
            var entries = GetClient(dataSourceId).GetGlobalEntries().ToDictionary(e => e.Id);
            var history = GetUserHistory(dataSourceId);
            var systemPermission = GetCurrentUserFromCache(dataSourceId, false).SystemPermission;

            // Transaction states are stored for the vault before any entry is converted.
            var transactionStates = GetTransactionStates(dataSourceId);
            SetVaultTransactionState(dataSourceId, vaultId, transactionStates);

            var connections = new Dictionary<Guid, Business.Connection>();
            var atLeastOneConnection = false;

            foreach (var rawEntry in entries.Values)
            {
                Business.Connection connection;

                try
                {
                    connection = ConvertEntryToConnection(dataSourceId, vaultId, rawEntry, entries);
                }
                catch (DaldevelCryptoException e) when (!isHubPersonal)
                {
                    LogManager.LogSilentError($"Unable to convert entry to connection. ID: {rawEntry.Id}. Name: {rawEntry.Metadata.Name}. In Global vault. \nException: {e}`", true);
                    continue;
                }
                catch (Exception e) when (isHubPersonal)
                {
                    LogManager.LogError($"Unable to convert entry to connection. ID: {rawEntry.Id}. Name: {rawEntry.Metadata.Name}.\nException: {e}`");
                    continue;
                }

                // The audit data and the template sensitives and passwords are applied only to
                // entries that converted successfully.
                ApplyAuditToConnection(rawEntry, connection, history);
                ResolveEntryTemplateSensitivesAndPasswords(rawEntry, connection);

                // Dictionary.Add throws if two entries convert to the same connection ID.
                connections.Add(connection.ID, connection);

                // An entry counts as the root when the converted connection, the raw entry's
                // connection type or an entry of type Group says so. Any other entry is left as it
                // is.
                if (connection.ConnectionType != ConnectionType.Root && rawEntry.Metadata.Type != EntryType.Group && rawEntry.Metadata.ConnectionType != (int)ConnectionType.Root)
                {
                    continue;
                }

                atLeastOneConnection = true;
                // The connection is forced to Root even when only the raw metadata matched, such
                // as a Group entry.
                connection.ConnectionType = ConnectionType.Root;
            }

            // When no root was found, the list is empty or has only non-root entries, so a default
            // root is created. Its data version equals the number of migration actions, so
            // migrations do not run on it.
            if (!atLeastOneConnection)
            {
                var defaultRootConnection = Business.Connection.CreateRoot();
                defaultRootConnection.Root.DataVersion = MigrationConnectionManager.Actions.Length;

                connections.Add(defaultRootConnection.ID, defaultRootConnection);

                // The new root is saved to the Hub only if the current user can manage at least
                // one kind of global item. Otherwise it exists only in this result and the cache,
                // and it is created again on the next load.
                if(systemPermission.ManageEntryTemplates || systemPermission.ManageGlobalImages || systemPermission.ManageGlobalMacrosScriptsTools || systemPermission.ManageGlobalVpns)
                    SaveGlobalVaultRoot(dataSourceId, vaultId, defaultRootConnection);
            }

            SetConnectionCache(dataSourceId, vaultId, connections);
            return connections.Values.ToArray();
        }


        public static void SaveGlobalContact(Guid dataSourceID, Guid vaultId, Business.Connection toSave)
        {
            var hubClient = GetClient(dataSourceID);

            // Each Save* method below converts the connection into a Hub entry for the given
            // vault, then PUTs it to the matching global endpoint keyed by the connection's ID.
            var entry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave);

            hubClient.PutGlobalContact(toSave.ID, entry);
        }

        public static void SaveGlobalImage(Guid dataSourceID, Guid vaultId, Business.Connection toSave)
        {
            var hubClient = GetClient(dataSourceID);

            var entry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave);

            hubClient.PutGlobalImage(toSave.ID, entry);
        }

        public static void SaveGlobalMacroScriptTool(Guid dataSourceID, Guid vaultId, Business.Connection toSave)
        {
            var hubClient = GetClient(dataSourceID);

            var entry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave);

            hubClient.PutGlobalMacroScriptTool(toSave.ID, entry);
        }
        #endregion
    }
}
