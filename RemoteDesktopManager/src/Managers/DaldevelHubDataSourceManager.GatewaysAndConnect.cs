/*
 * Reads and writes gateway, attachment and entry records on a hub server, and opens or closes the
 * per-data-source hub session that those operations rely on. Each operation looks up the cached
 * HubClient with GetClient and, when it handles encrypted payloads, the cached hub key with
 * GetHubKey, both keyed by data source ID. One of the connect methods must therefore run first.
 * The online connect paths store the client and version under both the data source ID and the
 * user's vault ID, so lookups by either ID reach the same session. LogOff removes those entries
 * and the per-ID caches under both IDs.
 */
using Daldevel.Analytics;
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
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// Adds to usersWithPermission every member of each group whose permission entry grants
        /// ViewVault or carries a RoleId. Dictionary keys are group IDs as strings, converted with
        /// ToGuid. Keys with no matching group are ignored. Because the target is a HashSet, a user
        /// who belongs to several qualifying groups is added only once.
        /// </summary>
        private static void SetUsersFromGroupWithPermission(IDictionary<string, VaultPermissionRole> vaultOrSystemPermissions, HashSet<Guid> usersWithPermission, Dictionary<Guid, Group> groups)
        {
            foreach (var groupPermissionKeyPair in vaultOrSystemPermissions)
            {
                // FirstOrDefault on a dictionary yields a default KeyValuePair when nothing
                // matches, and its Value is then null, which the next check filters out.
                var group = groups.FirstOrDefault(g => g.Key == groupPermissionKeyPair.Key.ToGuid()).Value;
                if (group != null)
                {
                    var usersInGroup = group.UserIds;
                    // An entry with neither view rights nor a role gives no access, so that
                    // group's members are skipped.
                    if (!groupPermissionKeyPair.Value.ViewVault && groupPermissionKeyPair.Value.RoleId == null)
                        continue;

                    foreach (var userId in usersInGroup)
                        usersWithPermission.Add(userId);
                }
            }
        }

        /// <summary>
        /// Same rule as SetUsersFromGroupWithPermission, but here each key is a user ID, so it is
        /// added directly without resolving group membership.
        /// </summary>
        private static void SetUsersWithPermission(IDictionary<string, VaultPermissionRole> vaultOrSystemPermissions, HashSet<Guid> usersWithPermission)
        {
            foreach (var user in vaultOrSystemPermissions)
            {
                if (!user.Value.ViewVault && user.Value.RoleId == null)
                    continue;

                usersWithPermission.Add(user.Key.ToGuid());
            }
        }

        #region convert

        /// <summary>
        /// Decrypt the gateway data and build a gateway from it
        /// </summary>
        /// <param name="gateway"></param>
        public static DaldevelGateway ConvertToDaldevelGateway(Guid dataSourceID, Hub.Clients.Gateway gateway)
        {
            // The gateway's Data is JSON encrypted with this data source's hub key. It is
            // decrypted to UTF-8 text and deserialized before the plain server fields are copied
            // in.
            var dataKey = GetHubKey(dataSourceID);
            var decryptedData = gateway.Data.DecryptWithKeyAsUtf8String(dataKey);
            var gatewayFromData = JsonManager.LoadObjectFromString<DaldevelGateway>(decryptedData);
            // Id, Name and PublicKeyId come from the server record's unencrypted fields and
            // overwrite whatever the decrypted JSON held for them.
            gatewayFromData.ID = gateway.Id;
            gatewayFromData.Name = gateway.Metadata.Name;
            gatewayFromData.PublicKeyId = gateway.Metadata.PublicKeyId;

            return gatewayFromData;
        }

        public static void CreateGatewaySession(Guid dataSourceID, Guid gatewayID, DaldevelGatewaySession rdmSession, Connection connection)
        {
            // Builds a session record in two parts and puts it on the server under gatewayID and
            // the caller's session ID. The Metadata part stays readable and holds the gateway,
            // vault, entry and ACTIVE status. The other part holds the full session and
            // connection, serialized to JSON and encrypted with the hub key.
            var dataKey = GetHubKey(dataSourceID);

            var client = GetClient(dataSourceID);

            // Metadata must be created here because the assignments below write into it directly.
            var session = new GatewaySession
            {
                Metadata = new GatewaySessionMetadata(),
                Audit = new Audit()
            };
            session.Id = rdmSession.ID;
            session.Metadata.GatewayId = gatewayID;
            session.Metadata.VaultId = connection.RepositoryID.ToGuid();
            session.Metadata.EntryId = connection.ID;
            session.Metadata.Status = GatewaySessionStatus.ACTIVE;

            var sessionString = JsonManager.SaveObjectToString(rdmSession);
            var connectionString = JsonManager.SaveObjectToString(connection);
            // Both blobs use the same hub key as gateway Data, so anyone holding that key for this
            // data source can decrypt them.
            session.SessionData = sessionString.EncryptWithKeyAsBase64String(dataKey);
            session.ConnectionData = connectionString.EncryptWithKeyAsBase64String(dataKey);

            client.PutGatewaySession(gatewayID, session.Id, session);
        }

        /// <summary>
        /// Check if the current user can use the gateway
        /// </summary>
        /// <param name="dataSourceID"></param>
        /// <param name="connection"></param>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static bool CurrentUserCanUseGateway(Guid dataSourceID, Connection connection, Hub.Clients.Gateway gateway)
        {
            // The checks run in order and the first match grants access. They are: administrator,
            // then the user's own vault when AreUserVaultsAllowed is set, then an explicit user
            // ID, then the entry's vault ID, then any shared group. For example, a non-admin in
            // group G whose entry sits in a shared vault is allowed only if G appears in GroupIds
            // or the vault appears in VaultIds.
            var user = GetAuthenticatedUser(dataSourceID, false);
            if (user.IsAdministrator)
                return true;

            var permissions = gateway.Permissions;

            // The user's personal vault counts only when the gateway permits user vaults, even if
            // the entry is in that vault.
            if (connection.RepositoryID.ToGuid() == user.VaultId && permissions.AreUserVaultsAllowed)
                return true;

            if (permissions.UserIds.Contains(user.Id))
                return true;

            if (permissions.VaultIds.Contains(connection.RepositoryID.ToGuid()))
                return true;

            // Compares every gateway group ID against every group of the authenticated user. One
            // common group is enough.
            if (permissions.GroupIds.Any(groupId => user.Groups.Any(g => g.Id == groupId)))
                return true;

            return false;
        }

        public static DaldevelGateway GetGateway(Guid dataSourceID, Guid gatewayID)
        {
            // Fetches the server record and decrypts it through ConvertToDaldevelGateway, so a hub
            // key must already be cached for this data source.
            var client = GetClient(dataSourceID);

            var gateway = client.GetGateway(gatewayID);

            return ConvertToDaldevelGateway(dataSourceID, gateway);
        }

        public static PrivateKey GetGatewayPrivateKey(Guid dataSourceID, Guid gatewayID)
        {
            // The private key arrives encrypted with the hub key. Decrypting it gives PEM text,
            // which is parsed and then turned into a PrivateKey object.
            var client = GetClient(dataSourceID);

            var privateKey = client.GetGatewayPrivateKey(gatewayID);

            var dataKey = GetHubKey(dataSourceID);

            return PrivateKey.FromPem(Pem.Parse(privateKey.EncryptedPrivateKey.DecryptWithKeyAsUtf8String(dataKey)));
        }

        public static Hub.Clients.Gateway GetGatewayRaw(Guid dataSourceID, Guid gatewayID)
        {
            // Returns the server record undecrypted, keeping Permissions and Metadata as sent.
            // CurrentUserCanUseGateway takes a record of this type.
            var client = GetClient(dataSourceID);

            var gateway = client.GetGateway(gatewayID);

            return gateway;
        }

        public static IEnumerable<DaldevelGateway> GetGateways(Guid dataSourceID)
        {
            var client = GetClient(dataSourceID);

            var gateways = client.GetGateways();
            // A null list from the server becomes an empty list rather than an error.
            if (gateways == null)
                return new List<DaldevelGateway>();
            // Select is lazy, so each gateway is decrypted only when the result is enumerated, and
            // again on each new enumeration.
            return gateways.Select(g => ConvertToDaldevelGateway(dataSourceID, g));
        }

        #endregion convert
        #region attachments
        /// <param name="dataSourceID"></param>
        /// <param name="repositoryID"></param>
        /// <param name="connectionID"></param>
        /// <param name="attachmentID"></param>
        public static void DeleteAttachment(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid attachmentID)
        {
            // Removes the attachment on the server by vault, entry and attachment ID. Nothing is
            // decrypted and no local cache is touched here.
            HubClient client = GetClient(dataSourceID);
            client.DeleteAttachment(repositoryID, connectionID, attachmentID);
        }

        public static AttachmentItem[] GetAllAttachmentsItemsFromVault(Guid dataSourceId, Guid repositoryId)
        {
            // ToArray forces every attachment to be decrypted now, inside this call.
            var attachmentList = GetAllAttachmentsFromVault(dataSourceId, repositoryId);
            return attachmentList.Select(a => ConvertAttachmentToAttachmentItems(dataSourceId, a)).ToArray();
        }

        /// <summary>
        /// Get the content of the attachment
        /// </summary>
        /// <param name="dataSourceId"></param>
        /// <param name="repositoryId"></param>
        /// <param name="connectionId"></param>
        /// <param name="attachmentId"></param>
        /// <returns></returns>
        public static byte[] GetAttachmentContent(Guid dataSourceId, Guid repositoryId, Guid connectionId, Guid attachmentId)
        {
            // Content uses two layers of encryption. The file body is encrypted with a
            // per-attachment data key, and that key comes back in the "data-key" response header
            // encrypted with the hub key. This mirrors how SaveAttachment writes Metadata.DataKey.
            HubClient client = GetClient(dataSourceId);

            var fileResponse = client.GetAttachmentFile(repositoryId, connectionId, attachmentId);
            IEnumerable<string> dataKey;
            // When the header is absent, an empty string is passed on for decryption instead.
            var encryptedDataKey = fileResponse.Headers.TryGetValue("data-key", out dataKey) ? dataKey.First() : string.Empty;
            var decryptedDataKey = encryptedDataKey.DecryptWithKey(GetHubKey(dataSourceId));

            using (var memoryStream = new MemoryStream())
            {
                // The whole body is buffered in memory before decryption, because the decrypt
                // works on a complete byte array.
                fileResponse.Stream.CopyTo(memoryStream);

                return memoryStream.ToArray().DecryptWithKey(decryptedDataKey);
            }
        }

        public static IEnumerable<AttachmentItem> GetAttachments(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            // Like GetGateways, the conversion is deferred until the caller enumerates.
            var listAttachment = GetClient(dataSourceID).GetAttachments(repositoryID, connectionID);
            return listAttachment.Select(attachement => ConvertAttachmentToAttachmentItems(dataSourceID, attachement));
        }

        public static void SaveAttachment(Guid repositoryID, AttachmentItem attachmentItem, byte[] data, byte[] hubKey, HubClient hubClient)
        {
            // Metadata starts from the item's own title, size and filename. These values remain
            // when no content is supplied.
            var hubAttachment = new Attachment()
            {
                Metadata = new AttachmentMetadata()
            };
            hubAttachment.Id = attachmentItem.ID;
            hubAttachment.Metadata.Name = attachmentItem.Title;
            hubAttachment.Metadata.FileSize = attachmentItem.Size;
            hubAttachment.Metadata.Filename = attachmentItem.Filename;

            var encryptedData = Array.Empty<byte>();
            // With null or empty data, encryptedData stays an empty array, no DataKey is written,
            // and the item's existing size and filename are kept.
            if (data != null && data.Length > 0)
            {
                // Mutates the caller's AttachmentItem. Size becomes the real byte count and
                // Filename loses any directory part, so the caller sees these changes after the
                // call.
                attachmentItem.Size = data.Length;
                attachmentItem.Filename = Path.GetFileName(attachmentItem.Filename);

                hubAttachment.Metadata.FileSize = attachmentItem.Size;
                hubAttachment.Metadata.Filename = attachmentItem.Filename;
                hubAttachment.Metadata.MimeType = FileManager.GetMIMEType(attachmentItem.Filename);

                // A fresh random 32-byte key is made for each save. Its hub-key-encrypted form is
                // stored Base64 in Metadata.DataKey, which GetAttachmentContent later reads back
                // from the data-key header.
                var dataKey = Managed.GenerateKey(32);
                var encryptedDataKey = dataKey.EncryptWithKey(hubKey);
                hubAttachment.Metadata.DataKey = Convert.ToBase64String(encryptedDataKey);

                encryptedData = data.EncryptWithKey(dataKey);
            }

            // Wraps the password only when its Base64 header does not already mark it as
            // ciphertext. The item's Password is replaced by JSON of a SensitiveProperty holding
            // the text encrypted with a new 32-byte key, and that key is kept Base64 in
            // Metadata.PasswordKey.
            if (!attachmentItem.Password.ValidateHeaderFromBase64(DataType.Ciphertext))
            {
                var passwordKey = Managed.GenerateKey(32);
                hubAttachment.Metadata.PasswordKey = Convert.ToBase64String(passwordKey);
                var encryptedPassword = attachmentItem.Password.EncryptWithKeyAsBase64String(passwordKey);
                var sensitiveProperty = new SensitiveProperty { Data = encryptedPassword, Type = SensitivePropertyType.Password };
                attachmentItem.Password = JsonManager.SaveObjectToString(sensitiveProperty);
            }

            // The item is serialized after the mutations above, so the stored JSON carries the
            // corrected size, filename and wrapped password. The JSON is then encrypted with the
            // hub key.
            hubAttachment.Data = JsonManager.SaveObjectToString(attachmentItem);
            hubAttachment.Data = hubAttachment.Data.EncryptWithKeyAsBase64String(hubKey);

            // The server record always gets a filename. When none is known, the attachment ID as a
            // string is used.
            if (string.IsNullOrEmpty(hubAttachment.Metadata.Filename))
            {
                hubAttachment.Metadata.Filename = hubAttachment.Id.ToString();
            }

            hubClient.PutAttachment(repositoryID, attachmentItem.ConnectionID, attachmentItem.ID, hubAttachment, encryptedData);
        }

        #endregion attachments

        #region connection
        private static AttachmentItem ConvertAttachmentToAttachmentItems(Guid dataSourceId, Attachment attachment)
        {
            // Reverses the Data step of SaveAttachment: decrypts with the hub key, then
            // deserializes. The item's ID is then taken from the server record.
            var attachmentItem = JsonManager.LoadObjectFromString<AttachmentItem>(attachment.Data.DecryptWithKeyAsUtf8String(GetHubKey(dataSourceId)));
            attachmentItem.ID = attachment.Id;

            return attachmentItem;
        }

        private static Attachment[] GetAllAttachmentsFromVault(Guid dataSourceId, Guid repositoryId)
        {
            // An empty vault ID returns an empty array without contacting the server.
            if (repositoryId == Guid.Empty)
                return Array.Empty<Attachment>();

            var client = GetClient(dataSourceId);
            // Chooses the endpoint by whether the server supports this call since version 2024.3.
            // Otherwise the obsolete endpoint is used.
            if (!IsSupportedByServerSince(dataSourceId, new Version(2024, 3)))
                return client.GetAllAttachmentsFromVaultObsolete(repositoryId).ToArray();
            else
                return client.GetAllAttachmentsFromVault(repositoryId).ToArray();
        }
        #endregion connection

        #region HUB
        public static bool Connect(HubConnectionDataSource dataSource, string privateKeyBase64Url, byte[] privateKeyBytes, bool useEncryptionService = false)
        {
            // Steps run in order: health check and PreLogin, then decrypting the hub key with the
            // private key, then Login, then saving context and caching. Any failure returns false
            // before the client and version are cached.
            var httpClient = CreateHttpClient(dataSource);
            httpClient.Timeout = TimeSpan.FromSeconds(dataSource.HttpClientTimeoutSeconds);
            var hubClient = new HubClient(dataSource.HubHost, httpClient);

            AuthenticationResult authenticationResult;
            Version version;
            try
            {
                var healtz = hubClient.GetHealthz();
                authenticationResult = hubClient.PreLogin();
                // Version.Parse throws on a malformed version string. That exception is not an
                // ApiException, so it propagates to the caller.
                version = Version.Parse(healtz.Version);
            }
            catch (ApiException ex)
            {
                HandlePreLoginException(ex);
                return false;
            }

            if (!DecryptHubKey(dataSource, authenticationResult, privateKeyBase64Url, privateKeyBytes, useEncryptionService))
            {
                return false;
            }

            // Only HTTP 200 counts as a successful login.
            var logInResponse = hubClient.Login();
            if (logInResponse.StatusCode != (int)HttpStatusCode.OK)
            {
                return false;
            }

            // With the encryption service, the stored Lucid context is cleared. Otherwise it is
            // fetched over the same HttpClient after login and saved, along with the
            // authentication result, for later offline use by ConnectOffline.
            dataSource.LucidEncryptionContextJson = useEncryptionService ? string.Empty : JsonManager.SaveObjectToString(GetLucidEncryptionContext(dataSource, httpClient));
            dataSource.HubContextJson = JsonManager.SaveObjectToString(authenticationResult);
            dataSource.UserVaultId = authenticationResult.AuthenticatedUser.VaultId;

            // The client and version are stored under both IDs, so calls that pass the user's
            // vault ID in place of the data source ID resolve to this session.
            SetClient(dataSource.ID, hubClient);
            SetClient(dataSource.UserVaultId, hubClient);
            SetVersion(dataSource.ID, version);
            SetVersion(dataSource.UserVaultId, version);

            return true;
        }

        /// <summary>
        /// Connect to the specified server using the encryption key stored in the device key registry to decrypt the HubKey
        /// </summary>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public static bool ConnectFromDeviceKey(HubConnectionDataSource dataSource)
        {
            // Returns true without any network call when both a hub key and a client are already
            // cached for this ID. It needs a device key and a signed-in web user; otherwise it
            // fails immediately.
            if (dataSource == null)
                return false;
            if (GetHubKey(dataSource.ID) != null && HasClient(dataSource.ID))
                return true;

            if (OptionManager.OptionSensitive.DeviceKey == null || dataSource.WebAuthentication.User == null)
                return false;

            var needsUpdate = false;
            var httpClient = CreateHttpClient(dataSource);
            httpClient.Timeout = TimeSpan.FromSeconds(dataSource.HttpClientTimeoutSeconds);
            var hubClient = new HubClient(dataSource.HubHost, httpClient);

            // Stays at 0.0 if fetching the version fails below, and that value is what gets
            // cached.
            var version = new Version();
            EncryptionContext encryptionContext = null;
            try
            {
                encryptionContext = GetLucidEncryptionContext(dataSource, httpClient);
                version = Version.Parse(hubClient.GetVersion());
            }
            catch (Exception e)
            {
                // Failures while fetching the context or version are only logged, so the
                // connection can continue with the locally stored encrypted key instead.
                LogManager.LogError(e);
            }

            // The fallback private key is read from the option store, keyed by data source ID
            // string and the web user's ID.
            var encryptedPrivateKeyByOptionSensitive = OptionManager.OptionSensitive.GetEncryptionServiceKey(dataSource.IDString, dataSource.WebAuthentication.User.UserId);
            if (encryptionContext == null)
            {
                if (string.IsNullOrEmpty(encryptedPrivateKeyByOptionSensitive))
                    return false;
                encryptionContext = new EncryptionContext();
            }

            // When the server context lacks a device-encrypted key, the local one is used and
            // needsUpdate is set. needsUpdate is passed to the decrypt step and also decides what
            // is saved below.
            if (string.IsNullOrEmpty(encryptionContext.DeviceEncryptedPrivateKey))
            {
                encryptionContext.DeviceEncryptedPrivateKey = encryptedPrivateKeyByOptionSensitive;
                needsUpdate = true;
            }

            AuthenticationResult authenticationResult;
            try
            {
                authenticationResult = hubClient.PreLogin();
            }
            catch (ApiException)
            {
                return false;
            }

            if (!DecryptHubKeyViaDeviceKey(dataSource, authenticationResult, encryptionContext, needsUpdate))
            {
                return false;
            }

            var logInResponse = hubClient.Login();

            if (logInResponse.StatusCode != (int)HttpStatusCode.OK)
            {
                return false;
            }

            // When the key came from the option store, an empty context is saved, leaving
            // ConnectOffline to take the key from the option store again. Otherwise the server
            // context is saved.
            dataSource.LucidEncryptionContextJson = needsUpdate ? string.Empty : JsonManager.SaveObjectToString(encryptionContext);
            dataSource.HubContextJson = JsonManager.SaveObjectToString(authenticationResult);
            dataSource.UserVaultId = authenticationResult.AuthenticatedUser.VaultId;

            SetClient(dataSource.ID, hubClient);
            SetClient(dataSource.UserVaultId, hubClient);
            SetVersion(dataSource.ID, version);
            SetVersion(dataSource.UserVaultId, version);

            return true;
        }

        /// <summary>
        /// Works without the network. It rebuilds the authentication result and encryption context
        /// saved by an earlier online connect and only decrypts the hub key. No client or version
        /// is stored here.
        /// </summary>
        public static bool ConnectOffline(HubConnectionDataSource sharedDataSource)
        {
            if (sharedDataSource == null)
                return false;

            // An already cached hub key counts as connected, whatever is saved on the data source.
            if (GetHubKey(sharedDataSource.ID) != null)
                return true;

            // Without a saved authentication result from a prior online connect, there is nothing
            // to decrypt with.
            if (string.IsNullOrEmpty(sharedDataSource.HubContextJson))
                return false;

            var authenticationResult = JsonManager.LoadObjectFromString<AuthenticationResult>(sharedDataSource.HubContextJson);
            // The user ID comes from the saved authentication result, whereas ConnectFromDeviceKey
            // uses the web authentication user's ID.
            var encryptedPrivateKeyByOptionSensitive = OptionManager.OptionSensitive.GetEncryptionServiceKey(sharedDataSource.IDString, authenticationResult.AuthenticatedUser.Id.ToString());

            // Fails when neither a saved context nor a locally stored key exists.
            if (string.IsNullOrEmpty(sharedDataSource.LucidEncryptionContextJson) && string.IsNullOrEmpty(encryptedPrivateKeyByOptionSensitive))
                return false;

            // A null deserialization result is replaced by an empty context, so the key from the
            // option store can fill it.
            var encryptionContext = JsonManager.LoadObjectFromString<EncryptionContext>(sharedDataSource.LucidEncryptionContextJson) ?? new EncryptionContext();
            var needsUpdate = false;
            if (string.IsNullOrEmpty(encryptionContext.DeviceEncryptedPrivateKey))
            {
                encryptionContext.DeviceEncryptedPrivateKey = encryptedPrivateKeyByOptionSensitive;
                needsUpdate = true;
            }

            return DecryptHubKeyViaDeviceKey(sharedDataSource, authenticationResult, encryptionContext, needsUpdate);
        }

        public static bool ConnectOffline(HubPrivateConnectionDataSource userDataSource)
        {
            if (userDataSource == null)
                return false;
            // A private data source connects offline only if its hub key is already cached. No
            // decryption is attempted.
            return GetHubKey(userDataSource.ID) != null;
        }

        public static bool ConnectWithApplicationPassword(HubConnectionDataSource dataSource, string applicationKey, byte[] privateKeyBytes)
        {
            // This method builds its own HttpClient with an "AppUser" authorization header
            // carrying the application key. It sends the WINDOWS platform value as an integer and
            // replaces the User-Agent with the product name and version.
            var httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(dataSource.HttpClientTimeoutSeconds),
                DefaultRequestHeaders =
                {
                    Authorization = new AuthenticationHeaderValue("AppUser", applicationKey)
                }
            };
            httpClient.DefaultRequestHeaders.Add("hub-platform", ((int)Daldevel.Hub.Clients.Platform.WINDOWS).ToString());
            httpClient.DefaultRequestHeaders.UserAgent.Clear();
            httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(StaticResources.RDM, ApplicationManager.Version));

            var hubClient = new HubClient(dataSource.HubHost, httpClient);
            // Unlike Connect, PreLogin and GetVersion are not wrapped in a try, so their
            // exceptions reach the caller.
            var authenticationResult = hubClient.PreLogin();
            var version = hubClient.GetVersion();
            // Rejects a missing user, a missing encrypted hub key, or a disabled account before
            // any decryption.
            if (authenticationResult?.AuthenticatedUser == null || authenticationResult.EncryptedHubKey == null || !authenticationResult.AuthenticatedUser.IsEnabled)
            {
                return false;
            }

            byte[] decryptedHubKey;
            try
            {
                // The hub key is decrypted directly with the private key bytes. Any exception
                // during decoding or decryption is turned into false.
                decryptedHubKey = Managed.Decrypt(authenticationResult.EncryptedHubKey.DecodeFromBase64(), privateKeyBytes);
            }
            catch
            {
                return false;
            }

            if (decryptedHubKey == null)
            {
                return false;
            }

            var serverVersion = Version.Parse(version);

            // The login response is disposed once its status has been read. Anything other than
            // 200 fails.
            using (var logInResponse = hubClient.Login())
            {
                if (logInResponse.StatusCode != (int)HttpStatusCode.OK)
                {
                    return false;
                }
            }

            // Unlike Connect, this path saves neither HubContextJson nor the Lucid context, and it
            // caches the hub key itself.
            dataSource.UserVaultId = authenticationResult.AuthenticatedUser.VaultId;

            SetClient(dataSource.ID, hubClient);
            // The client, hub key and version are cached only after Login returns OK.
            SetClient(dataSource.UserVaultId, hubClient);
            SetHubKey(dataSource.ID, decryptedHubKey);
            SetHubKey(dataSource.UserVaultId, decryptedHubKey);
            SetVersion(dataSource.ID, serverVersion);
            SetVersion(dataSource.UserVaultId, serverVersion);

            return true;
        }

        public static void LogOff(Guid dataSourceId, Guid userVaultId)
        {
            // Every per-ID store is cleared for both IDs that the connect methods write, so the
            // next call for either ID needs a new connect. ConnectFromDeviceKey's early return
            // stops applying until then.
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

            // The flag is set on whichever data source ConnectionManager currently holds, which
            // need not be the one identified by dataSourceId.
            ConnectionManager.DataSource.DisableAutoRefresh = true;
        }

        private static void SetClient(Guid dataSourceId, HubClient hubClient)
        {
            // Set replaces any client already cached under this ID.
            hubClients.Set(dataSourceId, hubClient);
        }
        #endregion HUB

        #region RDM/HUB
        /// <summary>
        /// Add the connection to the user recently used for a specific datasource
        /// </summary>
        /// <param name="dataSourceID"></param>
        /// <param name="repositoryID"></param>
        /// <param name="userID"></param>
        /// <param name="connection"></param>
        public static void AddRecentlyUsed(Guid dataSourceID, Guid repositoryID, Guid userID, Connection connection)
        {
            // Connection lists are never recorded as recent entries.
            if (connection.ConnectionType == ConnectionType.ConnectionList)
                return;

            // The connection is converted to a hub entry and stored inside the recent record under
            // the user's ID. The date is taken from the local clock with DateTime.Now, not UTC.
            var entry = ConvertConnectionToEntry(dataSourceID, repositoryID, connection, true, Array.Empty<Connection>());

            RecentEntry recentEntry = new RecentEntry();
            recentEntry.EntryId = connection.ID;
            recentEntry.VaultId = repositoryID;
            recentEntry.Entry = entry;
            recentEntry.Date = DateTime.Now;

            var hubClient = GetClient(dataSourceID);
            hubClient.PutUserRecentEntries(userID, recentEntry);
        }

        public static void AddUserConnectionOverride(Guid dataSourceID, Guid repositoryID, BaseConnectionOverride connectionOverride)
        {
            HubClient hubClient = GetClient(dataSourceID);
            // The override is written for the cached current user. Afterwards, only the override
            // cache entry under dataSourceID is dropped, so the next read fetches fresh data from
            // the server.
            var currentUser = GetCurrentUserFromCache(dataSourceID, false);
            EntryOverride entryOverride = ConvertConnectionOverrideToEntryOverride(dataSourceID, repositoryID, connectionOverride);
            hubClient.PutUserEntryOverride(currentUser.Id, repositoryID, connectionOverride.ConnectionID, entryOverride);
            userConnectionOverrideCache.Remove(dataSourceID);
        }

        public static bool CanSaveToRepository(Guid dataSourceID, Guid repositoryID)
        {
            // Reads the aggregated permissions of the vault as cached for this data source,
            // without a server call.
            var repository = GetVaultFromCache(dataSourceID, repositoryID);

            return repository.AggregatedUserPermissions.AddEntries;
        }

        public static bool ClearAllDeletedEntries(Guid dataSourceID, Guid vaultID)
        {
            // Returns true whenever the client call returns. Failures surface only as exceptions
            // from the client.
            var hubClient = GetClient(dataSourceID);

            hubClient.DeleteAllEntriesPermanently(vaultID);

            return true;
        }

        public static bool ClearConnectionHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            var client = GetClient(dataSourceID);

            // Only an HTTP 200 status counts as cleared. Any other status, including other 2xx
            // codes, returns false.
            var response = client.DeleteEntryHistory(repositoryID, connectionID);
            return response.StatusCode == (int)HttpStatusCode.OK;
        }

        public static void ClearRecentlyUsed(Guid dataSourceID, Guid userID)
        {
            var hubClient = GetClient(dataSourceID);
            hubClient.DeleteUserRecentEntries(userID);
        }

        public static void CloseConnection(Guid dataSourceID, LogConnectionClosedInfo log)
        {
            // Builds a closing log from the session's close information and converts it to an
            // opened-entry record. It then deletes the open record whose ID is the ResultID,
            // sending the close details with the request.
            var hubClient = GetClient(dataSourceID);

            ConnectionLogEntity logEnity = new ConnectionLogEntity()
            {
                ConnectionID = log.ConnectionID.ToGuid(),
                RepositoryID = log.RepositoryID.ToGuid(),
                ConnectionName = log.Connection.Name,
                TicketNumber = log.TicketNumber,
                ClosePrompt = log.ClosePrompt,
                ActiveTime = log.ActiveTime,
                ProcessExitCode = log.ProcessExitCode
            };

            var entry = ConvertConnectionLogEntityToOpenedEntry(dataSourceID, logEnity);
            entry.Id = log.ResultID.ToGuid();

            hubClient.DeleteOpenEntry(log.ResultID.ToGuid(), entry);
        }

        public static bool DeleteConnection(Guid dataSourceId, Guid repositoryId, Guid connectionId)
        {
            // Always returns true once the client call completes. Errors appear only as
            // exceptions.
            var hubClient = GetClient(dataSourceId);
            hubClient.DeleteEntry(repositoryId, connectionId);
            return true;
        }

        public static Guid[] DeleteConnectionsBatch(Guid dataSourceId, Guid repositoryId, Connection[] connectionsToDelete)
        {
            var hubClient = GetClient(dataSourceId);
            // Sends a single DELETE batch covering every connection ID. The returned array lists
            // the IDs the server rejected. For example, deleting three entries with one refused
            // returns that one ID, and an empty array means all were accepted.
            var result = hubClient.PostEntryBatch(repositoryId, ConvertToEntryBatch(connectionsToDelete.Select(c => c.ID).ToArray(), EntryBatchOperationType.DELETE, null));

            return result.Rejected.ToArray();
        }
        #endregion
    }
}
