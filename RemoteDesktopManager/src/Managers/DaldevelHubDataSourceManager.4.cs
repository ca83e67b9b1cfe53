/*
 * Converts between hub client models and the desktop manager's business entities for one data
 * source, and reads or writes per-user data through the hub client. Vault conversion builds a
 * repository entity and serializes its settings into a string. Owner and manager lists merge
 * direct user permissions with the members of groups that hold ManageVault. Permission queries
 * combine a vault's own permissions with the system vault permissions and expand groups into users
 * found in a user dictionary. Settings are saved as JSON encrypted with the hub key, and saving
 * licenses clears entries in usersCache so the next read fetches them again.
 */
using DevExpress.Utils.Extensions;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Business.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        #region Private Methods

        /// <summary>
        /// Builds a repository entity from a vault, copying ID, name and description and keeping
        /// the vault object itself in Tag. Offline permission comes from the user's custom
        /// security, not from the vault. Settings are filled in place and serialized into
        /// RepositorySettingsValue at the end, so any new setting must be assigned before that step
        /// or it will not be stored.
        /// </summary>
        private static Business.Entities.RepositoryEntity ConvertVaultToRepositoryEntity(Vault vault, UserEntity user)
        {
            Business.Entities.RepositoryEntity repository = new Business.Entities.RepositoryEntity();
            repository.ID = vault.Id;
            repository.Description = vault.Description;
            repository.Name = vault.Name;
            repository.Tag = vault;
            repository.IsAllowedOffline = user.UserSecurity.CustomSecurityEntity.AllowOfflineMode;
            repository.RepositorySettings.VaultType = vault.Type.ToRDMVaultType();

            // When the user can manage this vault, the owner list becomes just that user's ID;
            // otherwise the entity's own default is kept. SetVaultOwners can later replace it with
            // the full merged list.
            if (vault.AggregatedUserPermissions.ManageVault)
            {
                repository.RepositorySettings.VaultOwnerUsersAndRolesIDs = new[] { user.ID.ToString() };
            }

            repository.RepositorySettings.VaultAllowAccessRequestRole = vault.Visibility.ConvertVaultVisibilityToVaultAllowAccessRequestRole();
            // Backup vaults always map to SystemBackup whatever their content type. Other vaults
            // map content type by matching name, and any value not listed falls back to Default.
            repository.RepositorySettings.VaultContentType = vault.Type == Hub.Clients.VaultType.Backup ? VaultContentType.SystemBackup : vault.VaultContentType switch
            {
                Hub.Clients.VaultContentType.Default => VaultContentType.Default,
                Hub.Clients.VaultContentType.Document => VaultContentType.Document,
                Hub.Clients.VaultContentType.SharedLink => VaultContentType.SharedLink,
                Hub.Clients.VaultContentType.Credential => VaultContentType.Credential,
                Hub.Clients.VaultContentType.Hybrid => VaultContentType.Hybrid,
                Hub.Clients.VaultContentType.SystemBackup => VaultContentType.SystemBackup,
                _ => VaultContentType.Default
            };

            // Runs last so that the stored string reflects every setting assigned above.
            repository.RepositorySettingsValue = SerializationManager.SaveObjectToString(repository.RepositorySettings);
            return repository;
#pragma warning restore CS0612
        }

        /// <summary>
        /// Maps vault visibility to who may request access: Public gives All,
        /// PublicAllowingAccessRequests gives Team, and every other visibility gives None.
        /// </summary>
        private static VaultAllowAccessRequestRole ConvertVaultVisibilityToVaultAllowAccessRequestRole(this VaultVisibility vaultVisibility)
        {
#pragma warning disable CS0612 // Le type ou le membre est obsolète
            return vaultVisibility switch
            {
                VaultVisibility.Public => VaultAllowAccessRequestRole.All,
                VaultVisibility.PublicAllowingAccessRequests => VaultAllowAccessRequestRole.Team,
                _ => VaultAllowAccessRequestRole.None,
            };
        }

        /// <summary>
        /// Fetches the public vaults through the V3 call and copies them into an array, so callers
        /// can enumerate the result more than once.
        /// </summary>
        private static Vault[] GetAllPublicsVaults(Guid dataSourceId)
        {
            var publicVaults = GetClient(dataSourceId).GetPublicVaultsV3();
            return publicVaults.ToArray();
        }

        /// <summary>
        /// Collects the IDs of users who hold ManageVault in the system vault permissions, either
        /// directly or as members of a group that holds it. The HashSet removes duplicates, so a
        /// user listed both directly and through a group, or through two groups, appears once.
        /// Direct keys are added as stored, while group members are added only if present in users,
        /// formatted by Guid.ToString.
        /// </summary>
        private static string[] GetSystemVaultManagers(Guid dataSourceId, Dictionary<Guid, Hub.Clients.User> users, Dictionary<Guid, Group> groups)
        {
            SystemSettings systemSettings = GetClient(dataSourceId).GetSystemSettings();
            HashSet<string> uniqueSystemVaultManagersIds = new HashSet<string>();
            foreach (KeyValuePair<string, VaultPermissionRole> pair in systemSettings.SystemVaultPermissions.Users)
            {
                if (pair.Value.ManageVault)
                {
                    uniqueSystemVaultManagersIds.Add(pair.Key);
                }
            }
            foreach (KeyValuePair<string, VaultPermissionRole> pair in systemSettings.SystemVaultPermissions.Groups)
            {
                if (pair.Value.ManageVault)
                {
                    // Groups not present in the groups dictionary are skipped, so their members do
                    // not become managers.
                    if (groups.ContainsKey(pair.Key.ToGuid()))
                    {
                        foreach (Guid userId in groups[pair.Key.ToGuid()].UserIds)
                        {
                            if (users.ContainsKey(userId))
                            {
                                uniqueSystemVaultManagersIds.Add(userId.ToString());
                            }
                        }
                    }
                }
            }

            return uniqueSystemVaultManagersIds.ToArray();
        }

        /// <summary>
        /// Set the correct Vault Owners
        /// </summary>
        /// <param name="vault"></param>
        /// <param name="users"></param>
        /// <param name="groups">Could be null if user is not an administrator to reduce the amount of API calls</param>
        /// <param name="repository"></param>
        /// <param name="systemVaultManagersIds"></param>
        private static void SetVaultOwners(Vault vault, Dictionary<Guid, Hub.Clients.User> users, Dictionary<Guid, Group> groups, RepositoryEntity repository, string[] systemVaultManagersIds)
        {
            //Set Vault Owners
            HashSet<string> uniqueVaultOwners = new HashSet<string>();
            // Starts from the system vault managers, so everyone who manages at the system level
            // is an owner of every vault passed here.
            uniqueVaultOwners.AddRange(systemVaultManagersIds);
            foreach (KeyValuePair<string, VaultPermissionRole> pair in vault.VaultPermissions.Users)
            {
                if (pair.Value.ManageVault)
                {
                    uniqueVaultOwners.Add(pair.Key);
                }
            }
            // With groups null, only direct user permissions and the system managers count;
            // ManageVault granted through a group is ignored.
            if (groups != null)
            {
                foreach (KeyValuePair<string, VaultPermissionRole> pair in vault.VaultPermissions.Groups)
                {
                    if (pair.Value.ManageVault)
                    {
                        if (groups.ContainsKey(pair.Key.ToGuid()))
                        {
                            foreach (Guid userId in groups[pair.Key.ToGuid()].UserIds)
                            {
                                if (users.ContainsKey(userId))
                                {
                                    uniqueVaultOwners.Add(userId.ToString());
                                }
                            }
                        }
                    }
                }
            }
            // Replaces any earlier owner list, such as the single-user list set in
            // ConvertVaultToRepositoryEntity.
            repository.RepositorySettings.VaultOwnerUsersAndRolesIDs = uniqueVaultOwners.ToArray();
        }

        /// <summary>
        /// Set the transaction state of a specific Vault to newValue if the Vault still exist
        /// </summary>
        /// <param name="dataSourceID"></param>
        /// <param name="repositoryID"></param>
        /// <param name="newStates"></param>
        private static void SetVaultTransactionState(Guid dataSourceID, Guid repositoryID, TransactionStates newStates)
        {
            // Updates the cached states object in place, so the new value is seen by anything else
            // reading that cache. If newStates has no entry for the vault, the cached entry is
            // left unchanged.
            TransactionStates transactionStates = GetCachedTransactionStates(dataSourceID);
            //If the vault don't exist anymore return without doing anything
            if (!newStates.Vaults.ContainsKey(repositoryID.ToString()))
            {
                return;
            }
            transactionStates.Vaults[repositoryID.ToString()] = newStates.Vaults[repositoryID.ToString()];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// True when the user can send with attachments, when their permission is
        /// MessagesWithoutAttachments, or when it is Default and the default allows messages
        /// without attachments. Example: a Default user with default CanSendMessagesWithAttachments
        /// passes through the first call.
        /// </summary>
        public static bool CanUserSendMessages(Hub.Clients.User user, SecureMessagePermission defaultValue)
        {
            return CanUserSendMessagesWithAttachments(user, defaultValue) || user.UserSendMessagePermission == UserSendMessagePermission.MessagesWithoutAttachments || (user.UserSendMessagePermission == UserSendMessagePermission.Default && defaultValue == SecureMessagePermission.CanSendMessagesWithoutAttachments);
        }

        /// <summary>
        /// An explicit user permission wins and only Default defers to defaultValue, so a user set
        /// to MessagesWithoutAttachments gets false here even if the default allows attachments.
        /// </summary>
        public static bool CanUserSendMessagesWithAttachments(Hub.Clients.User user, SecureMessagePermission defaultValue)
        {
            return user.UserSendMessagePermission == UserSendMessagePermission.MessagesWithAttachments || (user.UserSendMessagePermission == UserSendMessagePermission.Default && defaultValue == SecureMessagePermission.CanSendMessagesWithAttachments);
        }

        /// <summary>
        /// Without a raw token, the license is built from the key alone. With one, the token is
        /// parsed into JWT models, the first model is used, and the raw token is kept in SerialJwt.
        /// </summary>
        public static DataSourceLicense ConvertProductLicenseToDataSourceLicense(ProductLicense productLicense)
        {
            //handle older server version that didn't had token
            if (string.IsNullOrEmpty(productLicense.Metadata.RawToken))
            {
                return new DataSourceLicense(productLicense.Key, LicoriceLicense.Create(productLicense.Key));
            }

            JwtLicense[] licenseJwtModels = RegistrationCommonManager.GetLicenseJwtModels(productLicense.Metadata.RawToken!);
            // First throws if the token yields no JWT models.
            return new DataSourceLicense(productLicense.Key, licenseJwtModels.First())
            {
                SerialJwt = productLicense.Metadata.RawToken!
            };
        }

        /// <summary>
        /// Get all the users for the hub
        /// </summary>
        /// <param name="dataSourceID"></param>
        public static IEnumerable<UserEntity> GetAllUsers(Guid dataSourceID)
        {
            // Select is deferred, so the conversion runs again each time the result is enumerated.
            return GetUsers(dataSourceID).Select(u => ConvertUserToUserEntity(u, dataSourceID));
        }

        /// <summary>
        /// Builds the users that can be listed for entry permissions in one vault: administrators,
        /// users with a direct entry in the vault or system vault permissions, then members of
        /// groups named in either set. Passing groups skips the separate groups fetch. Results are
        /// keyed by user ID, with one item per user.
        /// </summary>
        public static Dictionary<Guid, UserListItem> GetUserListItemsForEntryPermissions(Guid dataSourceId, Guid vaultId, IDictionary<Guid, Group> groups = null)
        {
            HubClient hubClient = GetClient(dataSourceId);
            if (groups == null)
            {
                groups = GetGroups(dataSourceId).ToDictionary(g => g.Id);
            }
            Vault vault = GetVaultFromCache(dataSourceId, vaultId);
            SystemSettings systemSettings = hubClient.GetSystemSettings();
            Dictionary<Guid, Hub.Clients.User> allUsers = GetUsers(dataSourceId).ToDictionary(u => u.Id);

            Dictionary<Guid, UserListItem> userDictionary = new Dictionary<Guid, UserListItem>();
            foreach (Hub.Clients.User user in allUsers.Values)
            {
                // Any entry counts here, whatever rights its role holds, unlike the ManageVault
                // checks used for owners.
                if (user.IsAdministrator
                    || vault.VaultPermissions.Users.ContainsKey(user.Id.ToString())
                    || systemSettings.SystemVaultPermissions.Users.ContainsKey(user.Id.ToString()))
                {
                    userDictionary.Add(user.Id, UserListItem.Create(ConvertUserToUserEntity(user, dataSourceId, false)));
                }
            }

            // Runs after the direct pass. The ContainsKey guard inside keeps users added earlier
            // from being added again, which would make Add throw on a duplicate key.
            SetUsersFromGroupForEntryPermission(dataSourceId, userDictionary, vault.VaultPermissions, groups, allUsers);
            SetUsersFromGroupForEntryPermission(dataSourceId, userDictionary, systemSettings.SystemVaultPermissions, groups, allUsers);
            return userDictionary;
        }

        private static void SetUsersFromGroupForEntryPermission(Guid dataSourceId, IDictionary<Guid, UserListItem> userDictionaryToFill, VaultPermissions vaultPermissions, IDictionary<Guid, Group> groups, IDictionary<Guid, Hub.Clients.User> allUsers)
        {
            foreach (KeyValuePair<string, VaultPermissionRole> hubGroupPermissions in vaultPermissions.Groups)
            {
                // A key that matches no group in groups leaves group null, and that entry is
                // skipped.
                groups.TryGetValue(hubGroupPermissions.Key.ToGuid(), out Group group);
                if (group != null)
                {
                    foreach (Guid groupUserId in group.UserIds)
                    {
                        // Group members not found in allUsers are skipped.
                        if (allUsers.TryGetValue(groupUserId, out Hub.Clients.User user))
                        {
                            if (!userDictionaryToFill.ContainsKey(groupUserId))
                            {
                                userDictionaryToFill.Add(groupUserId, UserListItem.Create(ConvertUserToUserEntity(user, dataSourceId, false)));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Get the authenticated user with all the correct informations
        /// </summary>
        /// <param name="dataSourceID"></param>
        /// <param name="refreshUser"></param>
        public static AuthenticatedUser GetAuthenticatedUser(Guid dataSourceID, bool refreshUser = false)
        {
            return GetCurrentUserFromCache(dataSourceID, refreshUser);
        }

        /// <summary>
        /// Get the current user with all its permissions and its informations properly set Force the use of cache
        /// </summary>
        /// <param name="dataSourceID"></param>
        /// <param name="refreshUser"></param>
        public static UserEntity GetCurrentUser(Guid dataSourceID, bool refreshUser = false)
        {
            // Converts with true as the third argument, where the list conversions in this class
            // pass false, then stores the keys of the user's product licenses as serials on the
            // user's security.
            AuthenticatedUser connectedUser = GetCurrentUserFromCache(dataSourceID, refreshUser);
            UserEntity userEntity = ConvertUserToUserEntity(connectedUser, dataSourceID, true);

            UserSerial[] licenses = connectedUser.ProductLicenses.Select(productLicense => new UserSerial(productLicense.Key)).ToArray();
            userEntity.UserSecurity.SaveSerials(licenses, true);

            return userEntity;
        }

        /// <summary>
        /// Get the Current user account settings for the website. The data are encrypted using the subscription's API Key
        /// </summary>
        /// <param name="dataSourceId"></param>
        /// <returns></returns>
        public static DataSourceUserSettings GetCurrentUserAccountsSettings(Guid dataSourceId)
        {
            HubClient hubClient = GetClient(dataSourceId);
            AuthenticatedUser connectedUser = GetCurrentUserFromCache(dataSourceId, false);

            // Decrypts the stored data with the hub key. A null result returns null; otherwise the
            // text is parsed as JSON, reversing SaveUserAccountSettings.
            string decryptedSettings = Cryptography.Managed.DecryptWithKeyAsUtf8String(hubClient.GetCurrentUserAccountsSettings(connectedUser.Id).Data, GetHubKey(dataSourceId));
            if (decryptedSettings == null)
            {
                return null;
            }
            return JsonManager.LoadObjectFromString<DataSourceUserSettings>(decryptedSettings);
        }

        /// <summary>
        /// Returns the groups that have any entry in the vault's group permissions or in the system
        /// vault group permissions, keyed by group ID.
        /// </summary>
        public static Dictionary<Guid, Group> GetGroupsForEntryPermissions(Guid dataSourceID, Guid vaultId)
        {
            HubClient hubClient = GetClient(dataSourceID);
            ICollection<Group> allGroups = GetGroups(dataSourceID);
            Vault vault = GetVault(dataSourceID, vaultId);
            SystemSettings systemSettings = hubClient.GetSystemSettings();

            return allGroups.Where(g => vault.VaultPermissions.Groups.ContainsKey(g.Id.ToString()) || systemSettings.SystemVaultPermissions.Groups.ContainsKey(g.Id.ToString())).ToDictionary(g => g.Id);
        }

        public static DataSourceLicense[] GetProcessedUserLicenses(AuthenticatedUser user, HubClient hubClient)
        {

            // Non-administrators get only the licenses attached to their own user. Administrators
            // get every product license from the hub except permanent ones.
            if (!user.IsAdministrator)
            {
                return user.ProductLicenses.Select(
                    productLicense => ConvertProductLicenseToDataSourceLicense(productLicense)).ToArray();
            }

            return hubClient.GetProductLicenses().ProductLicensesByKey.Values
                .Where(
                    productLicense => !productLicense.Metadata.IsPermanent)
                .Select(productLicense => ConvertProductLicenseToDataSourceLicense(productLicense)).ToArray();

        }

        //Return a list of ProductLicense for webuser
        public static DataSourceLicense[] GetProductLicenses(Guid dataSourceId, AuthenticatedUser user)
        {
            HubClient hubClient = GetClient(dataSourceId);
            return Managers.DaldevelHubDataSourceManager.GetProcessedUserLicenses(user, hubClient);
        }

        public static IEnumerable<UserEntity> GetUsersWithoutAppUsers(Guid dataSourceID)
        {
            // Application-type users are filtered out before conversion.
            return GetUsers(dataSourceID).Where(u => u.UserType != UserType.Application).Select(u => ConvertUserToUserEntity(u, dataSourceID));
        }

        /// <summary>
        /// Fills one set of user IDs from the system and vault user permissions and then from their
        /// group permissions, then maps each ID to a converted user. IDs with no matching
        /// non-application user are skipped, and so are administrators.
        /// </summary>
        public static UserEntity[] GetUsersWithViewVaultPermissionFromVaultAndSettingsPermissions(HubConnectionDataSource hub)
        {
            var users = GetUsersWithoutAppUsers(hub.ID).ToArray();
            HashSet<Guid> uniqueHubUsersUserIds = new HashSet<Guid>();
            List<UserEntity> hubUsers = new List<UserEntity>();

            var vault = GetVault(hub.ID, hub.RepositoryID.ToGuid());
            var systemSettings = GetSystemSettings(hub);

            Dictionary<Guid, Group> groups = GetGroups(hub.ID).ToDictionary(g => g.Id);

            SetUsersWithPermission(systemSettings.SystemVaultPermissions.Users, uniqueHubUsersUserIds);
            SetUsersWithPermission(vault.VaultPermissions.Users, uniqueHubUsersUserIds);

            SetUsersFromGroupWithPermission(systemSettings.SystemVaultPermissions.Groups, uniqueHubUsersUserIds, groups);
            SetUsersFromGroupWithPermission(vault.VaultPermissions.Groups, uniqueHubUsersUserIds, groups);


            foreach (Guid userId in uniqueHubUsersUserIds)
            {
                // Each ID is found by a linear search of users, so the cost grows with users times
                // IDs.
                var rdmUserEntity = users.FirstOrDefault(u => u.ID == userId);
                if (rdmUserEntity == null || rdmUserEntity.UserSecurity.IsAdministrator)
                    continue;

                hubUsers.Add(rdmUserEntity);
            }

            return hubUsers.ToArray();
        }

        /// <summary>
        /// Changes the settings object of the user returned by GetCurrentUserFromCache before
        /// sending it, so that object holds the new profile even if the request fails. Returns true
        /// only for HTTP status 200.
        /// </summary>
        public static bool SaveUsageProfile(Guid dataSourceId, UsageProfile usageProfile)
        {
            HubClient hubClient = GetClient(dataSourceId);
            AuthenticatedUser connectedUser = GetCurrentUserFromCache(dataSourceId);
            connectedUser.Settings.UsageProfile = ConvertRDMUsageProfileToHubUsageProfile(usageProfile);

            IReadWriteFeatureResponse<UserSettings> response = hubClient.PutUserSettings(connectedUser.Id, connectedUser.Settings);

            return response.StatusCode == 200;
        }

        public static void SaveUserAccountSettings(Guid dataSourceId, DataSourceUserSettings userSettings)
        {
            HubClient hubClient = GetClient(dataSourceId);
            AuthenticatedUser connectedUser = GetCurrentUserFromCache(dataSourceId);

            // The settings become JSON, are encrypted with the hub key into Base64 and are sent
            // under the current user's ID. GetCurrentUserAccountsSettings reverses these steps.
            string userSettingsAsStr = JsonManager.SaveObjectToString(userSettings);

            byte[] key = GetHubKey(dataSourceId);
            string encryptedSettings = Cryptography.Managed.EncryptWithKeyAsBase64String(userSettingsAsStr, key);

            UserAccountsSettings userAccountsSettings = new UserAccountsSettings()
            {
                UserId = connectedUser.Id,
                Data = encryptedSettings
            };

            hubClient.PutCurrentUserAccountsSettings(userAccountsSettings.UserId, userAccountsSettings);

        }

        public static void SaveUserLicenses(Guid dataSourceId, IEnumerable<string> serials)
        {
            var client = GetClient(dataSourceId);
            var current = GetAuthenticatedUser(dataSourceId);
            client.PostUserLicenses(current.Id, serials);
            // Clears the entry for this data source and also the one keyed by the user's VaultId,
            // so both are fetched again on the next read.
            usersCache.Remove(dataSourceId);

            // If current user is BRAROVAN console user force cache update
            usersCache.Remove(current.VaultId);
        }

        public static void SaveUserSettings(Guid dataSourceId, AuthenticatedUser user)
        {
            // Sends the given user's settings as they are, without checking the response.
            GetClient(dataSourceId).PutUserSettings(user.Id, user.Settings);
        }

        /// <summary>
        /// Save the current user shared settings on the web. The data are encrypted using the subscription's API Key
        /// </summary>
        /// <param name="dataSourceId"></param>
        /// <param name="sharedSettings"></param>
        public static void SaveUserSharedSettings(Guid dataSourceId, SharedSetting[] sharedSettings)
        {
            HubClient hubClient = GetClient(dataSourceId);
            AuthenticatedUser connectedUser = GetAuthenticatedUser(dataSourceId);

            // Uses the same encryption as the account settings, but stores the result in the
            // user's Settings.SharedSettingsEncrypted and sends it with PutUserSettings.
            // ConvertSharedSettingsEncryptedToSharedSetting reads it back.
            string encryptedSettings = Cryptography.Managed.EncryptWithKeyAsBase64String(JsonManager.SaveObjectToString(sharedSettings), GetHubKey(dataSourceId));
            connectedUser.Settings.SharedSettingsEncrypted = encryptedSettings;

            hubClient.PutUserSettings(connectedUser.Id, connectedUser.Settings);
        }

        /// <summary>
        /// Beginner and Advanced map across by name and any other value becomes Default, so only
        /// these three survive a round trip.
        /// </summary>
        private static UsageProfile ConvertHubUsageProfileToRDMUsageProfile(Hub.Clients.UsageProfile usageProfile)
        {
            return usageProfile switch
            {
                Hub.Clients.UsageProfile.Beginner => UsageProfile.Beginner,
                Hub.Clients.UsageProfile.Advanced => UsageProfile.Advanced,
                _ => UsageProfile.Default,
            };
        }

        /// <summary>
        /// Mirror of the conversion above: Beginner and Advanced map by name and everything else
        /// becomes the hub's Default.
        /// </summary>
        private static Hub.Clients.UsageProfile ConvertRDMUsageProfileToHubUsageProfile(UsageProfile usageProfile)
        {
            return usageProfile switch
            {
                UsageProfile.Beginner => Hub.Clients.UsageProfile.Beginner,
                UsageProfile.Advanced => Hub.Clients.UsageProfile.Advanced,
                _ => Hub.Clients.UsageProfile.Default
            };
        }

        private static SharedSetting[] ConvertSharedSettingsEncryptedToSharedSetting(Guid dataSourceId, string encryptedSettings)
        {
            // Null or empty input returns an empty array without decrypting or fetching the hub
            // key.
            if (string.IsNullOrEmpty(encryptedSettings))
            {
                return Array.Empty<SharedSetting>();
            }
            return JsonManager.LoadObjectFromString<SharedSetting[]>(Cryptography.Managed.DecryptWithKeyAsUtf8String(encryptedSettings, GetHubKey(dataSourceId)));
        }

        #endregion
    }
}
