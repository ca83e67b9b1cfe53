/*
 * Manages Hub-backed data sources: it maps Hub users to local user entities, resolves vault access
 * from user and group grants, decrypts and encrypts gateways, gateway sessions and attachments
 * with the per-source hub key, and handles the connect, offline and log-off flows. The connect
 * methods register the HubClient, hub key and server version under both the data source ID and the
 * user's vault ID. That lets later GetClient and GetHubKey lookups succeed with either ID. LogOff
 * removes every cache entry under those same two IDs. Caches for the current user and user history
 * fill lazily on first access and stay filled until LogOff removes them.
 */
using Daldevel.Analytics;
using Daldevel.Analytics.Enums;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.Picky;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using RemoteDesktopManager.Business.Shared.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        #region Convert Extensions

        /// <summary>
        /// Builds all three parts of the entity from one Hub user, reusing its Id as every ID and
        /// as UserID. Name fills FullName, FirstName and the security Name, and LastName is left
        /// empty. Audit dates are converted to local time. Add, edit and delete rights are always
        /// granted here. Shared settings are decrypted only when userSharedSettingsRequired is
        /// true; otherwise an empty array is set, so the property is never null.
        /// </summary>
        private static UserEntity ConvertUserToUserEntity(User userToConvert, Guid dataSourceId, bool userSharedSettingsRequired = false)
        {
            return new UserEntity
            {
                UserAccount = new UserAccountEntity
                {
                    ID = userToConvert.Id,
                    Email = userToConvert.Email,
                    FullName = userToConvert.Name,
                    HasPrivateVault = true,
                    CreationDate = userToConvert.Audit.CreatedDate.ToLocalTime(),
                    ModifiedDate = userToConvert.Audit.ModifiedDate.ToLocalTime()
                },
                UserProfile = new UserProfileEntity
                {
                    ID = userToConvert.Id,
                    CreationDate = userToConvert.Audit.CreatedDate.ToLocalTime(),
                    UserID = userToConvert.Id,
                    FirstName = userToConvert.Name,
                    LastName = string.Empty,
                    UsageProfile = ConvertHubUsageProfileToRDMUsageProfile(userToConvert.Settings.UsageProfile),
                    SharedSettingEntities = userSharedSettingsRequired
                        ? ConvertSharedSettingsEncryptedToSharedSetting(dataSourceId, userToConvert.Settings.SharedSettingsEncrypted)
                        : Array.Empty<SharedSetting>()
                },
                UserSecurity = new UserSecurityEntity
                {
                    ID = userToConvert.Id,
                    LoginEmail = userToConvert.Email,
                    Name = userToConvert.Name,
                    IsAdministrator = userToConvert.IsAdministrator,
                    CanAdd = true,
                    CanEdit = true,
                    CanDelete = true,
                    CustomSecurityEntity = new CustomSecurity { OfflineMode = userToConvert.CanAccessOffline ? OfflineMode.Yes : OfflineMode.No },
                    Tags = new UserTags { SystemTags = (int)userToConvert.Tags.SystemTags }
                }
            };
        }
        #endregion

        #region Cache

        /// <summary>
        /// Returns the cached user unless refreshUser is true or nothing is cached under
        /// dataSourceId. A fetched user is stored under both the data source ID and the user's own
        /// vault ID, so a later lookup with either key returns the same object.
        /// </summary>
        private static AuthenticatedUser GetCurrentUserFromCache(Guid dataSourceId, bool refreshUser = false)
        {
            if (!refreshUser && usersCache.Contains((dataSourceId)))
            {
                return usersCache.Get(dataSourceId);
            }

            var user = GetClient(dataSourceId).GetCurrentUser();
            // Replaces a null license list with an empty one before caching, so readers of the
            // cached user can enumerate ProductLicenses without a null check.
            user.ProductLicenses ??= new List<ProductLicense>();
            usersCache.Set(dataSourceId, user);
            usersCache.Set(user.VaultId, user);
            return user;
        }

        /// <summary>
        /// Loads the history of all users only on the first call per data source and keys it by
        /// user Id; ToDictionary throws if the server returns the same Id twice. The result is
        /// cached only under dataSourceId, and LogOff removes it.
        /// </summary>
        private static Dictionary<Guid, UserHistory> GetUserHistory(Guid dataSourceId)
        {
            if (!userHistoryCache.Contains(dataSourceId))
            {
                var usersHistory = GetClient(dataSourceId).GetUsersHistory();
                userHistoryCache.Set(dataSourceId, usersHistory.ToDictionary(u => u.Id));
            }

            return userHistoryCache.Get(dataSourceId);
        }
        #endregion

        #region Helper

        private static IEnumerable<User> GetUsers(Guid dataSourceID)
        {
            return GetClient(dataSourceID).GetUsers();
        }

        /// <summary>
        /// Treats each permission key as a group ID, looks that group up in groups and adds every
        /// member when the grant allows viewing the vault or carries any role. Because the set
        /// ignores duplicates, a user who belongs to several qualifying groups appears once.
        /// Example: a group whose grant has ViewVault false and RoleId null adds nobody.
        /// </summary>
        private static void SetUsersFromGroupWithPermission(IDictionary<string, VaultPermissionRole> vaultOrSystemPermissions, HashSet<Guid> usersWithPermission, Dictionary<Guid, Group> groups)
        {
            // Check group permission
            foreach (var groupPermissionKeyPair in vaultOrSystemPermissions)
            {
                // FirstOrDefault on the dictionary yields a default pair when no key matches, so
                // group ends up null for an unknown ID. The IsSet check below gates use of the
                // group's UserIds.
                Group group = groups.FirstOrDefault(g => g.Key == groupPermissionKeyPair.Key.ToGuid()).Value;
                if (group.IsSet())
                {
                    var userIds = group.UserIds;
                    if (groupPermissionKeyPair.Value.ViewVault || groupPermissionKeyPair.Value.RoleId != null)
                    {
                        foreach (var userId in userIds)
                        {
                            usersWithPermission.Add(userId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same grant rule as the group variant, but each key is itself a user ID. Both
        /// helpers write into the caller's set, so calling both yields the union of direct and
        /// group-based access.
        /// </summary>
        private static void SetUsersWithPermission(IDictionary<string, VaultPermissionRole> vaultOrSystemPermissions, HashSet<Guid> usersWithPermission)
        {
            // Check user permission
            foreach (var userPermissionKeyPair in vaultOrSystemPermissions)
            {
                if (userPermissionKeyPair.Value.ViewVault || userPermissionKeyPair.Value.RoleId != null)
                {
                    usersWithPermission.Add(userPermissionKeyPair.Key.ToGuid());
                }
            }
        }
        #endregion

        #region Gateway

        /// <summary>
        /// Decrypts the gateway payload with the hub key into UTF-8 JSON and deserializes it. It
        /// then overwrites ID, Name and PublicKeyId with the server's plain fields, so those values
        /// always win over whatever the encrypted payload holds.
        /// </summary>
        public static DaldevelGateway ConvertToDaldevelGateway(Guid dataSourceID, Gateway gateway)
        {
            var hubKey = GetHubKey(dataSourceID);
            var gw = JsonManager.LoadObjectFromString<DaldevelGateway>(gateway.Data.DecryptWithKeyAsUtf8String(hubKey));
            gw.ID = gateway.Id;
            gw.Name = gateway.Metadata.Name;
            gw.PublicKeyId = gateway.Metadata.PublicKeyId;
            return gw;
        }

        /// <summary>
        /// Creates a session record with status Unknown that links the gateway, the connection's
        /// vault and the entry. The session and connection are serialized to compact JSON,
        /// encrypted with the hub key as base64, and sent with a PUT keyed by the gateway ID and
        /// rdmSession.ID.
        /// </summary>
        public static void CreateGatewaySession(Guid dataSourceID, Guid gatewayID, DaldevelGatewaySession rdmSession, Connection connection)
        {
            var key = GetHubKey(dataSourceID);
            var hubClient = GetClient(dataSourceID);
            var gatewaySession = new GatewaySession
            {
                Metadata = new GatewaySessionMetadata(),
                Audit = new Audit(),
                Id = rdmSession.ID,
            };
            gatewaySession.Metadata.GatewayId = gatewayID;
            gatewaySession.Metadata.VaultId = connection.RepositoryID.ToGuid();
            gatewaySession.Metadata.EntryId = connection.ID;
            gatewaySession.Metadata.Status = GatewaySessionStatus.Unknown;
            var sessionEncrypted = JsonManager.SaveObjectToString(rdmSession, Formatting.None);
            var connectionEncrypted = JsonManager.SaveObjectToString(connection, Formatting.None);
            gatewaySession.SessionData = sessionEncrypted.EncryptWithKeyAsBase64String(key);
            gatewaySession.ConnectionData = connectionEncrypted.EncryptWithKeyAsBase64String(key);
            hubClient.PutGatewaySession(gatewayID, gatewaySession.Id, gatewaySession);
        }

        /// <summary>
        /// Grants use at the first matching rule, checked in this order: administrator; the
        /// connection lives in the user's own vault and the gateway allows user vaults; the user is
        /// listed; the vault is listed; the user belongs to a listed group. Example: a
        /// non-administrator in group G connecting through a gateway whose GroupIds contains G
        /// passes only at the last check. If no rule matches, the result is false.
        /// </summary>
        public static bool CurrentUserCanUseGateway(Guid dataSourceID, Connection connection, Gateway gateway)
        {
            var currentUser = GetAuthenticatedUser(dataSourceID);

            if (currentUser.IsAdministrator)
            {
                return true;
            }

            if (connection.RepositoryID.ToGuid().Equals(currentUser.VaultId) && gateway.Permissions.AreUserVaultsAllowed)
            {
                return true;
            }

            if (gateway.Permissions.UserIds.Contains(currentUser.Id))
            {
                return true;
            }

            if (gateway.Permissions.VaultIds.Contains(connection.RepositoryID.ToGuid()))
            {
                return true;
            }

            if (gateway.Permissions.GroupIds.Any((groupId) => currentUser.Groups.Any((g) => g.Id == groupId)))
            {
                return true;
            }

            return false;
        }

        public static DaldevelGateway GetGateway(Guid dataSourceID, Guid gatewayID)
        {
            var gateway = GetClient(dataSourceID).GetGateway(gatewayID);
            return ConvertToDaldevelGateway(dataSourceID, gateway);
        }

        /// <summary>
        /// The private key arrives encrypted with the hub key. It is decrypted to PEM text and
        /// parsed, so a wrong hub key surfaces as a decryption or PEM parse error.
        /// </summary>
        public static PrivateKey GetGatewayPrivateKey(Guid dataSourceID, Guid gatewayID)
        {
            var gateway = GetClient(dataSourceID).GetGatewayPrivateKey(gatewayID);
            var hubKey = GetHubKey(dataSourceID);
            var key = gateway.EncryptedPrivateKey.DecryptWithKeyAsUtf8String(hubKey);
            return PrivateKey.FromPem(Pem.Parse(key));
        }

        /// <summary>
        /// Returns the server object as is, without decrypting it or overriding any fields, unlike
        /// GetGateway.
        /// </summary>
        public static Gateway GetGatewayRaw(Guid dataSourceID, Guid gatewayID)
        {
            return GetClient(dataSourceID).GetGateway(gatewayID);
        }

        /// <summary>
        /// A null server result becomes an empty list. Otherwise the Select is deferred, so each
        /// gateway is decrypted only when enumerated, and again on every new enumeration.
        /// </summary>
        public static IEnumerable<DaldevelGateway> GetGateways(Guid dataSourceID)
        {
            var gateways = GetClient(dataSourceID).GetGateways();
            if (gateways is null)
            {
                return new List<DaldevelGateway>();
            }
            return gateways.Select((g) => ConvertToDaldevelGateway(dataSourceID, g));
        }
        #endregion

        #region Attachments

        public static void DeleteAttachment(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid attachmentID)
        {
            var client = GetClient(dataSourceID);
            client.DeleteAttachment(repositoryID, connectionID, attachmentID);
        }

        /// <summary>
        /// Materializes the decrypted items into an array, so decryption runs once here instead of
        /// on each enumeration.
        /// </summary>
        public static AttachmentItem[] GetAllAttachmentsItemsFromVault(Guid dataSourceId, Guid repositoryId)
        {
            return GetAllAttachmentsFromVault(dataSourceId, repositoryId).Select((attachment) => ConvertAttachmentToAttachmentItems(dataSourceId, attachment)).ToArray();
        }

        /// <summary>
        /// Reads the two layers written by SaveAttachment. The first value of the "data-key" header
        /// holds the file's own key encrypted with the hub key. That key is decrypted first and
        /// then used to decrypt the whole body, which is buffered fully in memory before
        /// decryption.
        /// </summary>
        public static byte[] GetAttachmentContent(Guid dataSourceId, Guid repositoryId, Guid connectionId, Guid attachmentId)
        {
            var client = GetClient(dataSourceId);
            var acquisitionFileResponse = client.GetAttachmentFile(repositoryId, connectionId, attachmentId);
            var key = acquisitionFileResponse.Headers.TryGetValue("data-key", out var dataKey) ? dataKey.First() : string.Empty;
            var hubKey = GetHubKey(dataSourceId);
            var keyDecrypted = key.DecryptWithKey(hubKey);
            using var memoryStream = new MemoryStream();
            acquisitionFileResponse.Stream.CopyTo(memoryStream);
            return memoryStream.ToArray().DecryptWithKey(keyDecrypted);
        }

        public static IEnumerable<AttachmentItem> GetAttachments(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            var repoClient = GetClient(dataSourceID);
            var attachments = repoClient.GetAttachments(repositoryID, connectionID);
            // The projection is deferred, so each attachment's data is decrypted with the hub key
            // only when the sequence is enumerated.
            return attachments.Select((attachement) => ConvertAttachmentToAttachmentItems(dataSourceID, attachement));
        }

        /// <summary>
        /// Uploads one attachment, and changes the caller's attachmentItem along the way: Size,
        /// Filename and Password may be rewritten. Metadata first copies the item's title, size and
        /// filename. When no content bytes are given, an empty array is uploaded and no DataKey is
        /// set.
        /// </summary>
        public static void SaveAttachment(Guid repositoryID, AttachmentItem attachmentItem, byte[] data, byte[] hubKey,
            HubClient hubClient)
        {
            var attachment = new Attachment
            {
                Metadata = new AttachmentMetadata(),
                Id = attachmentItem.ID,
            };
            attachment.Metadata.Name = attachmentItem.Title;
            attachment.Metadata.FileSize = attachmentItem.Size;
            attachment.Metadata.Filename = attachmentItem.Filename;

            var dataSave = Array.Empty<byte>();
            // With real content, size and filename are recomputed from the bytes and reduced to a
            // bare file name. Example: Filename "C:\docs\a.pdf" with 10 bytes becomes "a.pdf" with
            // FileSize 10. A fresh random key encrypts the content, and that key, encrypted with
            // the hub key, is stored as base64 in DataKey for GetAttachmentContent.
            if (data is not null && data.Length != 0)
            {
                attachmentItem.Size = data.Length;
                attachmentItem.Filename = Path.GetFileName(attachmentItem.Filename);
                attachment.Metadata.FileSize = attachmentItem.Size;
                attachment.Metadata.Filename = attachmentItem.Filename;
                attachment.Metadata.MimeType = FileManager.GetMIMEType(attachmentItem.Filename);
                var uniqueKeyData = Managed.GenerateKey();
                var uniqueKeyDataEncrypted = Managed.EncryptWithKey(uniqueKeyData, hubKey);
                attachment.Metadata.DataKey = Convert.ToBase64String(uniqueKeyDataEncrypted);
                dataSave = Managed.EncryptWithKey(data, uniqueKeyData);
            }

            // A password that does not already pass the base64 header check is wrapped. A new key
            // is generated and stored in the metadata as plain base64, the password is encrypted
            // with it, and the item's Password is replaced by a SensitiveProperty JSON of type
            // ManagedByManager.
            if (!attachmentItem.Password.ValidateHeaderFromBase64())
            {
                var passwordKey = Managed.GenerateKey();
                attachment.Metadata.PasswordKey = Convert.ToBase64String(passwordKey);
                var passwordEncrypted = Managed.EncryptWithKeyAsBase64String(attachmentItem.Password, passwordKey);
                var sensitiveProperty = new SensitiveProperty { Data = passwordEncrypted, Type = SensitivePropertyType.ManagedByManager };
                attachmentItem.Password = JsonManager.SaveObjectToString(sensitiveProperty, Formatting.None);
            }

            // Serializes the whole item, including the wrapped password, then replaces it with its
            // hub-key-encrypted base64 form, so Data never goes out as plain JSON.
            attachment.Data = JsonManager.SaveObjectToString(attachmentItem, Formatting.None);
            attachment.Data = attachment.Data.EncryptWithKeyAsBase64String(hubKey);

            // Falls back to the attachment Id as the file name when none was given or derived, so
            // the uploaded metadata always carries a filename.
            if (string.IsNullOrEmpty(attachment.Metadata.Filename))
            {
                attachment.Metadata.Filename = attachment.Id.ToString();
            }

            hubClient.PutAttachment(repositoryID, attachmentItem.ConnectionID, attachmentItem.ID, attachment, dataSave);
        }

        /// <summary>
        /// Decrypts the item JSON with the hub key and forces its ID to the server's attachment Id,
        /// overriding any ID stored inside the payload.
        /// </summary>
        private static AttachmentItem ConvertAttachmentToAttachmentItems(Guid dataSourceId, Attachment attachment)
        {
            var decryptedData = JsonManager.LoadObjectFromString<AttachmentItem>(attachment.Data.DecryptWithKeyAsUtf8String(GetHubKey(dataSourceId)));
            decryptedData.ID = attachment.Id;
            return decryptedData;
        }

        /// <summary>
        /// An empty repository ID returns an empty array without contacting the server.
        /// </summary>
        private static Attachment[] GetAllAttachmentsFromVault(Guid dataSourceId, Guid repositoryId)
        {
            if (repositoryId == Guid.Empty)
            {
                return Array.Empty<Attachment>();
            }

            var repoClient = GetClient(dataSourceId);
            var attachmentsDictionnaryByEntryId = repoClient.GetAllAttachmentsFromVaultV3(repositoryId);
            return attachmentsDictionnaryByEntryId.ToArray();
        }
        #endregion

        #region Connection

        /// <summary>
        /// Runs the interactive sign-in in order: health check and pre-login, hub key decryption
        /// with the supplied private key, then Login. It returns false at the first step that
        /// fails. Only ApiException is caught around the first step and is passed to
        /// HandlePreLoginException. A malformed version string makes Version.Parse throw out of
        /// this method.
        /// </summary>
        public static bool Connect(HubConnectionDataSource dataSource, string privateKeyBase64Url, byte[] privateKeyBytes, bool useEncryptionService = false)
        {
            var httpClient = CreateHttpClient(dataSource);
            httpClient.Timeout = TimeSpan.FromSeconds(dataSource.HttpClientTimeoutSeconds);
            var hubClient = new HubClient(dataSource.HubHost, httpClient);
            AuthenticationResult preLoginResult;
            Version serverVersion;
            try
            {
                var healthz = hubClient.GetHealthz();
                preLoginResult = hubClient.PreLogin();
                serverVersion = Version.Parse(healthz.Version);
            }
            catch (ApiException ex)
            {
                HandlePreLoginException(ex);
                return false;
            }

            if (!DecryptHubKey(dataSource, preLoginResult, privateKeyBase64Url, privateKeyBytes, useEncryptionService))
            {
                return false;
            }

            var loginResult = hubClient.Login();
            if (loginResult.StatusCode != 200)
            {
                return false;
            }

            // Runs only after a 200 login. The encryption context is stored only when the
            // encryption service is not used. The pre-login result is kept as HubContextJson,
            // which ConnectOffline later reloads. Client and version are then registered under
            // both IDs.
            dataSource.LucidEncryptionContextJson = useEncryptionService ? string.Empty : JsonManager.SaveObjectToString(GetLucidEncryptionContext(dataSource, httpClient), Formatting.None);
            dataSource.HubContextJson = JsonManager.SaveObjectToString(preLoginResult, Formatting.None);
            dataSource.UserVaultId = preLoginResult.AuthenticatedUser.VaultId;

            SetClient(dataSource.ID, hubClient);
            SetClient(dataSource.UserVaultId, hubClient);
            SetVersion(dataSource.ID, serverVersion);
            SetVersion(dataSource.UserVaultId, serverVersion);

            return true;
        }

        /// <summary>
        /// Reconnects without user input. It returns true at once when a hub key and client already
        /// exist for the source, and false when there is no device key or no web-authenticated
        /// user.
        /// </summary>
        public static bool ConnectFromDeviceKey(HubConnectionDataSource dataSource)
        {
            if (dataSource is null)
            {
                return false;
            }

            if (GetHubKey(dataSource.ID) is not null && HasClient(dataSource.ID))
            {
                return true;
            }

            if (OptionManager.OptionSensitive.DeviceKey is null || dataSource.WebAuthentication.User is null)
            {
                return false;
            }

            var encryptionServiceKeyReCreated = false;
            var httpClient = CreateHttpClient(dataSource);
            httpClient.Timeout = TimeSpan.FromSeconds(dataSource.HttpClientTimeoutSeconds);
            var hubClient = new HubClient(dataSource.HubHost, httpClient);
            var serverVersion = new Version();
            EncryptionContext encryptionContext = null;

            // A failure here is only logged. The context stays null and the server version keeps
            // its 0.0 default, so the stored encryption service key can still be tried below.
            try
            {
                encryptionContext = GetLucidEncryptionContext(dataSource, httpClient);
                serverVersion = Version.Parse(hubClient.GetVersion());
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }

            var encryptionServiceKey = OptionManager.OptionSensitive.GetEncryptionServiceKey(dataSource.IDString,
                dataSource.WebAuthentication.User.UserId);

            // Without a server context, the locally stored encryption service key is the only
            // option. If that key is missing too, sign-in stops here.
            if (encryptionContext is null)
            {
                if (string.IsNullOrEmpty(encryptionServiceKey))
                {
                    return false;
                }

                encryptionContext = new EncryptionContext();
            }

            // When the context lacks a device-encrypted private key, the stored service key fills
            // it and the context is marked as recreated. A recreated context is then saved as an
            // empty string rather than persisted.
            if (string.IsNullOrEmpty(encryptionContext.DeviceEncryptedPrivateKey))
            {
                encryptionContext.DeviceEncryptedPrivateKey = encryptionServiceKey;
                encryptionServiceKeyReCreated = true;
            }

            AuthenticationResult preLoginResult;

            // Unlike Connect, a pre-login API failure here returns false without calling
            // HandlePreLoginException.
            try
            {
                preLoginResult = hubClient.PreLogin();
            }
            catch (ApiException)
            {
                return false;
            }

            if (!DecryptHubKeyViaDeviceKey(dataSource, preLoginResult, encryptionContext, encryptionServiceKeyReCreated))
            {
                return false;
            }

            var loginResult = hubClient.Login();
            if (loginResult.StatusCode != 200)
            {
                return false;
            }

            dataSource.LucidEncryptionContextJson =
                encryptionServiceKeyReCreated
                    ? string.Empty
                    : JsonManager.SaveObjectToString(encryptionContext, Formatting.None);

            dataSource.HubContextJson = JsonManager.SaveObjectToString(preLoginResult, Formatting.None);
            dataSource.UserVaultId = preLoginResult.AuthenticatedUser.VaultId;

            SetClient(dataSource.ID, hubClient);
            SetClient(dataSource.UserVaultId, hubClient);
            SetVersion(dataSource.ID, serverVersion);
            SetVersion(dataSource.UserVaultId, serverVersion);

            return true;
        }

        /// <summary>
        /// Works fully offline from state saved by an earlier connection. An existing hub key
        /// returns true, and a missing HubContextJson returns false. The stored pre-login result
        /// supplies the user Id used to look up the encryption service key.
        /// </summary>
        public static bool ConnectOffline(HubConnectionDataSource sharedDataSource)
        {
            if (sharedDataSource == null)
            {
                return false;
            }

            if (GetHubKey(sharedDataSource.ID) is not null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(sharedDataSource.HubContextJson))
            {
                return false;
            }

            var preLoginResult = JsonManager.LoadObjectFromString<AuthenticationResult>(sharedDataSource.HubContextJson);

            var encryptionServiceKey = OptionManager.OptionSensitive.GetEncryptionServiceKey(sharedDataSource.IDString, preLoginResult.AuthenticatedUser.Id.ToString());

            // At least one key source is needed: the persisted encryption context or the stored
            // encryption service key. With neither, decryption cannot succeed, so the method
            // returns false before deserializing anything.
            if (string.IsNullOrEmpty(sharedDataSource.LucidEncryptionContextJson) &&
                string.IsNullOrEmpty(encryptionServiceKey))
            {
                return false;
            }

            // A null deserialization result is replaced by an empty context. The service key then
            // becomes its device key, under the same recreated rule as ConnectFromDeviceKey.
            var encryptionContext = JsonManager.LoadObjectFromString<EncryptionContext>(sharedDataSource.LucidEncryptionContextJson) ?? new EncryptionContext();
            var encryptionServiceKeyReCreated = false;

            if (string.IsNullOrEmpty(encryptionContext.DeviceEncryptedPrivateKey))
            {
                encryptionContext.DeviceEncryptedPrivateKey = encryptionServiceKey;
                encryptionServiceKeyReCreated = true;
            }

            return DecryptHubKeyViaDeviceKey(sharedDataSource, preLoginResult, encryptionContext, encryptionServiceKeyReCreated);
        }

        /// <summary>
        /// The private vault source cannot derive a key by itself. It reports connected only when a
        /// hub key is already registered under its ID, for example by the shared source's
        /// connection.
        /// </summary>
        public static bool ConnectOffline(HubPrivateConnectionDataSource userDataSource)
        {
            if (userDataSource == null)
            {
                return false;
            }

            return GetHubKey(userDataSource.ID) is not null;
        }

        /// <summary>
        /// Signs in with an application key sent as the "AppUser" authorization scheme on a
        /// dedicated HttpClient, with the platform header set to 2 and the product user agent.
        /// Pre-login and the version call are not wrapped, so their exceptions propagate to the
        /// caller.
        /// </summary>
        public static bool ConnectWithApplicationPassword(HubConnectionDataSource dataSource, string applicationKey, byte[] privateKeyBytes)
        {
            var httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(dataSource.HttpClientTimeoutSeconds),
                DefaultRequestHeaders = { Authorization = new AuthenticationHeaderValue("AppUser", applicationKey) }
            };

            httpClient.DefaultRequestHeaders.Add("hub-platform", 2.ToString());
            httpClient.DefaultRequestHeaders.UserAgent.Clear();
            httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(StaticResources.RDM, ApplicationManager.Version));
            var hubClient = new HubClient(dataSource.HubHost, httpClient);
            var preLoginResult = hubClient.PreLogin();
            var versionResult = hubClient.GetVersion();

            // Rejects a missing user, a missing encrypted hub key or a disabled account before any
            // decryption is attempted.
            if (preLoginResult?.AuthenticatedUser == null || preLoginResult.EncryptedHubKey == null || preLoginResult.AuthenticatedUser.IsEnabled == false)
            {
                return false;
            }

            byte[] decryptHubKey;
            try
            {
                // The hub key is decrypted directly with the supplied private key bytes. Any
                // exception, or a null result, makes the method return false without registering
                // anything.
                decryptHubKey = Managed.Decrypt(preLoginResult.EncryptedHubKey.DecodeFromBase64(), privateKeyBytes);
            }
            catch
            {
                return false;
            }

            if (decryptHubKey == null)
            {
                return false;
            }

            var serverVersion = Version.Parse(versionResult);

            dataSource.UserVaultId = preLoginResult.AuthenticatedUser.VaultId;
            // Clients, keys and versions are registered before Login and are removed again when
            // Login fails.
            SetClient(dataSource.ID, hubClient);
            SetClient(dataSource.UserVaultId, hubClient);
            SetHubKey(dataSource.ID, decryptHubKey);
            SetHubKey(dataSource.UserVaultId, decryptHubKey);
            SetVersion(dataSource.ID, serverVersion);
            SetVersion(dataSource.UserVaultId, serverVersion);
            using var loginResult = hubClient.Login();
            var loggedIn = loginResult.StatusCode == 200;
            if (!loggedIn)
            {
                hubClients.Remove(dataSource.ID);
                hubClients.Remove(dataSource.UserVaultId);
                hubKeys.Remove(dataSource.ID);
                hubKeys.Remove(dataSource.UserVaultId);
                hubVersions.Remove(dataSource.ID);
                hubVersions.Remove(dataSource.UserVaultId);
            }

            return loggedIn;
        }

        /// <summary>
        /// Clears all per-source state under both the data source ID and the user vault ID. It
        /// calls Clear on the key and vault caches and Remove on the others. It then turns off auto
        /// refresh on the data source currently held by ConnectionManager, which is not looked up
        /// from dataSourceId.
        /// </summary>
        public static void LogOff(Guid dataSourceId, Guid userVaultId)
        {
            hubKeys.Remove(dataSourceId);
            hubKeys.Remove(userVaultId);

            passwordKeys.Clear(dataSourceId);
            passwordKeys.Clear(userVaultId);

            sensitiveKeys.Clear(dataSourceId);
            sensitiveKeys.Clear(userVaultId);

            vaultsCache.Clear(dataSourceId);
            vaultsCache.Clear(userVaultId);

            userConnectionOverrideCache.Remove(dataSourceId);
            userConnectionOverrideCache.Remove(userVaultId);

            userHistoryCache.Remove(dataSourceId);
            userHistoryCache.Remove(userVaultId);

            groupsCache.Remove(dataSourceId);
            groupsCache.Remove(userVaultId);

            usersCache.Remove(dataSourceId);
            usersCache.Remove(userVaultId);

            transactionStatesCache.Remove(dataSourceId);
            transactionStatesCache.Remove(userVaultId);

            hubClients.Remove(dataSourceId);
            hubClients.Remove(userVaultId);

            hubVersions.Remove(dataSourceId);
            hubVersions.Remove(userVaultId);

            ConnectionManager.DataSource.DisableAutoRefresh = true;
        }

        /// <summary>
        /// Set replaces any client already registered under the same ID, so a reconnect overwrites
        /// the previous client.
        /// </summary>
        private static void SetClient(Guid dataSourceId, HubClient hubClient)
        {
            hubClients.Set(dataSourceId, hubClient);
        }
        #endregion

        /// <summary>
        /// Group entries are never recorded. For other types, the connection is converted to an
        /// entry with the final argument true, stamped with the local current time, and stored in
        /// that user's recent entries on the server.
        /// </summary>
        public static void AddRecentlyUsed(Guid dataSourceID, Guid repositoryID, Guid userID, Connection connection)
        {
            if (connection.ConnectionType == ConnectionType.Group)
            {
                return;
            }
            var entry = ConvertConnectionToEntry(dataSourceID, repositoryID, connection, true);
            var recentEntry = new RecentEntry
            {
                EntryId = connection.ID,
                VaultId = repositoryID,
                Entry = entry,
                Date = DateTime.Now
            };
            GetClient(dataSourceID).PutUserRecentEntries(userID, recentEntry);
        }
    }
}
