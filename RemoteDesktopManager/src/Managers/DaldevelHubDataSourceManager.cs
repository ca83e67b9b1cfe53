/*
 * Connects the desktop application to a hub server data source: each public method gets a client
 * for the data source ID through GetClient, calls the server, and converts between the server's
 * models and the application's own entities. Encrypted payloads, namely PAM any-identity templates
 * and user favorites, pass through the key returned by GetHubKey on the way in and out. Static
 * caches, keyed by hub, vault or connection, keep clients, keys, server versions, users, groups,
 * vaults, connections and transaction states between calls. GetGlobalEntries reads the global
 * vault, builds a map of connections by ID, may write a new root back to the server and stores the
 * map with SetConnectionCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.Server.Models.Shared.Pam;
using Daldevel.Server.Models.Shared.Pam.Dto;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// Identifiers of the predefined entry-level roles. As static readonly fields they can be
        /// set only by this type's static initialization.
        /// </summary>
        public static readonly Guid EntryContributorsPredefinedRole;
        public static readonly Guid EntryManagersPredefinedRole;
        public static readonly Guid EntryOperatorsPredefinedRole;
        public static readonly Guid EntryPrivilegedOperatorsPredefinedRole;
        public static readonly Guid EntryPrivilegedReadersPredefinedRole;
        public static readonly Guid EntryReadersPredefinedRole;
        /// <summary>
        /// Identifiers of the predefined vault-level roles, which include a restricted role that
        /// has no entry-level counterpart.
        /// </summary>
        public static readonly Guid VaultContributorsPredefinedRole;
        public static readonly Guid VaultManagersPredefinedRole;
        public static readonly Guid VaultOperatorsPredefinedRole;
        public static readonly Guid VaultPrivilegedOperatorsPredefinedRole;
        public static readonly Guid VaultPrivilegedReadersPredefinedRole;
        public static readonly Guid VaultReadersPredefinedRole;
        public static readonly Guid VaultRestrictedPredefinedRole;

        /// <summary>
        /// A const, so its value is compiled into every caller that reads it.
        /// </summary>
        public const VaultVersion LatestVaultVersion = VaultVersion.V6;

        /// <summary>
        /// Number of nested folders that can be created when using the copy feature.
        /// </summary>
        private const int MAX_NESTED_FOLDERS = 20;

        /// <summary>
        /// Per-vault cache whose value maps each connection ID to its Connection.
        /// </summary>
        private static readonly HubVaultCache<Dictionary<Guid, Connection>> connectionsCache =
            new HubVaultCache<Dictionary<Guid, Connection>>();
        /// <summary>
        /// Per-hub caches: groups, the hub's client, its key bytes and its server version.
        /// </summary>
        private static readonly HubCache<ICollection<Group>> groupsCache = new HubCache<ICollection<Group>>();
        private static readonly HubCache<HubClient> hubClients = new HubCache<HubClient>();
        private static readonly HubCache<byte[]> hubKeys = new HubCache<byte[]>();
        private static readonly HubCache<System.Version> hubVersions =  new HubCache<System.Version>();
        /// <summary>
        /// Per-connection caches holding password and sensitive data.
        /// </summary>
        private static readonly HubConnectionCache<EntryPassword> passwordKeys = new HubConnectionCache<EntryPassword>();
        private static readonly HubConnectionCache<EntrySensitive> sensitiveKeys =
            new HubConnectionCache<EntrySensitive>();
        /// <summary>
        /// Built with a TRANSACTION_STATES_MIN_OFFSET_MS offset, so 1000 gives a one-second window
        /// during which, per that constant's description, these states stand in for the server's
        /// states.
        /// </summary>
        private static readonly TimestampTransactionStates timestampTransactionStates =
            new TimestampTransactionStates(TimeSpan.FromMilliseconds(TRANSACTION_STATES_MIN_OFFSET_MS));
        /// <summary>
        /// Per-hub cache of the transaction states read from the server.
        /// </summary>
        private static readonly HubCache<TransactionStates> transactionStatesCache =
            new HubCache<TransactionStates>();
        /// <summary>
        /// Per-hub caches of user connection overrides, user history keyed by user ID, the
        /// authenticated user and, per vault, the Vault itself.
        /// </summary>
        private static readonly HubCache<List<BaseConnectionOverride>> userConnectionOverrideCache =
            new HubCache<List<BaseConnectionOverride>>();
        private static readonly HubCache<Dictionary<Guid, UserHistory>> userHistoryCache =
            new HubCache<Dictionary<Guid, UserHistory>>();
        private static readonly HubCache<AuthenticatedUser> usersCache = new HubCache<AuthenticatedUser>();
        private static readonly HubVaultCache<Vault> vaultsCache = new HubVaultCache<Vault>();

        /// <summary>
        /// Number of millisecondes the timestamp transaction states (which replace the real transaction states from the server temporarily) are used, 
        /// before falling back to the server transaction states.
        /// </summary>
        private const int TRANSACTION_STATES_MIN_OFFSET_MS = 1000;

        #region PAM AnyIdentity Template

        /// <summary>
        /// Encrypts the template with the hub key through ToPamAnyIdentityTemplate and posts it as
        /// a new server template. UpdatePamAnyIdentityTemplate does the same conversion but uses
        /// PUT, keyed by the converted template's Id.
        /// </summary>
        public static void AddPamAnyIdentityTemplate(Guid dataSourceId, PamProviderTemplate template)
        {
            var client = GetClient(dataSourceId);
            PamAnyIdentityTemplate pasmAnyIdentityTemplatetoPost = ToPamAnyIdentityTemplate(dataSourceId, template);
            client.PostPamAnyIdentityTemplate(pasmAnyIdentityTemplatetoPost);
        }


        /// <summary>
        /// Deletes by template ID alone; nothing is decrypted and no local cache is touched.
        /// </summary>
        public static void DeletePamAnyIdentityTemplate(Guid dataSourceId, Guid templateId)
        {
            var client = GetClient(dataSourceId);
            client.DeletePamAnyIdentityTemplate(templateId);
        }

        /// <summary>
        /// Fetches every stored template as encrypted string data, decrypts each with
        /// FromPamAnyIdentityTemplateData and returns one summary per template, in server order.
        /// The flag and a server version check decide whether a template is written back while
        /// listing.
        /// </summary>
        public static IEnumerable<PamProviderTemplateSummary> GetAllPamAnyIdentityTemplate(Guid dataSourceId, bool canManagePamCredentials = false)
        {
            var client = GetClient(dataSourceId);

            var summary = new List<PamProviderTemplateSummary>();


            var templates = client.GetAllPamAnyIdentityTemplates();
            foreach (var template in templates)
            {
                var pamTemplate = FromPamAnyIdentityTemplateData(dataSourceId, template);

                // Every condition must hold, including a server version of at least 2024.3.100 and
                // a non-empty stored string. Because the write happens inside the loop, a failing
                // PUT throws out of the listing and no summaries are returned.
                if (canManagePamCredentials && 
                    IsSupportedByServerSince(dataSourceId, new System.Version(2024, 3, 100)) &&
                    !string.IsNullOrEmpty(template) &&
                    pamTemplate.requiresUpdate == false &&
                    pamTemplate.template != null &&
                    pamTemplate.template.IsBuiltIn == false)
                {
                    UpdatePamAnyIdentityTemplate(dataSourceId, pamTemplate.template);
                }

                // A summary is added for every template, whether or not it was written back.
                summary.Add(new PamProviderTemplateSummary(pamTemplate.template));
            }

            return summary.AsEnumerable();
        }

        /// <summary>
        /// Returns only the decrypted template and drops the requiresUpdate flag that the
        /// conversion also produces.
        /// </summary>
        public static PamProviderTemplate GetPamAnyIdentityTemplate(Guid dataSourceId, Guid templateId)
        {
            var client = GetClient(dataSourceId);
            var template = client.GetPamAnyIdentityTemplate(templateId);
            var pamTemplate = FromPamAnyIdentityTemplateData(dataSourceId, template);

            return pamTemplate.template;
        }

        /// <summary>
        /// Walks a chain of lookups. The connection's vault ID and PAM provider ID locate the
        /// provider entry, whose AnyIdentityTemplateID selects the stored template, which is then
        /// decrypted. connection.PAM.ProviderId must have a value, because reading Value on an
        /// empty nullable throws InvalidOperationException.
        /// </summary>
        public static PamScriptCommandType[] GetEnabledPAMTemplateCommands(Guid dataSourceId,
            Connection connection)
        {
            var client = GetClient(dataSourceId);

            var providerConnection = GetPamProvider(dataSourceId, connection.RepositoryID.ToGuid(), connection.PAM.ProviderId.Value);
            var pamAnyIdentityTemplateId = client.GetPamAnyIdentityTemplate(providerConnection.PAMProvider.AnyIdentityTemplateID.ToGuid());
            var template = FromPamAnyIdentityTemplateData(dataSourceId, pamAnyIdentityTemplateId).template;

            // Keeps only commands whose IsActive is set and maps each key to a script command
            // type. The result follows the enumeration order of Commands.
            return template.Commands.Where(x => x.Value.IsActive).Select(x => RDMSPamHelper.ConvertScriptCommandType(x.Key)).ToArray();
        }

        public static void UpdatePamAnyIdentityTemplate(Guid dataSourceId, PamProviderTemplate template)
        {
            var client = GetClient(dataSourceId);
            PamAnyIdentityTemplate pasmAnyIdentityTemplatetoPut = ToPamAnyIdentityTemplate(dataSourceId, template);
            client.PutPamAnyIdentityTemplate(pasmAnyIdentityTemplatetoPut.Id, pasmAnyIdentityTemplatetoPut);
        }

        /// <summary>
        /// Convert a PamProviderTemplate to Server Stored PamAnyIdentityTemplate
        /// </summary>
        /// <param name="dataSourceId">The Data source guid</param>
        /// <param name="template">The template to push to backend</param>
        /// <returns>A PamAnyIdentityTemplate, the Server Stored Encrypted version of PamProviderTemplate</returns>
        private static PamAnyIdentityTemplate ToPamAnyIdentityTemplate(Guid dataSourceId, PamProviderTemplate template)
        {
            // The hub key is fetched on every conversion and passed to the helper, which produces
            // the server-stored encrypted form.
            var key = GetHubKey(dataSourceId);
            var ret = HubClientUtils.ConvertPamProviderTemplateToPamAnyIdentityTemplate(template, key);
            return ret;
        }

        /// <summary>
        /// Convert a Server Stored PamAnyIdentityTemplate to PamProviderTemplate
        /// </summary>
        /// <param name="dataSourceId">The Data source guid used to find the key</param>
        /// <param name="pamAnyIdentityTemplateData">The PamAnyIdentityTemplate data comming from the server</param>
        /// <returns>The decrypted PamProviderTemplate and whether it requires an update</returns>
        private static (PamProviderTemplate template, bool requiresUpdate) FromPamAnyIdentityTemplateData(Guid dataSourceId, string pamAnyIdentityTemplateData)
        {
            // Uses the same hub key as ToPamAnyIdentityTemplate, so templates written with one key
            // decrypt only with that key.
            var key = GetHubKey(dataSourceId);
            var ret = HubClientUtils.ConvertPamAnyIdentityTemplateDataToPamProviderTemplate(pamAnyIdentityTemplateData, key);
            return ret;
        }
        #endregion
        
        #region EntryRole
        
        /// <summary>
        /// Stamps the role's ID onto its permission object, so the returned permission records
        /// which role it came from.
        /// </summary>
        public static HubEntryPermission ConvertHubEntryRoleToHubEntryPermission(HubEntryRole role)
        {
            var permission = role.Permission;
            permission.RoleId = role.Id;
            return permission;
        }

        /// <summary>
        /// Vault counterpart of the method above: sets RoleId from the role's Id and returns the
        /// role's vault permission.
        /// </summary>
        public static HubVaultPermission ConvertHubVaultRoleToHubEntryPermission(HubVaultRole role)
        {
            var permission = role.Permission;
            permission.RoleId = role.Id;
            return permission;
        }
        
        #endregion
        
        #region EntryRoles 
        
        /// <summary>
        /// Fetches the server's entry roles and converts each one. Role names go through
        /// LocalizationManager.GetUIText, so the display name depends on the UI language.
        /// </summary>
        public static List<HubEntryRole> GetEntryRoles(Guid dataSourceId)
        {
            var client = GetClient(dataSourceId);
            var entryRole = client.GetEntryRoles();
            
            return entryRole.Select(ConvertEntryRoleToHubEntryRole).ToList();
        }

        /// <summary>
        /// Fetches vault roles and converts them. Permissions built this way carry Guid.Empty as
        /// RoleId, because no role ID is passed to ConvertVaultPermissionToHubVaultPermission.
        /// </summary>
        public static List<HubVaultRole> GetVaultRoles(Guid dataSourceId)
        {
            var client = GetClient(dataSourceId);
            var vaultRole = client.GetVaultRoles();

            return vaultRole.Select(ConvertVaultRoleToHubVaultRole).ToList();
        }
        
        /// <summary>
        /// The permission is converted with an empty string, the role's Id and null, and the
        /// resulting role keeps the server's Id.
        /// </summary>
        private static HubEntryRole ConvertEntryRoleToHubEntryRole(Daldevel.Hub.Clients.EntryRole role)
        {
            var permission = ConvertEntryPermissionRoleToHubEntryPermission(string.Empty, role.Permission, role.Id, null);
            var hubEntryRole = new HubEntryRole() { Id = role.Id, Name = LocalizationManager.GetUIText(role.Name), Permission = permission };

            return hubEntryRole;
        }

        /// <summary>
        /// Copies each permission flag by name, along with RoleId. A new flag must be added both
        /// here and in ConvertVaultPermissionToHubVaultPermission, or it will be lost on the way to
        /// or from the server.
        /// </summary>
        private static VaultPermissionRole ConvertHubVaultPermissionToVaultPermissionRole(HubVaultPermission permission)
        {
            var vaultPermissionRole = new VaultPermissionRole()
            {
                RoleId = permission.RoleId,
                AddEntries = permission.AddEntries,
                ClearHistory = permission.ClearHistory,
                DeleteEntries = permission.DeleteEntries,
                EditEntries = permission.EditEntries,
                ExecuteEntries = permission.ExecuteEntries, 
                ExportEntries = permission.ExportEntries,
                ManageAttachments = permission.ManageAttachments,
                ManageDocumentation = permission.ManageDocumentation ,
                ManageVault = permission.ManageVault, 
                RestoreEntries = permission.RestoreEntries, 
                TemporaryAccessApprover = permission.TemporaryAccessApprover,
                ViewActivityLogs = permission.ViewActivityLogs,
                ViewDeletedEntries =  permission.ViewDeletedEntries,
                ViewEntryHistory =  permission.ViewEntryHistory,
                ViewEntryLogs = permission.ViewEntryLogs,
                ViewPassword = permission.ViewPassword,
                ViewSensitive = permission.ViewSensitive,
                ViewPasswordHistory = permission.ViewPasswordHistory,
                ViewSensitiveHistory = permission.ViewSensitiveHistory,
                ViewVault = permission.ViewVault,
                ForceCheckin = permission.ForceCheckin,
                ApproveCheckout = permission.ApproveCheckout,
                ViewEntries = permission.ViewEntries                
            };

            return vaultPermissionRole;
        }

        /// <summary>
        /// When roleId is omitted, RoleId becomes Guid.Empty. For example,
        /// ConvertVaultRoleToHubVaultRole passes no ID, while access request conversion passes the
        /// request's own role ID.
        /// </summary>
        private static HubVaultPermission ConvertVaultPermissionToHubVaultPermission(VaultPermission permission, Guid? roleId = null)
        {
            var hubVaultPermission = new HubVaultPermission()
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
                ViewEntries = permission.ViewEntries
            };

            return hubVaultPermission;
        }

        /// <summary>
        /// The Id and the localized name come from the server role, and the permission is converted
        /// without a role ID.
        /// </summary>
        private static HubVaultRole ConvertVaultRoleToHubVaultRole(Daldevel.Hub.Clients.VaultRole role)
        {
            var hubVaultPermission = ConvertVaultPermissionToHubVaultPermission(role.Permission);
            var hubVaultRole = new HubVaultRole() { Id = role.Id, Name = LocalizationManager.GetUIText(role.Name), Permission = hubVaultPermission };

            return hubVaultRole;
        }

        #endregion
        #region Favorites
        
        /// <summary>
        /// Gets the favorites of the current user.
        /// </summary>
        /// <param name="dataSourceID">The DataSource identifier.</param>
        /// <returns>The favorites.</returns>
        public static FavoriteFolderContainer GetFavorites(Guid dataSourceID)
        {
            // The server stores favorites as encrypted data. They are decrypted with the hub key
            // into a UTF-8 JSON string, which is then deserialized.
            var client = GetClient(dataSourceID);

            var userFavorites = client.GetUserFavorites();
            var userFavoritesString = userFavorites.Data.DecryptWithKeyAsUtf8String(GetHubKey(dataSourceID));

            return JsonManager.LoadObjectFromString<FavoriteFolderContainer>(userFavoritesString);
        }

        /// <summary>
        /// Gets the Favorites in XML format. 
        /// </summary>
        /// <param name="dataSourceID">The DataSource identifier.</param>
        /// <returns>The Favorite in xml format.</returns>
        public static string GetFavoritesAsXMLString(Guid dataSourceID)
        {
            // Re-serializes the JSON-loaded favorites with SerializationManager, so callers get
            // the XML form that SaveFavorites accepts.
            var favorites = GetFavorites(dataSourceID);
            return SerializationManager.SaveObjectToString(favorites);
        }

        /// <summary>
        /// Saves the favorites. 
        /// </summary>
        /// <param name="dataSourceID">The DataSource identifier.</param>
        /// <param name="cacheID">The Cache identifier. Non significant for Hub</param>
        /// <param name="data">The data. Must be in xml format</param>
        public static void SaveFavorites(Guid dataSourceID, string cacheID, string data)
        {
            // cacheID is ignored. The XML is parsed here, and the private overload stores it as
            // JSON, so XML is only the caller-facing format.
            var favorites = SerializationManager.LoadObjectFromString<FavoriteFolderContainer>(data, false);
            SaveFavorites(dataSourceID, favorites);
        }

        /// <summary>
        /// Serializes the favorites to compact JSON, encrypts it with the hub key into a Base64
        /// string and replaces the user's whole favorites record with a PUT.
        /// </summary>
        private static void SaveFavorites(Guid dataSourceID, FavoriteFolderContainer favorites)
        {
            var client = GetClient(dataSourceID);
            var userFavorite = new UserFavorites();
            var data = JsonManager.SaveObjectToString(favorites, Newtonsoft.Json.Formatting.None);
            userFavorite.Data = data.EncryptWithKeyAsBase64String(GetHubKey(dataSourceID), null);
            client.PutUserFavorites(userFavorite);
        }

        #endregion
        #region Entry Access Request

        #region Public

        /// <summary>
        /// Converts the entity first, because the server call takes the vault ID and request ID
        /// from the converted request as well as the request body.
        /// </summary>
        public static void ApproveVaultAccessRequest(Guid dataSourceId, RepositoryAccessRequestEntity request)
        {
            var client = GetClient(dataSourceId);
            var vaultAccessRequest = ConvertRepositoryAccessRequestToVaultAccessRequest(request);
            client.ApproveVaultAccess(vaultAccessRequest.VaultId, vaultAccessRequest.Id, vaultAccessRequest);
        }

        /// <summary>
        /// Needs only the two IDs, so no entity conversion takes place.
        /// </summary>
        public static void CancelVaultAccessRequest(Guid dataSourceId, Guid repositoryId, Guid requestId)
        {
            var client = GetClient(dataSourceId);
            client.CancelVaultAccess(repositoryId, requestId);
        }

        /// <summary>
        /// Posts the converted request, including the requested vault permission role.
        /// </summary>
        public static void CreateVaultAccessRequest(Guid dataSourceId, RepositoryAccessRequestEntity request)
        {
            var client = GetClient(dataSourceId);
            var vaultAccessRequest = ConvertRepositoryAccessRequestToVaultAccessRequest(request);
            client.PostVaultAccess(vaultAccessRequest);
        }

        /// <summary>
        /// Parses the vault and request IDs from the entity's string fields with ToGuid and sends
        /// the converted request as the body.
        /// </summary>
        public static void DenyVaultAccessRequest(Guid dataSourceId, RepositoryAccessRequestEntity request)
        {
            var client = GetClient(dataSourceId);
            client.DenyVaultAccess(request.RepositoryID.ToGuid(), request.ID.ToGuid(), ConvertRepositoryAccessRequestToVaultAccessRequest(request));
        }

        /// <summary>
        /// Filters on the client side: every call fetches all requests, all public vaults and the
        /// user history, then keeps those whose requested user matches userId.
        /// </summary>
        public static RepositoryAccessRequestEntity[] GetUsersPendingVaultAccessRequests(Guid dataSourceId, Guid userId)
        {
            return GetVaultAccessRequests(dataSourceId).Where(r => r.RequestedUserID.ToGuid() == userId).ToArray();
        }

        /// <summary>
        /// Public vaults and user history are loaded so the converted entity can carry the vault
        /// name and the requester's name.
        /// </summary>
        public static RepositoryAccessRequestEntity GetVaultAccessRequest(Guid dataSourceId, Guid vaultId, Guid requestId)
        {
            var client = GetClient(dataSourceId);
            var vaultAccessRequest = client.GetVaultAccessRequest(vaultId, requestId);
            var vaults = GetAllPublicsVaults(dataSourceId);
            var usersHistory = GetUserHistory(dataSourceId);
            return ConvertVaultAccessRequestToRepositoryAccessRequestEntity(vaultAccessRequest, vaults, usersHistory);
        }

        /// <summary>
        /// Get all vault access requests
        /// </summary>
        public static RepositoryAccessRequestEntity[] GetVaultAccessRequests(Guid dataSourceId)
        {
            // The vaults and user history are loaded once and shared across all conversions,
            // instead of once per request.
            var client = GetClient(dataSourceId);
            var vaultAccessRequests = client.GetVaultAccessRequests();
            var vaults = GetAllPublicsVaults(dataSourceId);
            var usersHistory = GetUserHistory(dataSourceId);
            return vaultAccessRequests.Select(r => ConvertVaultAccessRequestToRepositoryAccessRequestEntity(r, vaults, usersHistory)).ToArray();
        }
        
        #endregion

        #region Private

        /// <summary>
        /// String IDs on the entity are parsed into GUIDs, and the permission is converted flag by
        /// flag into a VaultPermissionRole.
        /// </summary>
        private static VaultAccessRequest ConvertRepositoryAccessRequestToVaultAccessRequest(RepositoryAccessRequestEntity request)
        {
            var vaultAccessRequest = new VaultAccessRequest();
            vaultAccessRequest.Id= request.ID.ToGuid();
            vaultAccessRequest.ApproverMessage = request.AuthorizationMessage;
            vaultAccessRequest.ApproverId = request.AuthorizedUserID.ToGuid();
            vaultAccessRequest.VaultId = request.RepositoryID.ToGuid();
            vaultAccessRequest.RequesterMessage = request.RequestMessage;
            vaultAccessRequest.RequestFor = request.RequestedUserID.ToGuid();
            vaultAccessRequest.VaultPermissionRole = ConvertHubVaultPermissionToVaultPermissionRole(request.HubVaultPermission);
            return vaultAccessRequest; 
        }

        /// <summary>
        /// RequestedUserName and RequestedLoggedUserName both take the user's name, or the empty
        /// string when the requester is missing from the history. VaultName is null when the vault
        /// is not among the public vaults. RequestedDate is the creation date converted to UTC,
        /// while CreationDate keeps the value as returned.
        /// </summary>
        private static RepositoryAccessRequestEntity ConvertVaultAccessRequestToRepositoryAccessRequestEntity(VaultAccessRequest request, Vault[] vaults, Dictionary<Guid, UserHistory> usersHistory)
        {
            var userExist = usersHistory.TryGetValue(request.RequestFor, out var user);
            var repositoryAccessRequestEntity = new RepositoryAccessRequestEntity()
            {
                ID = request.Id.ToString(),
                AccessRequestType = RepositoryAccessRequestType.UserRole,
                AuthorizationMessage = request.ApproverMessage,
                RepositoryID = request.VaultId.ToString(),
                RequestMessage = request.RequesterMessage,
                RequestedDate = request.Audit.CreatedDate.ToUniversalTime(),
                CreationDate = request.Audit.CreatedDate,
                RequestedUserID = request.RequestFor.ToString(),
                RequestedUserName = userExist ? user.Name : string.Empty,
                RequestedLoggedUserName = userExist ? user.Name : string.Empty,
                Status = ConvertTemporaryAccessRequestStatus(request.Status),
                VaultName = vaults.FirstOrDefault(v => v.Id == request.VaultId)?.Name,
                HubVaultPermission = ConvertVaultPermissionToHubVaultPermission(request.VaultPermissionRole, request.VaultPermissionRole.RoleId)
            };
        
            return repositoryAccessRequestEntity;
        }

        #endregion
        #endregion
        #region Global Vault

        /// <summary>
        /// Delete Entry Contact in Global Vault.
        /// </summary>
        public static void DeleteGlobalContact(Guid dataSourceId, Guid entryId)
        {
            // Thin server call that removes the global contact by entry ID and leaves local caches
            // unchanged.
            var client = GetClient(dataSourceId);
            client.DeleteGlobalContact(entryId);
        }

        /// <summary>
        /// Delete Entry Image in Global Vault.
        /// </summary>
        public static void DeleteGlobalImage(Guid dataSourceId, Guid entryId)
        {
            // Thin server call that removes the global image by entry ID.
            var client = GetClient(dataSourceId);
            client.DeleteGlobalImage(entryId);
        }

        /// <summary>
        /// Delete Entry Macro-Script-Tool in Global Vault.
        /// </summary>
        public static void DeleteGlobalMacroScriptTool(Guid dataSourceId, Guid entryId)
        {
            // Thin server call that removes the global macro, script or tool by entry ID.
            var client = GetClient(dataSourceId);
            client.DeleteGlobalMacroScriptTool(entryId);
        }

        /// <summary>
        /// Delete Entry Template in Global Vault.
        /// </summary>
        public static void DeleteGlobalTemplate(Guid dataSourceId, Guid entryId)
        {
            // Thin server call that removes the global template by entry ID.
            var client = GetClient(dataSourceId);
            client.DeleteGlobalTemplate(entryId);
        }

        /// <summary>
        /// Delete Entry VPN in Global Vault.
        /// </summary>
        public static void DeleteGlobalVpn(Guid dataSourceId, Guid entryId)
        {
            // Thin server call that removes the global VPN by entry ID.
            var client = GetClient(dataSourceId);
            client.DeleteGlobalVpn(entryId);
        }

        /// <summary>
        /// Gets all Entries in Global Vault.
        /// </summary>
        /// <returns>The Global Entries</returns>
        public static Connection[] GetGlobalEntries(Guid dataSourceId, Guid vaultId, bool isHubPersonal = false)
        {
            // Entries are keyed by Id, so ToDictionary throws ArgumentException if the server
            // returns a duplicate ID. The whole map is passed to each conversion.
            var entries = GetClient(dataSourceId).GetGlobalEntries().ToDictionary(e => e.Id);
            var usersHistory = GetUserHistory(dataSourceId);
            var systemPermission = GetCurrentUserFromCache(dataSourceId).SystemPermission;
            // Transaction states are read and applied to the vault before any entry is converted.
            var transactionStates = GetTransactionStates(dataSourceId);
            SetVaultTransactionState(dataSourceId, vaultId, transactionStates);
            var connections = new Dictionary<Guid, Connection>();
            var isEmpty = false;

            foreach (var entry in entries.Values)
            {
                Connection connection = null;
                // Outside a personal hub, only crypto exceptions are caught: the entry is logged
                // silently and skipped, and any other exception propagates. In a personal hub,
                // every exception, crypto ones included, is logged as an error and the entry is
                // skipped.
                try
                {
                    connection = ConvertEntryToConnection(dataSourceId, vaultId, entry, entries);
                }
                catch (DaldevelCryptoException e) when(!isHubPersonal)
                {
                    LogManager.LogSilentError($"Unable to convert entry to connection. ID: {entry.Id}. Name: {entry.Metadata.Name}. In Global vault. \nException: {e}`", true);
                    continue;
                }
                catch (Exception e) when (isHubPersonal)
                {
                    LogManager.LogError($"Unable to convert entry to connection. ID: {entry.Id}. Name: {entry.Metadata.Name}.\nException: {e}`");
                    continue;
                }
                // Audit data and the template's sensitive values and passwords are filled in only
                // for entries that converted successfully.
                ApplyAuditToConnection(entry, connection, usersHistory);
                ResolveEntryTemplateSensitivesAndPasswords(entry, connection);
                // Dictionary.Add throws if two converted connections share an ID.
                connections.Add(connection.ID, connection);

                // An entry counts as meta-information if any one of three type checks matches, and
                // its type is then normalized to MetaInformation. Once any such entry is found,
                // the flag stays set for the rest of the loop.
                if (connection.ConnectionType == ConnectionType.MetaInformation || entry.Metadata.Type == EntryType.MetaInformation || entry.Metadata.ConnectionType == (int)ConnectionType.MetaInformation)
                {
                    isEmpty = true;
                    connection.ConnectionType = ConnectionType.MetaInformation;
                }
            }
            
            // When no meta-information entry was found, including when the vault is empty, a new
            // root is created. For example, a vault with one MetaInformation entry gets no new
            // root and nothing is saved.
            if (!isEmpty)
            {
                var rootConnection = Connection.CreateRoot();
                // The new root records the number of migration actions as its data version.
                rootConnection.Root.DataVersion = MigrationConnectionManager.Actions.Length;
                connections.Add(rootConnection.ID, rootConnection);

                // The root is saved only if the user holds at least one of the four
                // global-management permissions. Otherwise it exists only in the returned and
                // cached connections, and a new root is created on every call.
                if (systemPermission.ManageEntryTemplates || systemPermission.ManageGlobalImages || systemPermission.ManageGlobalMacrosScriptsTools || systemPermission.ManageGlobalVpns)
                {
                    SaveGlobalVaultRoot(dataSourceId, vaultId, rootConnection);
                }
            }            

            // The cached map includes any root created in this call.
            SetConnectionCache(dataSourceId, vaultId, connections);
            return connections.Values.ToArray();
        }

        /// <summary>
        /// Create/Update Entry Contact in Global Vault.
        /// </summary>
        public static void SaveGlobalContact(Guid dataSourceID, Guid vaultId, Connection toSave)
        {
            // Converts the connection to an entry for the given vault and writes it with a PUT
            // keyed by the connection's ID, which serves both for creating and for updating.
            var client = GetClient(dataSourceID);
            var entry = ConvertConnectionToEntry(dataSourceID, vaultId, toSave);
            client.PutGlobalContact(toSave.ID, entry);
        }

        #endregion

    }
}
