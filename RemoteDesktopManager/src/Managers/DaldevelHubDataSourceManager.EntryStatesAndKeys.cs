/*
 * Exposes hub operations keyed by data source id: reading and changing entry states (checked out,
 * locked for edit, opened, broken), unlocking the hub key at login, encrypting and decrypting
 * per-connection keys with that key, and tracking transaction states to detect server-side
 * changes. All state lives in static per-id caches, and nearly every operation starts with
 * GetClient, which throws a 401 ApiException unless a hub client is already cached for the id.
 * Connection keys can only be decrypted after DecryptHubKey or DecryptHubKeyViaDeviceKey has
 * stored a hub key for the id. Transaction states are also kept in one shared timestamped
 * snapshot, guarded by a lock, so repeated change checks within a second reuse one server call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Properties;

#nullable enable

namespace Daldevel.RemoteDesktopManager.Managers;

public static partial class DaldevelHubDataSourceManager
{
    private static readonly HubVaultCache<Dictionary<Guid, Connection>> connectionsCache = new();
    /// <summary>
    /// Groups per data source id, filled lazily by GetGroups; nothing in this file refreshes an
    /// entry once it is set.
    /// </summary>
    private static readonly HubCache<ICollection<Group>> groupsCache = new();
    /// <summary>
    /// Hub client per data source id; GetClient and HasClient only read it, so a client must be
    /// stored here before any hub call in this file can succeed.
    /// </summary>
    private static readonly HubCache<HubClient> hubClients = new();
    /// <summary>
    /// Hub key per id; the key-unlocking methods store the same key under both the data source id
    /// and the user's vault id, so either id resolves it.
    /// </summary>
    private static readonly HubCache<byte[]> hubKeys = new();
    /// <summary>
    /// Server version per data source id; an id with no entry reads as version 0.0 through
    /// GetVersion.
    /// </summary>
    private static readonly HubCache<System.Version> hubVersions = new();
    private static readonly HubConnectionCache<Daldevel.Hub.Clients.EntryPassword> passwordKeys = new();
    private static readonly HubConnectionCache<Daldevel.Hub.Clients.EntrySensitive> sensitiveKeys = new();
    /// <summary>
    /// Single shared snapshot of the last fetched transaction states, replaced field by field under
    /// timestampTransactionStatesLock.
    /// </summary>
    private static TimestampTransactionStates timestampTransactionStates = new();
    /// <summary>
    /// Data source the shared snapshot was taken for; HasSystemChanged reuses the snapshot only
    /// when this matches its argument.
    /// </summary>
    private static Guid timestampTransactionStatesDataSourceId;
    /// <summary>
    /// Guards the snapshot and its data source id together, so a reader never sees states from one
    /// data source paired with another's id.
    /// </summary>
    private static readonly object timestampTransactionStatesLock = new();
    /// <summary>
    /// Per-id transaction states; GetCachedTransactionStates seeds an empty entry on first access.
    /// </summary>
    private static readonly HubCache<Daldevel.Hub.Clients.TransactionStates> transactionStatesCache = new();
    private static readonly HubCache<List<BaseConnectionOverride>> userConnectionOverrideCache = new();
    private static readonly HubCache<Dictionary<Guid, Daldevel.Hub.Clients.UserHistory>> userHistoryCache = new();
    private static readonly HubCache<Daldevel.Hub.Clients.AuthenticatedUser> usersCache = new();
    private static readonly HubVaultCache<Daldevel.Hub.Clients.Vault> vaultsCache = new();

    /// <summary>
    /// Read-only identifiers of the predefined entry-level roles, followed by those of the
    /// vault-level roles.
    /// </summary>
    public static readonly Guid EntryContributorsPredefinedRole = new("d77b9700-8e68-482a-8a98-f6879e2e93ec");
    public static readonly Guid EntryManagersPredefinedRole = new("5f3641ee-3f31-4204-9dfd-05e4976d0a25");
    public static readonly Guid EntryOperatorsPredefinedRole = new("06d73a61-28a4-41c3-9bac-f8d4a5ef0c0d");
    public static readonly Guid EntryPrivilegedOperatorsPredefinedRole = new("8ed11902-236f-4dbc-a5d4-faac558ae03b");
    public static readonly Guid EntryPrivilegedReadersPredefinedRole = new("2c245580-a96c-4267-8ca0-c1f0badb39ca");
    public static readonly Guid EntryReadersPredefinedRole = new("7d6af192-3800-493f-b96b-9eefb19d7797");
    public static readonly Guid VaultContributorsPredefinedRole = new("c750b79e-e268-4fa9-969e-7d93074cb193");
    public static readonly Guid VaultManagersPredefinedRole = new("e8435181-b199-42a2-b904-b2878be6752d");
    public static readonly Guid VaultOperatorsPredefinedRole = new("b0bdee14-7c9c-4973-a6f3-8650827d0296");
    public static readonly Guid VaultPrivilegedOperatorsPredefinedRole = new("84a41a20-9e01-45b6-9e11-dc39ab03b25a");
    public static readonly Guid VaultPrivilegedReadersPredefinedRole = new("efe8a730-ab0b-48f2-9e5b-bdc2f9e2b594");
    public static readonly Guid VaultReadersPredefinedRole = new("0192caae-e22e-4d1a-bfe8-9c6bcbee07ea");
    public static readonly Guid VaultRestrictedPredefinedRole = new("15f55269-2239-4a42-8caa-1daa20e97bb2");

    /// <summary>
    /// Runs once, before any member of the class is first used, so the custom UTF-8 provider is
    /// registered with Encoding before any hub call here.
    /// </summary>
    static DaldevelHubDataSourceManager()
    {
        Encoding.RegisterProvider(new CustomUtf8EncodingProvider());
    }

    /// <summary>
    /// Fetches every entry state of the vault, keeps only those whose IsUsed() is true, and
    /// converts each one, using the user histories to fill in names and emails. Returns an empty
    /// array when no entry is in use.
    /// </summary>
    public static ConnectionStateInformation[] GetAllConnectionStates(Guid dataSourceId, Guid repositoryId)
    {
        var hubClient = GetClient(dataSourceId);
        var userHistories = GetUserHistory(dataSourceId);
        var entryStates = hubClient.GetEntryStates(repositoryId);

        var entryStateInformation = new List<ConnectionStateInformation>();
        
        foreach (var item in entryStates)
        {
            if (item.IsUsed())
            {
                entryStateInformation.Add(ConvertEntryStateToConnectionStateInformationDetail(userHistories, item));
            }
        }

        return entryStateInformation.ToArray();
    }

    /// <summary>
    /// Returns null when the entry is not checked out; otherwise the conversion picks the check-out
    /// branch first, so the result always has State TAKEN.
    /// </summary>
    public static ConnectionStateInformationDetail? GetCheckOut(Guid dataSourceId, Guid repositoryId, Guid connectionId)
    {
        var hubClient = GetClient(dataSourceId);
        var userHistories = GetUserHistory(dataSourceId);
        var item = hubClient.GetEntryState(repositoryId, connectionId);
        
        if (!item.IsCheckedOut)
        {
            return null;
        }
        
        return ConvertEntryStateToConnectionStateInformationDetail(userHistories, item);
    }

    /// <summary>
    /// Returns null when the entry is not locked for edit. If it is locked and also checked out,
    /// the conversion gives check-out precedence, so the result reports TAKEN rather than EDITING.
    /// </summary>
    public static ConnectionStateInformationDetail? GetLockEdit(Guid dataSourceId, Guid repositoryId, Guid connectionId)
    {
        var hubClient = GetClient(dataSourceId);
        var userHistories = GetUserHistory(dataSourceId);
        var item = hubClient.GetEntryState(repositoryId, connectionId);
        
        if (!item.IsLockedForEdit)
        {
            return null;
        }
        
        return ConvertEntryStateToConnectionStateInformationDetail(userHistories, item);
    }

    /// <summary>
    /// Keeps only RUNNING states and returns their connection ids as strings. An entry that is both
    /// opened and checked out or locked is reported as TAKEN or EDITING, so it is left out here.
    /// </summary>
    public static string[] GetRunningConnections(Guid dataSourceId, Guid repositoryId)
    {
        return GetAllConnectionStates(dataSourceId, repositoryId)
            .Where(i => i.State == ConnectionStateType.RUNNING)
            .Select(i => i.ConnectionID.ToString())
            .ToArray();
    }

    /// <summary>
    /// This method and the state setters below are thin wrappers over the hub client; each throws
    /// the 401 ApiException from GetClient when no client is cached for the data source.
    /// </summary>
    public static void LockEdit(Guid dataSourceId, Guid repositoryId, Guid connectionId, string machineName)
    {
        GetClient(dataSourceId).PutEntryStateLock(repositoryId, connectionId, machineName);
    }

    public static void MarkAsBroken(Guid dataSourceId, Guid vaultId, Guid entryId)
    {
        GetClient(dataSourceId).PutEntryStateBrokenFlag(vaultId, entryId);
    }

    public static void MarkAsClosed(Guid dataSourceId, Guid repositoryId, Guid connectionId)
    {
        GetClient(dataSourceId).PutEntryStateClose(repositoryId, connectionId);
    }

    public static void MarkAsRunnning(Guid dataSourceId, Guid repositoryId, Guid connectionId)
    {
        GetClient(dataSourceId).PutEntryStateOpen(repositoryId, connectionId);
    }

    public static void ReleaseLockEdit(Guid dataSourceId, Guid repositoryId, Guid connectionId)
    {
        GetClient(dataSourceId).PutEntryStateUnlock(repositoryId, connectionId);
    }

    public static void RemoveMarkAsBroken(Guid dataSourceId, Guid vaultId, Guid entryId)
    {
        GetClient(dataSourceId).DeleteEntryStateBrokenFlag(vaultId, entryId);
    }

    /// <summary>
    /// Copies the identifying fields, then sets State, user and date from the first matching flag
    /// in the order checked out, locked for edit, opened. When none is set, State keeps its default
    /// and UserID, CreationDate and the names are left unset.
    /// </summary>
    private static ConnectionStateInformationDetail ConvertEntryStateToConnectionStateInformationDetail(Dictionary<Guid, Daldevel.Hub.Clients.UserHistory> userHistories, EntryState es)
    {
        var csi = new ConnectionStateInformationDetail();
        csi.RepositoryID = es.VaultId;
        csi.ConnectionID = es.EntryId;
        csi.ExpirationDate = es.ExpirationDate;
        csi.Comment = es.Comment;
        csi.MachineName = es.MachineName;
        
        if (es.IsCheckedOut)
        {
            csi.State = ConnectionStateType.TAKEN;
            csi.UserID = es.CheckoutAudit.ModifiedBy;
            csi.CreationDate = es.CheckoutAudit.ModifiedDate;
            // A user missing from the history map gives null here, so the username and logged user
            // name become null rather than throwing.
            var user = userHistories.GetValueOrDefault(es.CheckoutAudit.ModifiedBy);
            csi.CreationUsername = user?.Name;
            csi.CreationLoggedUserName = user?.Email;
        }
        else if (es.IsLockedForEdit)
        {
            csi.State = ConnectionStateType.EDITING;
            csi.UserID = es.LockedAudit.ModifiedBy;
            csi.CreationDate = es.LockedAudit.ModifiedDate;
            var user = userHistories.GetValueOrDefault(es.LockedAudit.ModifiedBy);
            csi.CreationUsername = user?.Name;
            csi.CreationLoggedUserName = user?.Email;
        }
        else if (es.IsOpened)
        {
            csi.State = ConnectionStateType.RUNNING;
            csi.UserID = es.OpenedAudit.ModifiedBy;
            csi.CreationDate = es.OpenedAudit.ModifiedDate;
            var user = userHistories.GetValueOrDefault(es.OpenedAudit.ModifiedBy);
            csi.CreationUsername = user?.Name;
            csi.CreationLoggedUserName = user?.Email;
        }

        return csi;
    }

    /// <summary>
    /// The handler carries the data source's web authentication for every request; the default user
    /// agent is cleared and replaced by a single product token made of the application resource
    /// name and the application version.
    /// </summary>
    private static HttpClient CreateHttpClient(HubConnectionDataSource dataSource)
    {
        var httpClient = new HttpClient(new HubClientDelegate(dataSource.WebAuthentication));
        httpClient.DefaultRequestHeaders.UserAgent.Clear();
        httpClient.DefaultRequestHeaders.UserAgent.Add(new System.Net.Http.Headers.ProductInfoHeaderValue(StaticResources.RDM, ApplicationManager.Version));
        return httpClient;
    }

    /// <summary>
    /// Requires a hub key for the data source. An empty or null encrypted key gives a null
    /// decrypted key instead of an error.
    /// </summary>
    public static void DecryptHubConnectionKeys(Guid dataSourceID, Connection connection)
    {
        connection.Hub.SensitiveKey = DecryptHubConnectionKey(dataSourceID, connection.Hub.EncryptedSensitiveKey);
        connection.Hub.PasswordKey = DecryptHubConnectionKey(dataSourceID, connection.Hub.EncryptedPasswordKey);
    }

    /// <summary>
    /// Unlocks the hub key from a pre-login result. It first decrypts the user's private key with
    /// privateKeyBytes, then either uses that key as the hub key (encryption-service mode) or uses
    /// it to decrypt the encrypted hub key. On success it caches the key under the data source id
    /// and the user's vault id; every failure shows a message and returns false.
    /// </summary>
    public static bool DecryptHubKey(
        HubConnectionDataSource dataSource,
        Daldevel.Hub.Clients.AuthenticationResult preLoginResult,
        string privateKeyBase64Url, 
        byte[] privateKeyBytes, 
        bool useEncryptionService = false
    )
    {
        var hasUser = preLoginResult?.AuthenticatedUser != null;
        var hasKey = preLoginResult?.EncryptedHubKey != null;
        var isEnabled = preLoginResult?.AuthenticatedUser?.IsEnabled ?? false;

        // A null preLoginResult makes hasUser false and is denied. In encryption-service mode a
        // missing EncryptedHubKey is accepted, but the user must still exist and be enabled. For
        // example, user present and enabled, no key, useEncryptionService false: denied with "Key
        // found:False".
        if (!hasUser || (!hasKey && !useEncryptionService) || !isEnabled)
        {
            UIManager.ShowErrorDetailMessage(MsgResources.AccessDenied, 
                $"User found: {hasUser}",
                $"Key found:{hasKey}",
                $"User enabled:{isEnabled}"
            );
            return false;
        }
        
        byte[] hubKey;

        try
        {
            // The private key arrives base64url-encoded and is decrypted asymmetrically with the
            // supplied key bytes.
            byte[] decryptedPrivateKey = Daldevel.Cryptography.Managed.DecryptAsymmetric(
                Daldevel.Cryptography.Utils.DecodeFromBase64Url(privateKeyBase64Url),
                privateKeyBytes,
                null);
            
            // In this mode the decrypted private key is itself the hub key, and it is also stored
            // encrypted with the device key in the sensitive options under this data source and
            // user.
            if (useEncryptionService)
            {
                // Encrypt hub key in sensitives
                EncryptAndSaveHubKeyInSensitive(
                    dataSource.IDString,
                    preLoginResult!.AuthenticatedUser!.Id.ToString(),
                    decryptedPrivateKey);
                
                hubKey = decryptedPrivateKey;
            }
            else
            {
                // Otherwise the private key is first handed to the web authentication's
                // ReEncryptWithDeviceKey, and then it decrypts the standard-base64 encrypted hub
                // key from the pre-login result.
                dataSource.WebAuthentication.ReEncryptWithDeviceKey(decryptedPrivateKey);

                hubKey = Daldevel.Cryptography.Managed.DecryptAsymmetric(
                    Daldevel.Cryptography.Utils.DecodeFromBase64(preLoginResult!.EncryptedHubKey!),
                    decryptedPrivateKey,
                    null);
            }
        }
        catch (Exception e)
        {
            // Any exception from decoding, decryption or saving ends here: it is logged and the
            // user is told their invitation state is invalid.
            LogManager.LogDebug(e, false, true);

            UIManager.ShowMessage(MsgResources.InvitationStateInvalidPleaseContactYourAdministratorToRequestAnInvitation);
            return false;
        }

        if (hubKey == null)
        {
            UIManager.ShowMessage(MsgResources.UnknownError);
            return false;
        }

        // Stored under both ids so lookups by either the data source or the user's vault find the
        // same key.
        SetHubKey(dataSource.ID, hubKey);
        SetHubKey(preLoginResult!.AuthenticatedUser!.VaultId, hubKey);
        
        return true;
    }
    
    /// <summary>
    /// Same checks and result as DecryptHubKey, but the private key comes from the context's
    /// device-encrypted copy, decrypted symmetrically with the locally stored device key. Unlike
    /// DecryptHubKey, failures after validation return false with no message to the user, and
    /// nothing is written to the sensitive options.
    /// </summary>
    public static bool DecryptHubKeyViaDeviceKey(
        HubConnectionDataSource dataSource,
        Daldevel.Hub.Clients.AuthenticationResult preLoginResult,
        EncryptionContext ctx,
        bool useEncryptionService = false
    )
    {
        var hasUser = preLoginResult?.AuthenticatedUser != null;
        var hasKey = preLoginResult?.EncryptedHubKey != null;
        var isEnabled = preLoginResult?.AuthenticatedUser?.IsEnabled ?? false;

        if (!hasUser || (!hasKey && !useEncryptionService) || !isEnabled)
        {
            UIManager.ShowErrorDetailMessage(MsgResources.AccessDenied, 
                $"User found: {hasUser}",
                $"Key found:{hasKey}",
                $"User enabled:{isEnabled}"
            );
            return false;
        }

        var deviceKey = OptionManager.OptionSensitive.DeviceKey;

        // Without a device key in the sensitive options there is nothing to decrypt with, so this
        // path fails silently and the caller can fall back to another method.
        if (deviceKey is null)
        {
            return false;
        }

        byte[] decryptedPrivateKeyWithDeviceKey;
        byte[] hubKey;

        try
        {
            // Both the context's encrypted private key and the stored device key are base64url
            // strings; the device key is used as a symmetric key here.
            decryptedPrivateKeyWithDeviceKey = Daldevel.Cryptography.Managed.Decrypt(
                Daldevel.Cryptography.Utils.DecodeFromBase64Url(ctx.DeviceEncryptedPrivateKey!),
                Daldevel.Cryptography.Utils.DecodeFromBase64Url(deviceKey.Key));

            if (useEncryptionService)
            {
                hubKey = decryptedPrivateKeyWithDeviceKey;
            }
            else
            {
                hubKey = Daldevel.Cryptography.Managed.DecryptAsymmetric(
                    Daldevel.Cryptography.Utils.DecodeFromBase64(preLoginResult!.EncryptedHubKey!),
                    decryptedPrivateKeyWithDeviceKey);
            }
        }
        catch (Exception e)
        {
            // Failures are only logged (with different flags than in DecryptHubKey) and reported
            // as false.
            LogManager.LogDebug(e, false, false);
            return false;
        }

        if (hubKey == null)
        {
            UIManager.ShowMessage(MsgResources.UnknownError);
            return false;
        }

        SetHubKey(dataSource.ID, hubKey);
        SetHubKey(preLoginResult!.AuthenticatedUser!.VaultId, hubKey);
        
        return true;
    }

    /// <summary>
    /// Creates a device key when none exists yet, so the first call both generates and persists
    /// one. The private key is encrypted with it, base64url-encoded and recorded under the data
    /// source and user ids, then the sensitive options are saved to make it durable.
    /// </summary>
    private static void EncryptAndSaveHubKeyInSensitive(string dataSourceId, string userId, byte[] userPrivateKeyBytes)
    {
        OptionManager.OptionSensitive.DeviceKey ??= new LucidDeviceKey();
        
        var deviceKey = Daldevel.Cryptography.Utils.DecodeFromBase64Url(OptionManager.OptionSensitive.DeviceKey.Key);

        var encryptedUserPrivateKey = Daldevel.Cryptography.Managed.Encrypt(userPrivateKeyBytes, deviceKey);
        var encryptedUserPrivateKeyString =
            Daldevel.Cryptography.Utils.EncodeToBase64UrlString(encryptedUserPrivateKey);

        OptionManager.OptionSensitive.AddEncryptionServiceKey(dataSourceId, userId, encryptedUserPrivateKeyString);
        OptionManager.SaveOptionsSensitive();
    }

    /// <summary>
    /// Null or empty input yields null. Otherwise the standard-base64 key is decoded, encrypted
    /// with this data source's hub key and returned as a base64 string; the inverse is
    /// DecryptHubConnectionKey.
    /// </summary>
    private static string? EncryptHubConnectionKey(Guid dataSourceID, string? base64Key)
    {
        if (string.IsNullOrEmpty(base64Key))
        {
            return null;
        }

        var hubKey = GetHubKey(dataSourceID);
        return Daldevel.Cryptography.Managed.EncryptWithKeyAsBase64String(
            Daldevel.Cryptography.Utils.DecodeFromBase64(base64Key), 
            hubKey);
    }
    
    /// <summary>
    /// Null or empty input yields null; otherwise it decodes standard base64 and decrypts with the
    /// cached hub key, mirroring EncryptHubConnectionKey.
    /// </summary>
    private static byte[]? DecryptHubConnectionKey(Guid dataSourceID, string? base64Key)
    {
        if (string.IsNullOrEmpty(base64Key))
        {
            return null;
        }

        var hubKey = GetHubKey(dataSourceID);
        return Daldevel.Cryptography.Managed.DecryptWithKey(
            Daldevel.Cryptography.Utils.DecodeFromBase64(base64Key), 
            hubKey);
    }

    /// <summary>
    /// Builds one history row for each past version of the entry that still holds the password-list
    /// item with the given id; versions without that item are skipped. ItemID is the version number
    /// as a string, and the modifier name is null when the user is not in the fetched list. Users
    /// are fetched from the server here, not taken from the user-history cache.
    /// </summary>
    public static Business.PasswordHistory[] GetPasswordListPasswordHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID, string passwordListItemId)
    {
        var hubClient = GetClient(dataSourceID);
        var connections = GetCurrentConnections(dataSourceID, repositoryID).ToArray();
        var users = hubClient.GetUsersHistory();
        var history = hubClient.GetEntryHistory(repositoryID, connectionID);

        var list = new List<Business.PasswordHistory>();

        foreach (var item in history)
        {
            // Each historical version is converted against the current connections before its
            // password list is searched.
            var connection = ConvertEntryToConnection(dataSourceID, repositoryID, item, connections);
            var listItem = connection.Credentials.PasswordList.FirstOrDefault(item => item.Id == passwordListItemId);

            if (listItem != null)
            {
                list.Add(new Business.PasswordHistory()
                {
                    IsRevealed = false,
                    ItemID = item.Metadata.Version.ToString(),
                    LoggedModifiedBy = users.FirstOrDefault(u => u.Id.Equals(item.Audit.ModifiedBy))?.Name,
                    ModifiedDateTime = item.Audit.ModifiedDate,
                    Password = listItem.Password
                });
            }
        }

        return list.ToArray();
    }

    public static ServerConfiguration GetServerConfiguration(Guid dataSourceId)
    {
        return GetClient(dataSourceId).GetServerConfiguration();
    }

    /// <summary>
    /// Besides returning the settings, fetches current transaction states and records them for this
    /// data source and, when present, its user vault data source, so both start from the same
    /// state.
    /// </summary>
    public static SystemSettings GetSystemSettings(HubConnectionDataSource dataSource)
    {
        var hubClient = GetClient(dataSource.ID);

        var systemSettings = hubClient.GetSystemSettings();
        var state = hubClient.GetTransactionStates();
        SetSystemTransactionState(dataSource.ID, state);
        
        if (dataSource.UserVaultDataSource != null)
        {
            SetSystemTransactionState(dataSource.UserVaultDataSource.ID, state);
        }

        return systemSettings;
    }
    
    /// <summary>
    /// A value counts as encrypted only if it is wrapped in braces and parses as a
    /// SensitiveProperty. For example "secret" returns false without any parsing, and a braced
    /// string that fails to parse also returns false instead of throwing.
    /// </summary>
    public static bool IsPropertyEncrypted(string? value)
    {
        if (string.IsNullOrEmpty(value) || !value.StartsWith('{') || !value.EndsWith('}'))
        {
            return false;
        }

        try
        {
            return JsonManager.LoadObjectFromString<Business.Connections.Attributes.SensitiveProperty>(value) != null;
        }
        catch
        {
            return false;
        }
    }

    public static bool SendNotification(Guid dataSourceID, ConnectionApprovalConfirmationType approvalType, string code, Connection connection)
    {
        return true;
    }

    public static bool HasClient(Guid dataSourceID)
    {
        return hubClients.Contains(dataSourceID);
    }

    /// <summary>
    /// Throws ApiException with status 401 and message "Unauthorized." when no client is cached, so
    /// callers in this file pass that error on rather than getting null.
    /// </summary>
    public static HubClient GetClient(Guid dataSourceId)
    {
        if (hubClients.Contains(dataSourceId))
        {
            return hubClients.Get(dataSourceId);
        }

        throw new ApiException("Unauthorized.", 401, string.Empty, null, null);
    }

    /// <summary>
    /// Fetches groups from the server only on the first call for an id; later calls return the
    /// cached collection without contacting the server.
    /// </summary>
    public static ICollection<Group> GetGroups(Guid dataSourceID)
    {
        if (!groupsCache.Contains(dataSourceID))
        {
            var groups = GetClient(dataSourceID).GetGroups();
            groupsCache.Set(dataSourceID, groups);
        }

        return groupsCache.Get(dataSourceID);
    }

    /// <summary>
    /// Returns null until one of the key-unlocking methods has stored a key for the id; HasHubKey
    /// relies on this.
    /// </summary>
    public static byte[]? GetHubKey(Guid dataSourceId)
    {
        if (!hubKeys.Contains(dataSourceId))
        {
            return null;
        }

        return hubKeys.Get(dataSourceId);
    }

    /// <summary>
    /// Returns version 0.0 for an unknown id, which makes IsSupportedByServerSince false for any
    /// version above 0.0.
    /// </summary>
    public static System.Version GetVersion(Guid dataSourceId)
    {
        if (!hubVersions.Contains(dataSourceId))
        {
            return new System.Version();
        }

        return hubVersions.Get(dataSourceId);
    }
    
    /// <summary>
    /// Chooses the non-production authority when the data source is not marked as production, and
    /// sends the device key id, which is null when no device key exists yet.
    /// </summary>
    public static EncryptionContext GetLucidEncryptionContext(HubConnectionDataSource dataSource, HttpClient httpClient)
    {
        var encryptionServiceClient = new LucidClient(
            LucidAuthenticationConstants.GetAuthority(!dataSource.IsProd), 
            httpClient);
        
        return encryptionServiceClient.ApiV1AccountEncryptionContext(OptionManager.OptionSensitive.DeviceKey?.Id);
    }

    public static bool HasHubKey(Guid dataSourceID)
    {
        return GetHubKey(dataSourceID) != null;
    }

    /// <summary>
    /// Seeds an empty state (fresh system state, no vaults) on first access and caches it, so later
    /// calls for the same id return that same instance until something replaces it.
    /// </summary>
    public static Daldevel.Hub.Clients.TransactionStates GetCachedTransactionStates(Guid dataSourceID)
    {
        if (!transactionStatesCache.Contains(dataSourceID))
        {
            var states = new Daldevel.Hub.Clients.TransactionStates()
            {
                System = new Daldevel.Hub.Clients.HubTransactionState(),
                Vaults = new Dictionary<string, Daldevel.Hub.Clients.VaultTransactionState>()
            };

            transactionStatesCache.Set(dataSourceID, states);
        }

        return transactionStatesCache.Get(dataSourceID);
    }

    /// <summary>
    /// Turns a pre-login ApiException into a user message: 403 is explained by the reason in the
    /// response body, 500 gives a generic error, and any other status shows the status, response
    /// and stack trace.
    /// </summary>
    private static void HandlePreLoginException(ApiException e)
    {
        switch (e.StatusCode)
        {
            case 403:
                // The parse is case-insensitive and its result is ignored; if the text does not
                // parse, reason holds the enum's default value and goes through the same switch.
                Enum.TryParse(e.Response, true, out ForbidResultReason reason);

                switch (reason)
                {
                    case ForbidResultReason.Invited:
                        UIManager.ShowErrorMessage(MsgResources.InvitationStateInvalidPleaseContactYourAdministratorToRequestAnInvitation);
                        break;
                    case ForbidResultReason.Disabled:
                        UIManager.ShowErrorMessage(MsgResources.UserIsDisabledPleaseContactYourAdministratorToEnableYourAccount);
                        break;
                    case ForbidResultReason.Mfa:
                        UIManager.ShowErrorMessage(UIResources.lbl2FARequiredMessage);
                        break;
                    case ForbidResultReason.Web:
                        UIManager.ShowErrorMessage(MsgResources.YouMustDoTheInitialSetupViaTheWeb);
                        break;
                    case ForbidResultReason.CompanyDisabled:
                        UIManager.ShowErrorMessage(MsgResources.YourCompanyHasBeenTemporarilyDisabled);
                        break;
                    case ForbidResultReason.IpFilter:
                        UIManager.ShowErrorMessage(MsgResources.YourIPAddressIsNotAllowed);
                        break;
                    case ForbidResultReason.Unauthorized:
                        UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                        break;
                    // License and subscription-update refusals share the invalid-license message.
                    case ForbidResultReason.License:
                    case ForbidResultReason.SubscriptionUpdate:
                        UIManager.ShowErrorMessage(MsgResources.InvalidLicense);
                        break;
                    case ForbidResultReason.Approval:
                        UIManager.ShowErrorMessage(MsgResources.YouNeedAnAdministratorApprobationToAccessThisHub);
                        break;
                    case ForbidResultReason.AccountLinkedToAnotherInstance:
                        // Shown as a plain message rather than an error, unlike the other
                        // refusals.
                        UIManager.ShowMessage(MsgResources.PleaseVisitHubPersonalWebsiteToInitializeYourVault);
                        break;
                    default:
                        UIManager.ShowErrorDetailMessage(MsgResources.AccessDenied, $"Status: {e.StatusCode}", "Response: " + e.Response, "Stack:", e.StackTrace);
                        break;
                }

                break;
            case 500:
                UIManager.ShowErrorMessage(MsgResources.UnknownError);
                break;
            default:
                UIManager.ShowErrorDetailMessage(MsgResources.UnknownError, $"Status: {e.StatusCode}", "Response: " + e.Response, "Stack:", e.StackTrace);
                break;
        }
    }

    /// <summary>
    /// Always calls the server, then overwrites the shared snapshot in place with the fresh system
    /// and vault states, the current time and the data source id, and returns the fresh states.
    /// </summary>
    private static Daldevel.Hub.Clients.TransactionStates GetTransactionStates(Guid dataSourceId)
    {
        var transactionStates = GetClient(dataSourceId).GetTransactionStates();
        // This single static snapshot records which data source it was taken for, so other data
        // sources do not read it as their own.
        lock (timestampTransactionStatesLock)
        {
            timestampTransactionStates.System = transactionStates.System;
            timestampTransactionStates.Vaults = transactionStates.Vaults;
            timestampTransactionStates.UpdatedOn = DateTime.Now;
            timestampTransactionStatesDataSourceId = dataSourceId;
        }

        return transactionStates;
    }

    public static bool HasSystemChanged(Guid dataSourceID, Guid dataSourceVersionId)
    {
        // Transaction states are refetched when the shared snapshot is more than one second old
        // or was taken for another data source.
        // A change is reported whenever the server's system transaction id differs from the
        // version id the caller last saw; equal ids mean nothing changed.
        lock (timestampTransactionStatesLock)
        {
            // Example: a snapshot for this data source taken 400 ms ago is reused; one taken 1500
            // ms ago, or for another data source, falls through to a server fetch.
            if (timestampTransactionStatesDataSourceId == dataSourceID && (DateTime.Now - timestampTransactionStates.UpdatedOn).TotalMilliseconds <= 1000)
            {
                return !timestampTransactionStates.System.Id.Equals(dataSourceVersionId);
            }
        }

        // The refetch runs outside the lock, so two callers may both fetch at once; each refreshes
        // the snapshot and the last one to finish is what later callers see.
        return !GetTransactionStates(dataSourceID).System.Id.Equals(dataSourceVersionId);
    }

    /// <summary>
    /// Example: if the cached server version is 3.2 and sinceVersion is 3.0, returns true; if no
    /// version is cached, 0.0 is compared and any higher sinceVersion returns false.
    /// </summary>
    public static bool IsSupportedByServerSince(Guid dataSourceID, System.Version sinceVersion)
    {
        return GetVersion(dataSourceID) >= sinceVersion;
    }
}
