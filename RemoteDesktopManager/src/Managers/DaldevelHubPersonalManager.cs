/*
 * Static helpers for a Hub Personal vault. Connect fetches the user and unwraps a chain of keys
 * down to the vault's private key. Entries are decrypted with a data key and deserialized from
 * JSON into Connection objects, with security settings reset. Stored sensitive values and
 * passwords are then resolved. Most failures are logged or shown to the user and surface as a
 * false result or null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Daldevel.Cryptography;
using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class DaldevelHubPersonalManager
{
    /// <summary>
    /// Vault entries get no role or view override, no offline access and an empty permission list,
    /// whatever their JSON contained.
    /// </summary>
    public static void ApplyPermissionsToConnection(Connection connection)
    {
        connection.Security.RoleOverride = SecurityRoleOverride.No;
        connection.Security.ViewOverride = SecurityRoleOverride.No;
        connection.Security.AllowOffline = AllowOffline.No;
        connection.Security.Permissions = Array.Empty<ConnectionPermission>();
    }

    /// <summary>
    /// Result is false on every failure path, yet the client is still returned. PrivateKey and User
    /// are non-null only when Result is true.
    /// </summary>
    public static (bool Result, HubPersonalClient? HubPersonalClient, byte[]? PrivateKey, User? User) Connect(HubPersonalWebAuthentication webAuthentication, string server, string privateKeyBase64Url, byte[] privateKeyBytes)
    {
        var daldevelAvatarClient = new HubPersonalClient(new HttpClient(new HubPersonalClientDelegate(webAuthentication)))
        {
            BaseUrl = server
        };

        User? user = null;

        try
        {
            // Any exception from GetUser is logged and handled the same as a null user.
            user = daldevelAvatarClient.GetUser();
        }
        catch (Exception ex)
        {
            LogManager.LogDebugErrorWithoutErrorHandling(ex);
        }

        if (user is null)
        {
            UIManager.ShowMessage(MsgResources.UnableToGetUserInformation);
            return (false, daldevelAvatarClient, null, null);
        }

        // An empty DkPrivateKey means the vault has not been initialized on the server, so there
        // is nothing to decrypt.
        if (string.IsNullOrEmpty(user.DkPrivateKey))
        {
            UIManager.ShowMessage(MsgResources.PleaseVisitHubPersonalWebsiteToInitializeYourVault);
            return (false, daldevelAvatarClient, null, null);
        }

        // Key chain: the base64url input is decrypted with privateKeyBytes to give an inner key.
        // The web authentication is then re-encrypted with that inner key. The inner key in turn
        // decrypts the user's standard-base64 DkPrivateKey into the vault private key. The
        // re-encryption happens before the last step, so it has already run even if that step
        // fails.
        var decodedPrivateKey = Daldevel.Cryptography.Utils.DecodeFromBase64Url(privateKeyBase64Url);
        var innerPrivateKey = Managed.DecryptAsymmetric(decodedPrivateKey, privateKeyBytes);
        if (innerPrivateKey == null)
        {
            UIManager.ShowMessage(MsgResources.UnableToDecryptTheData);
            return (false, daldevelAvatarClient, null, null);
        }
        webAuthentication.ReEncryptWithDeviceKey(innerPrivateKey!);
        
        var privateKey = Managed.DecryptAsymmetric(Daldevel.Cryptography.Utils.DecodeFromBase64(user.DkPrivateKey), innerPrivateKey!);
        // The vault key's result is checked here; a failed device-key decryption was reported
        // above.
        if (privateKey == null)
        {
            UIManager.ShowMessage(MsgResources.UnableToDecryptTheData);
            return (false, daldevelAvatarClient, null, null);
        }

        return (true, daldevelAvatarClient, privateKey, user);
    }

    /// <summary>
    /// Any exception from decryption or JSON loading is logged and yields null, so one bad entry
    /// does not stop a caller's loop.
    /// </summary>
    public static Connection? ConvertEntryToConnection(byte[] dataKey, Entry entry)
    {
        try
        {
            var dataJson = DecryptDataAsUTF8String(dataKey, entry.Data);
            var connection = JsonManager.LoadObjectFromString<Connection>(dataJson);
            return connection;
        }
        catch (Exception ex)
        {
            LogManager.LogDebugErrorWithoutErrorHandling(ex);
        }

        return null;
    }

    /// <summary>
    /// Decodes standard base64 before calling the byte-array overload.
    /// </summary>
    public static byte[]? DecryptData(byte[] dataKey, string base64Data)
    {
        var data = Daldevel.Cryptography.Utils.DecodeFromBase64(base64Data);
        return DecryptData(dataKey, data);
    }

    /// <summary>
    /// Looks up the data key by data source ID, then decrypts and decodes the result as UTF-8.
    /// </summary>
    public static string? DecryptDataAsUTF8String(Guid dataSourceId, string base64Data)
    {
        var dataKey = DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(dataSourceId);
        return Daldevel.Cryptography.Utils.ByteArrayToUtf8String(DecryptData(dataKey, base64Data));
    }
    
    public static string? DecryptDataAsUTF8String(byte[] dataKey, string base64Data)
    {
        return Daldevel.Cryptography.Utils.ByteArrayToUtf8String(DecryptData(dataKey, base64Data));
    }

    /// <summary>
    /// Entries that fail to convert are skipped, so the list can be shorter than the input; the
    /// order of the rest is kept.
    /// </summary>
    public static List<Connection> GetConnectionListFromEntries(byte[] dataKey, IEnumerable<Entry> entries, bool prepareConnectionsForResolve = true)
    {
        var connections = new List<Connection>();

        foreach (var entry in entries)
        {
            ProfileManager.LogDebug($"Preparing connection - {entry.Id}", ProfilerLevel.Full);

            var connection = ConvertEntryToConnection(dataKey, entry);
            if (connection == null)
            {
                ProfileManager.LogDebug($"Unable to prepare connection - {entry.Id}", ProfilerLevel.Full);
                continue;
            }

            ApplyPermissionsToConnection(connection);

            if (prepareConnectionsForResolve)
            {
                // We want those steps done once and not every time ecnryption / decyption is called.
                // Will be especially visible for password entry which will be list and possibly decrypt many times
                // same encrypted string
                connection.PrepareSensitives();
                connection.PreparePasswords();
            }

            connections.Add(connection);
        }

        return connections;
    }
    
    /// <summary>
    /// A value that is not encrypted is returned exactly as passed in. If decryption with the key
    /// gives null, the raw encrypted data is returned instead.
    /// </summary>
    public static string? ResolvePassword(string password, byte[] dataKey)
    {
        var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(password);
        if (!sensitiveProperty.IsEncrypted())
            return password;
        return Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data!, dataKey) ?? sensitiveProperty.Data;
    }
    /// <summary>
    /// Unlike ResolvePassword, a plain value returns the parsed Data. Encrypted data goes through
    /// base64 decoding and Managed.Decrypt, with no fallback to the stored data.
    /// </summary>
    public static string? ResolveSensitiveOrPassword(byte[] dataKey, string value)
    {
        var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(value);
        return !sensitiveProperty.IsEncrypted() ? sensitiveProperty.Data : DecryptDataAsUTF8String(dataKey, sensitiveProperty.Data!);
    }

    private static byte[]? DecryptData(byte[] dataKey, byte[] data)
    {
        // Managed.Decrypt takes the data first and the key second.
        return Daldevel.Cryptography.Managed.Decrypt(data, dataKey);
    }
}
