/*
 * Converts Hub client objects (vaults, users, licenses and settings) into the application's
 * repository and user entities, and writes the current user's settings and licenses back to the
 * Hub. Every Hub call goes through GetClient(dataSourceId). The authenticated user is cached in
 * usersCache under two keys, the data source id and the user's VaultId: GetCurrentUserFromCache
 * fills both, and SaveUserLicenses removes both so the next read fetches the user again. Vault
 * owner and viewer lists merge direct user permissions with the members of permitted groups into
 * hash sets, so a user reached more than one way appears once. Account and shared settings are
 * sent as JSON encrypted with GetHubKey and decrypted with the same key on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Daldevel.Analytics;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.Server.ApiWrapper;
using Daldevel.Utils;
using Newtonsoft.Json;
using ProductLicense = Daldevel.Hub.Clients.ProductLicense;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// Builds a repository entity for the given user's view of a vault. The user is listed as
        /// the only owner only when the vault's aggregated permissions grant ManageVault; otherwise
        /// the owner list keeps the default of a new RepositorySettings. Gateway vaults always get
        /// the VaultUsers content type, and unknown Hub content types fall back to Passwords.
        /// </summary>
        private static RepositoryEntity ConvertVaultToRepositoryEntity(Vault vault, UserEntity user)
        {
            RepositoryEntity newRepo = new RepositoryEntity();

            newRepo.ID = vault.Id;
            newRepo.Description = vault.Description;
            newRepo.Name = vault.Name;
            // Keeps the original Hub Vault object on the entity.
            newRepo.Tag = vault;
            // Offline access comes from the user's custom security settings, not from the vault,
            // so every repository built for one user gets the same value.
            newRepo.IsAllowedOffline = user.UserSecurity.CustomSecurityEntity.AllowOfflineMode;
            newRepo.RepositorySettings.VaultType = vault.Type.ToRDMVaultType();

            if (vault.AggregatedUserPermissions.ManageVault)
            {
                newRepo.RepositorySettings.VaultOwnerUsersAndRolesIDs = new[] { user.ID.ToString() };
            }

            newRepo.RepositorySettings.VaultAllowAccessRequestRole = ConvertVaultVisibilityToVaultAllowAccessRequestRole(vault.Visibility);

            // The gateway is never a content type (can add Gateway content type to the enum and update the image if necessary).
            newRepo.RepositorySettings.VaultContentType = newRepo.RepositorySettings.VaultType == VaultType.Gateway ? VaultContentType.VaultUsers : vault.VaultContentType switch
            {
                Hub.Clients.VaultContentType.Passwords => VaultContentType.Passwords,
                Hub.Clients.VaultContentType.Documents => VaultContentType.Documents,
                Hub.Clients.VaultContentType.Credentials => VaultContentType.Credentials,
                Hub.Clients.VaultContentType.Contact => VaultContentType.Contact,
                Hub.Clients.VaultContentType.Shared => VaultContentType.Shared,
                Hub.Clients.VaultContentType.VaultUsers => VaultContentType.VaultUsers,
                _ => VaultContentType.Passwords
            };

            // Serializing the settings must stay the last step: any RepositorySettings change made
            // after this line would not reach RepositorySettingsValue.
            newRepo.RepositorySettingsValue = SerializationManager.SaveObjectToString(newRepo.RepositorySettings);
            return newRepo;
        }

        private static VaultAllowAccessRequestRole ConvertVaultVisibilityToVaultAllowAccessRequestRole(VaultVisibility vaultVisibility)
        {
            // Visibility Reader maps to Reader; every other visibility, Disabled included, maps to
            // None.
            return vaultVisibility switch
            {
                VaultVisibility.Reader => VaultAllowAccessRequestRole.Reader,
                _ => VaultAllowAccessRequestRole.None
            };
        }

        /// <summary>
        /// Servers at version 2024.3 or later are asked through GetPublicVaults; older servers use
        /// the obsolete call.
        /// </summary>
        private static Vault[] GetAllPublicsVaults(Guid dataSourceId)
        {
            var hubClient = GetClient(dataSourceId);
            return IsSupportedByServerSince(dataSourceId, new Version(2024, 3)) ?
                hubClient.GetPublicVaults().ToArray() :
                hubClient.GetPublicVaultsObsolete().ToArray();
        }

        /// <summary>
        /// Collects the ids of users who may manage vaults according to the system settings. Direct
        /// user entries are added as they are, with no check against the users dictionary. Members
        /// of groups holding ManageVault are added only when both the group and the user exist in
        /// the given dictionaries. Example: user A is granted directly and is also in a granted
        /// group, so A is returned once.
        /// </summary>
        private static string[] GetSystemVaultManagers(Guid dataSourceId, Dictionary<Guid, User> users, Dictionary<Guid, Group> groups)
        {
            var hubClient = GetClient(dataSourceId);

            var systemSettings = hubClient.GetSystemSettings();

            var systemVaultManagerUserIds = new HashSet<string>();

            foreach (var userPermissionPair in systemSettings.SystemVaultPermissions.Users)
            {
                if (userPermissionPair.Value.ManageVault)
                {
                    systemVaultManagerUserIds.Add(userPermissionPair.Key);
                }
            }

            foreach (var groupPermissionPair in systemSettings.SystemVaultPermissions.Groups)
            {
                // Group permission keys are strings, so they are converted to Guid before the
                // dictionary lookup.
                var groupId = groupPermissionPair.Key.ToGuid();
                if (groupPermissionPair.Value.ManageVault && groups.ContainsKey(groupId))
                {
                    foreach (var userId in groups[groupId].UserIds)
                    {
                        if (users.ContainsKey(userId))
                        {
                            systemVaultManagerUserIds.Add(userId.ToString());
                        }
                    }
                }
            }

            return systemVaultManagerUserIds.ToArray();
        }

        /// <summary>
        /// Replaces the repository's owner list with the system vault managers plus the vault's own
        /// ManageVault users and groups. A null groups dictionary skips group expansion entirely,
        /// so only direct user grants and system managers remain. When groups is given, users must
        /// be non-null.
        /// </summary>
        private static void SetVaultOwners(Vault vault, Dictionary<Guid, User> users, Dictionary<Guid, Group> groups, RepositoryEntity repository, string[] systemVaultManagersIds)
        {
            var vaultOwners = new HashSet<string>();
            vaultOwners.UnionWith(systemVaultManagersIds);

            foreach (var userPermissionPair in vault.VaultPermissions.Users)
            {
                if (userPermissionPair.Value.ManageVault)
                {
                    vaultOwners.Add(userPermissionPair.Key);
                }
            }

            if (groups is not null)
            {
                foreach (var groupPermissionPair in vault.VaultPermissions.Groups)
                {
                    var groupId = groupPermissionPair.Key.ToGuid();
                    if (groupPermissionPair.Value.ManageVault && groups.ContainsKey(groupId))
                    {
                        foreach (var userId in groups[groupId].UserIds)
                        {
                            if (users.ContainsKey(userId))
                            {
                                vaultOwners.Add(userId.ToString());
                            }
                        }
                    }
                }
            }

            repository.RepositorySettings.VaultOwnerUsersAndRolesIDs = vaultOwners.ToArray();
        }

        /// <summary>
        /// Copies only this repository's entry from newStates into the cached transaction states.
        /// If newStates has no entry for the repository, the cache is left as it was. Keys are the
        /// Guid's default string form, so both dictionaries must use that format.
        /// </summary>
        private static void SetVaultTransactionState(Guid dataSourceID, Guid repositoryID, TransactionStates newStates)
        {
            var transactionStates = GetCachedTransactionStates(dataSourceID);

            if (!newStates.Vaults.ContainsKey(repositoryID.ToString()))
            {
                return;
            }

            transactionStates.Vaults[repositoryID.ToString()] = newStates.Vaults[repositoryID.ToString()];
        }

        /// <summary>
        /// True when attachments are allowed, since that implies plain messages too, or when plain
        /// messages are allowed explicitly or through the client default. Because &amp;&amp; binds
        /// tighter than ||, the last line is a single condition. Example: UseClientSettings with a
        /// SendMessagesWithAttachment default passes through the first call.
        /// </summary>
        public static bool CanUserSendMessages(User user, SecureMessagePermission defaultValue)
        {
            return
                CanUserSendMessagesWithAttachments(user, defaultValue) ||
                user.UserSendMessagePermission == UserSendMessagePermission.SendMessagesWithoutAttachment ||
                user.UserSendMessagePermission == UserSendMessagePermission.UseClientSettings && defaultValue == SecureMessagePermission.SendMessagesWithoutAttachment;

        }

        /// <summary>
        /// UseClientSettings defers to defaultValue; any other user setting is decided by the user
        /// value alone.
        /// </summary>
        public static bool CanUserSendMessagesWithAttachments(User user, SecureMessagePermission defaultValue)
        {
            return
                user.UserSendMessagePermission == UserSendMessagePermission.SendMessagesWithAttachment ||
                user.UserSendMessagePermission == UserSendMessagePermission.UseClientSettings && defaultValue == SecureMessagePermission.SendMessagesWithAttachment;
        }

        /// <summary>
        /// Licenses without a raw token are treated as plain keys. Licenses with a token are parsed
        /// into JWT models, and only the first model is used; First throws if none can be read. The
        /// raw token is kept as SerialJwt.
        /// </summary>
        public static DataSourceLicense ConvertProductLicenseToDataSourceLicense(ProductLicense productLicense)
        {
            if (string.IsNullOrEmpty(productLicense.Metadata.RawToken))
            {
                // this license does not have token, we should expect it to be a lico key
                return new DataSourceLicense(productLicense.Key, 
                                             LicoriceLicense.Create(productLicense.Key));
            }

            var jwtModels = RegistrationCommonManager.GetLicenseJwtModels(productLicense.Metadata.RawToken);
            return new DataSourceLicense(productLicense.Key, jwtModels.First())
            {
                SerialJwt = productLicense.Metadata.RawToken
            };
        }

        public static IEnumerable<UserEntity> GetAllUsers(Guid dataSourceID)
        {
            // The conversion is deferred until the result is enumerated, and shared settings are
            // not decrypted for these users.
            return GetUsers(dataSourceID).Select(u => ConvertUserToUserEntity(u, dataSourceID));
        }

        public static AuthenticatedUser GetAuthenticatedUser(Guid dataSourceID, bool refreshUser = false)
        {
            return GetCurrentUserFromCache(dataSourceID, refreshUser);
        }

        /// <summary>
        /// Unlike the other user conversions, this one decrypts shared settings. It then saves one
        /// serial per product license key into the entity's security data.
        /// </summary>
        public static UserEntity GetCurrentUser(Guid dataSourceID, bool refreshUser = false)
        {
            var user = GetCurrentUserFromCache(dataSourceID, refreshUser);

            var userEntity = ConvertUserToUserEntity(user, dataSourceID, true);

            var serials = user.ProductLicenses.Select(productLicense => new UserSerial(productLicense.Key)).ToArray();
            
            userEntity.UserSecurity.SaveSerials(serials, true);
            return userEntity;
        }

        /// <summary>
        /// Reads the encrypted account settings of the cached current user and decrypts them with
        /// the Hub key; a null decryption result returns null instead of being deserialized.
        /// </summary>
        public static DataSourceUserSettings GetCurrentUserAccountsSettings(Guid dataSourceId)
        {
            var hubClient = GetClient(dataSourceId);

            var user = GetCurrentUserFromCache(dataSourceId);

            var encryptedSettings = hubClient.GetCurrentUserAccountsSettings(user.Id);

            var decryptedAccountSettings = encryptedSettings.Data.DecryptWithKeyAsUtf8String(GetHubKey(dataSourceId));

            if (decryptedAccountSettings is null)
            {
                return null;
            }

            return JsonManager.LoadObjectFromString<DataSourceUserSettings>(decryptedAccountSettings);
        }

        /// <summary>
        /// Returns the groups that have any entry in the vault's or the system's group permissions.
        /// Only the presence of the key counts, not which rights it grants.
        /// </summary>
        public static Group[] GetGroupsForEntryPermissions(Guid dataSourceID, Guid vaultId)
        {
            var hubClient = GetClient(dataSourceID);

            var groups = GetGroups(dataSourceID);

            var vault = GetVault(dataSourceID, vaultId);

            var systemSettings = hubClient.GetSystemSettings();

            var systemVaultPermissions = systemSettings.SystemVaultPermissions;

            return groups
                .Where(g => vault.VaultPermissions.Groups.ContainsKey(g.Id.ToString()) || systemVaultPermissions.Groups.ContainsKey(g.Id.ToString()))
                .ToArray();
        }

        /// <summary>
        /// Gets the user's licenses on the Hub based on if the user is an admin. 
        /// </summary>
        /// <param name="user">The user to process License </param>
        /// <param name="hubClient">The HubClient to get the User's ProductLicenses from if the user is an Administrator</param>
        /// <returns>A list of DataSourceLicense</returns>
        public static DataSourceLicense[] GetProcessedUserLicenses(AuthenticatedUser user, HubClient hubClient)
        {
            // Non-administrators get only their own licenses. Administrators get every
            // non-permanent license the Hub knows, not just their own.
            if (!user.IsAdministrator)
            {
                return user.ProductLicenses
                    .Select(productLicense => ConvertProductLicenseToDataSourceLicense(productLicense))
                    .ToArray();
            }

            // Get all non permanent Licenses from the hub, since non permanent cannot be give to other user from the Hub
            return hubClient.GetProductLicenses().ProductLicensesByKey.Values
                .Where(productLicense => !productLicense.Metadata.IsPermanent)
                .Select(productLicense => ConvertProductLicenseToDataSourceLicense(productLicense))
                .ToArray();
        }

        /// <summary>
        /// Resolves the client for the data source and delegates to GetProcessedUserLicenses.
        /// </summary>
        public static DataSourceLicense[] GetProductLicenses(Guid dataSourceId, AuthenticatedUser user)
        {
            var hubClient = GetClient(dataSourceId);

            return GetProcessedUserLicenses(user, hubClient);
        }

        public static IEnumerable<UserEntity> GetUsersWithoutAppUsers(Guid dataSourceID)
        {
            // App-type accounts are filtered out before conversion.
            return GetUsers(dataSourceID).Where(u => u.UserType != HubUserType.App).Select(u => ConvertUserToUserEntity(u, dataSourceID));
        }

        /// <summary>
        /// Get the users which have the ViewVault permission from the Vault Permission and System Setting.
        /// Users are also made off all the group users with the permissions. ManageVault is not considered a ViewVault permissions. 
        /// </summary>
        public static UserEntity[] GetUsersWithViewVaultPermissionFromVaultAndSettingsPermissions(HubConnectionDataSource hub)
        {
            // App users are excluded here, so ids that belong only to app accounts find no match
            // further down and are dropped.
            var allUsers = GetUsersWithoutAppUsers(hub.ID).ToArray();

            // We'll have a hashset of user IDs and convert the IDs to users
            var userIdsWithVaultPermissions = new HashSet<Guid>();
            var userWithVaultPermissions = new List<UserEntity>();

            var vault = GetVault(hub.ID, hub.RepositoryID.ToGuid());
            var systemSettings = GetSystemSettings(hub);
            var groups = GetGroups(hub.ID).ToDictionary(g => g.Id);

            // System grants are gathered before vault grants, and direct users before group
            // members; the hash set removes duplicates whatever the order.
            SetUsersWithPermission(systemSettings.SystemVaultPermissions.Users, userIdsWithVaultPermissions);

            SetUsersWithPermission(vault.VaultPermissions.Users, userIdsWithVaultPermissions);

            SetUsersFromGroupWithPermission(systemSettings.SystemVaultPermissions.Groups, userIdsWithVaultPermissions, groups);

            SetUsersFromGroupWithPermission(vault.VaultPermissions.Groups, userIdsWithVaultPermissions, groups);

            // Each id is looked up linearly in allUsers. Ids without a matching user and all
            // administrators are left out of the result.
            foreach (var userId in userIdsWithVaultPermissions)
            {
                var user = allUsers.FirstOrDefault(u => u.ID == userId);
                if (user is not null && !user.UserSecurity.IsAdministrator)
                {
                    userWithVaultPermissions.Add(user);
                }
            }

            return userWithVaultPermissions.ToArray();
        }

        /// <summary>
        /// Writes the new profile into the cached user's settings before sending them, so the cache
        /// holds the new value even if the PUT fails. Returns true only for HTTP 200.
        /// </summary>
        public static bool SaveUsageProfile(Guid dataSourceId, UsageProfile usageProfile)
        {
            var hubClient = GetClient(dataSourceId);
            var user = GetCurrentUserFromCache(dataSourceId);
            user.Settings.UsageProfile = ConvertRDMUsageProfileToHubUsageProfile(usageProfile);
            var response = hubClient.PutUserSettings(user.Id, user.Settings);
            return response.StatusCode == (int)System.Net.HttpStatusCode.OK;
        }
        /// <summary>
        /// Serializes the settings to JSON, encrypts them to Base64 with the Hub key and sends them
        /// wrapped with the user's id. GetCurrentUserAccountsSettings reverses these steps.
        /// </summary>
        public static void SaveUserAccountSettings(Guid dataSourceId, DataSourceUserSettings userSettings)
        {
            var hubClient = GetClient(dataSourceId);
            var user = GetCurrentUserFromCache(dataSourceId);
            var stringSettings = JsonManager.SaveObjectToString(userSettings);

            var key = GetHubKey(dataSourceId);
            var encryptedSettings = stringSettings.EncryptWithKeyAsBase64String(key);

            var encryptedSettingsDto = new UserAccountsSettings
            {
                UserId = user.Id,
                Data = encryptedSettings,
            };

            hubClient.PutCurrentUserAccountsSettings(user.Id, encryptedSettingsDto);
        }

        /// <summary>
        /// After posting, both cache keys are removed because GetCurrentUserFromCache stores the
        /// user under the data source id and under the VaultId; leaving either would serve stale
        /// licenses.
        /// </summary>
        public static void SaveUserLicenses(Guid dataSourceId, IEnumerable<string> serials)
        {
            var hubClient = GetClient(dataSourceId);
            var user = GetAuthenticatedUser(dataSourceId);
            hubClient.PostUserLicenses(user.Id, serials);

            // Reload to make sure the license are updated
            usersCache.Remove(dataSourceId);
            usersCache.Remove(user.VaultId);
        }

        /// <summary>
        /// Sends the settings already held on the given user object; nothing is changed before the
        /// call.
        /// </summary>
        public static void SaveUserSettings(Guid dataSourceId, AuthenticatedUser user)
        {
            var hubClient = GetClient(dataSourceId);
            var response = hubClient.PutUserSettings(user.Id, user.Settings);
        }
        /// <summary>
        /// Stores the compact, encrypted JSON on the cached user's settings and sends the whole
        /// settings object. ConvertSharedSettingsEncryptedToSharedSetting reads it back.
        /// </summary>
        public static void SaveUserSharedSettings(Guid dataSourceId, SharedSetting[] sharedSettings)
        {
            var hubClient = GetClient(dataSourceId);
            var user = GetAuthenticatedUser(dataSourceId);
            var stringSharedSettings = JsonManager.SaveObjectToString(sharedSettings, Formatting.None);

            var key = GetHubKey(dataSourceId);
            var encrytedSharedSettings = stringSharedSettings.EncryptWithKeyAsBase64String(key);
            user.Settings.SharedSettingsEncrypted = encrytedSharedSettings;

            hubClient.PutUserSettings(user.Id, user.Settings);
        }

        /// <summary>
        /// Any Hub value outside the three known ones becomes Standard.
        /// </summary>
        private static UsageProfile ConvertHubUsageProfileToRDMUsageProfile(Hub.Clients.UsageProfile usageProfile)
        {
            switch (usageProfile)
            {
                case Hub.Clients.UsageProfile.Standard: return UsageProfile.Standard;
                case Hub.Clients.UsageProfile.Small: return UsageProfile.Small;
                case Hub.Clients.UsageProfile.Large: return UsageProfile.Large;
                default: return UsageProfile.Standard;
            }
        }

        /// <summary>
        /// Any value outside the three known ones is sent as Standard.
        /// </summary>
        private static Hub.Clients.UsageProfile ConvertRDMUsageProfileToHubUsageProfile(UsageProfile usageProfile)
        {
            switch (usageProfile)
            {
                case UsageProfile.Standard: return Hub.Clients.UsageProfile.Standard;
                case UsageProfile.Small: return Hub.Clients.UsageProfile.Small;
                case UsageProfile.Large: return Hub.Clients.UsageProfile.Large;
                default: return Hub.Clients.UsageProfile.Standard;
            }
        }

        /// <summary>
        /// A null or empty string yields an empty array without fetching the key or decrypting
        /// anything.
        /// </summary>
        private static SharedSetting[] ConvertSharedSettingsEncryptedToSharedSetting(Guid dataSourceId, string encryptedSettings)
        {
            if (string.IsNullOrEmpty(encryptedSettings))
            {
                return Array.Empty<SharedSetting>();
            }

            var key = GetHubKey(dataSourceId);

            var decryptedString = encryptedSettings.DecryptWithKeyAsUtf8String(key);
            var sharedSettings = JsonManager.LoadObjectFromString<SharedSetting[]>(decryptedString);

            return sharedSettings;
        }

        /// <summary>
        /// Maps a Hub user onto a new entity. The single Name fills FullName, FirstName and the
        /// security Name, while LastName is empty. Audit dates are converted to local time. Add,
        /// edit and delete rights are always granted here. Offline access is all or nothing:
        /// FullVaultOffline or Disable. Shared settings are decrypted only when requested,
        /// otherwise left empty.
        /// </summary>
        private static UserEntity ConvertUserToUserEntity(User userToConvert, Guid dataSourceId, bool userSharedSettingsRequired = false)
        {
            return new UserEntity()
            {
                // UserAccount
                UserAccount = new UserAccountEntity()
                {
                    ID = userToConvert.Id,
                    Email = userToConvert.Email,
                    FullName = userToConvert.Name,
                    HasPrivateVault = true,
                    CreationDate = userToConvert.Audit.CreatedDate.ToLocalTime(),
                    ModifiedDate = userToConvert.Audit.ModifiedDate.ToLocalTime(),
                },

                // UserProfile
                UserProfile = new UserProfileEntity()
                {
                    ID = userToConvert.Id,
                    CreationDate = userToConvert.Audit.CreatedDate.ToLocalTime(),
                    UserID = userToConvert.Id,
                    FirstName = userToConvert.Name,
                    LastName = string.Empty,
                    UsageProfile = ConvertHubUsageProfileToRDMUsageProfile(userToConvert.Settings.UsageProfile),
                    SharedSettingEntities = userSharedSettingsRequired ? ConvertSharedSettingsEncryptedToSharedSetting(dataSourceId, userToConvert.Settings.SharedSettingsEncrypted) : Array.Empty<SharedSetting>()

                },


                // UserSecurity

                UserSecurity = new UserSecurityEntity()
                {
                    ID = userToConvert.Id,
                    LoginEmail = userToConvert.Email,
                    Name = userToConvert.Name,
                    IsAdministrator = userToConvert.IsAdministrator,

                    CanAdd = true,
                    CanEdit = true,
                    CanDelete = true,

                    CustomSecurityEntity = new CustomSecurity()
                    {
                        OfflineMode = userToConvert.CanAccessOffline ? OfflineMode.FullVaultOffline : OfflineMode.Disable
                    },

                    Tags = new UserTags()
                    {
                        SystemTags = (int)userToConvert.Tags.SystemTags
                    }

                }
            };
        }

        /// <summary>
        /// Unless a refresh is forced, returns the cached user for the data source. Otherwise it
        /// fetches the user, replaces null ProductLicenses with an empty list so callers can
        /// enumerate it, and caches the user under both the data source id and its VaultId.
        /// </summary>
        private static AuthenticatedUser GetCurrentUserFromCache(Guid dataSourceId, bool refreshUser = false)
        {
            if (!refreshUser && usersCache.Contains(dataSourceId))
            {
                return usersCache.Get(dataSourceId);
            }

            var authenticatedUser = GetClient(dataSourceId).GetCurrentUser();
            
            authenticatedUser.ProductLicenses ??= new List<ProductLicense>();

            usersCache.Set(dataSourceId, authenticatedUser);
            usersCache.Set(authenticatedUser.VaultId, authenticatedUser);

            return authenticatedUser;
        }
        /// <summary>
        /// Fetches the history once per data source and caches it keyed by user id; ToDictionary
        /// throws if the Hub returns the same id twice.
        /// </summary>
        private static Dictionary<Guid, UserHistory> GetUserHistory(Guid dataSourceId)
        {
            if (!userHistoryCache.Contains(dataSourceId))
            {
                var history = GetClient(dataSourceId).GetUsersHistory();
                userHistoryCache.Set(dataSourceId, history.ToDictionary(u => u.Id));
            }

            return userHistoryCache.Get(dataSourceId);
        }

        /// <summary>
        /// Nothing is cached here; each call goes to the Hub client.
        /// </summary>
        private static IEnumerable<User> GetUsers(Guid dataSourceID)
        {
            return GetClient(dataSourceID).GetUsers();
        }
    }
}
