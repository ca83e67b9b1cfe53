/*
 * Converts between the desktop client's connection and PAM models and the Hub client's DTOs, and
 * wraps the Hub calls that read vaults, entries, keys and PAM tasks. A stored connection travels
 * as JSON. Its sensitive and password fields are first encrypted with per-entry keys that the Hub
 * keeps, and then the whole JSON is encrypted with the caller's hub key into Entry.Data. Reading
 * reverses this: the result is stamped with repository, ID and version, and the per-entry keys are
 * fetched to decrypt fields. Policy, schedule, template and MFA types are copied field by field,
 * with enums matched across types by member name through ToHubEnum and ToRDMEnum. State is shared
 * through the static HubBusinessDataSourceService property and the static
 * Connection.ForceResolveSensitives flag.
 */
using Daldevel.Server.Models.Shared.Pam.Dto;
using Daldevel.Server.Powershell.Entities;
using Daldevel.Server.Mfa.Dto;
using Daldevel.Hub.Clients;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Cryptography;
using Daldevel.Pam.Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Duende.IdentityModel.Client;
using Newtonsoft.Json;
using Entry = Daldevel.Hub.Clients.Entry;
using EntryPassword = Daldevel.Hub.Clients.EntryPassword;
using Group = Daldevel.Hub.Clients.Group;
using SshJitTemplate = Daldevel.RemoteDesktopManager.Business.BRAROVAN.Pam.Entities.Jit.SshJitTemplate;
using ConfiguredMfaMethodDto = Daldevel.Hub.Clients.ConfiguredMfaMethodDto;
using HubPamPasswordResetInfo = Daldevel.Hub.Clients.PamPasswordResetInfo;
using PamPasswordResetInfo = Daldevel.Pam.Core.PamPasswordResetInfo;
using PamCheckoutPolicy = Daldevel.Server.Pam.Dto.PamCheckoutPolicy;
using PamScriptTemplate = Daldevel.Server.Pam.Dto.PamScriptTemplate;
using ScanConfigurationDto = Daldevel.Server.NetworkDiscovery.Dto.ScanConfigurationDto;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;
using ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType;
using DefaultBoolean = Daldevel.RemoteDesktopManager.DefaultBoolean;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;
using System.Net;
using Daldevel.RemoteDesktopManager.Business.Options;


namespace Daldevel.Hub.Core;

/// <summary>
/// All members are static. The only state kept between calls is the property below and the
/// Connection.ForceResolveSensitives flag, which GetBasicConnectionFromHubVault toggles.
/// </summary>
public static class HubClientUtils
{
    /// <summary>
    /// A process-wide slot. When it is set, ConvertConnectionToEntry overwrites its RepositoryID
    /// with the target vault ID on each call, so whichever conversion ran last decides the value.
    /// </summary>
    public static HubBusinessDataSourceService HubBusinessDataSourceService { get; set; }

    /// <summary>
    /// Fills entry.Data with the connection as JSON encrypted by hubKey, after re-encrypting the
    /// connection's sensitive and password fields. A new entry gets two fresh random 32-byte keys,
    /// written as base64 into the entry metadata. An existing entry reuses the keys the Hub holds
    /// for that vault and connection ID. The connection object itself is modified: its repository,
    /// security override, permissions and field encryption state all change. A null client returns
    /// at once and leaves entry.Data untouched.
    /// </summary>
    public static void AddConnectionDataToEntry(HubClient hubClient, Entry entry, Connection connection, string vaultId, byte[] hubKey, bool excludeSensitivesOrPasswords = false, bool isNew = false)
    {
        if (hubClient is null)
        {
            return;
        }

        // This must come before the Resolve calls, because they parse RepositoryID as the vault
        // Guid. A vaultId that is not a Guid makes Guid.Parse throw there.
        connection.RepositoryID = vaultId;

        // Nulling binding profile to ensure any credential redirection in the Hub is not lost
        connection.Security.RoleOverride = SecurityRoleOverride.Null;
        // The serialized JSON carries an empty permission list, whatever permissions the
        // connection had locally.
        connection.Security.Permissions = [];

        if (!excludeSensitivesOrPasswords)
        {
            // When excludeSensitivesOrPasswords is set, field decryption and encryption are
            // skipped entirely. The fields are then serialized in whatever state they are in.
            if (isNew)
            {
                // Any sensitive fields that are still encrypted are decrypted first, so they can
                // be encrypted again under the new key below.
                ResolveSensitives(hubClient, connection);

                // Each new entry gets its own random 32-byte key, stored as base64 in the metadata
                // alongside the encrypted fields.
                byte[] sensitiveKey = Managed.GenerateKey(32);
                connection.EncryptSensitives(sensitiveKey);
                entry.Metadata.SensitiveKey = Convert.ToBase64String(sensitiveKey);

                byte[] passwordKey = Managed.GenerateKey(32);
                connection.EncryptPasswords(passwordKey);
                entry.Metadata.PasswordKey = Convert.ToBase64String(passwordKey);
            }
            else
            {
                // For an existing entry, the keys come from the Hub for this vault and connection
                // ID. They are used both to decrypt the current fields and to encrypt them again,
                // so the metadata key properties are not assigned on this path.
                var vaultGuid = Guid.Parse(vaultId);
                var keys = hubClient.GetEntryPasswordKey(vaultGuid, connection.ID);

                ResolveSensitives(hubClient, connection, keys.SensitiveKey);
                ResolvePasswords(hubClient, connection, keys.PasswordKey, null);

                // The Hub returns keys as base64 strings. They are decoded here to the raw bytes
                // that the Encrypt methods take.
                byte[] sensitiveKey = Cryptography.Utils.DecodeFromBase64(keys.SensitiveKey);
                connection.EncryptSensitives(sensitiveKey);

                byte[] passwordKey = Cryptography.Utils.DecodeFromBase64(keys.PasswordKey);
                connection.EncryptPasswords(passwordKey);
            }
        }

        var rdmJson = JsonManager.SaveObjectToString(connection);

        // The field-level encryption above sits inside this outer layer. Reading the entry back
        // therefore needs the hub key for Data first, then the per-entry keys for the fields.
        entry.Data = Managed.EncryptWithKeyAsBase64String(rdmJson, hubKey);
    }

    /// <summary>
    /// Accepts only the RDPConfigured and CredentialEntry types. Any other type, a null entry or
    /// null Data, a null decryption result, or JSON that loads as null all give null. No per-field
    /// decryption is done here; GetBasicConnectionFromHubVault calls ResolvePasswords afterwards.
    /// </summary>
    public static Connection ConvertBasicEntryToConnection(Entry entry, Guid repositoryID, byte[] hubKey)
    {
        if (entry is null || entry.Data is null || (entry.Metadata.Type != EntryType.RDPConfigured && entry.Metadata.Type != EntryType.CredentialEntry))
        {
            return null;
        }

        string decodedConnectionContentBase64 = Managed.DecryptWithKeyAsUtf8String(entry.Data, hubKey);

        if (decodedConnectionContentBase64 is null)
        {
            return null;
        }

        var connection = JsonManager.LoadObjectFromString<Connection>(decodedConnectionContentBase64);

        if (connection is null)
        {
            return null;
        }

        // The envelope wins over the decrypted JSON: repository, ID and Hub version are
        // overwritten from the caller's argument and the entry metadata.
        connection.RepositoryID = repositoryID.ToString();
        connection.ID = entry.Id;
        connection.Hub.Version = entry.Metadata.Version;

        return connection;
    }

    /// <summary>
    /// Builds a Hub entry from a connection. Metadata stays in clear: name, mapped type, vault
    /// version 3, numeric connection type, Hub version, PAM data and parent ID. The connection
    /// itself goes through AddConnectionDataToEntry into the encrypted Data. If the parent group is
    /// absent from the given group list, ParentId is left null. A null client or null hub key gives
    /// null.
    /// </summary>
    public static Entry ConvertConnectionToEntry(HubClient hubClient, List<Connection> allNewPlusAlreadyExistingGroups, Connection connection, string vaultId, byte[] hubKey, bool excludeSensitivesOrPasswords = false, bool isNew = false)
    {
        if (hubClient is null || hubKey is null)
        {
            return null;
        }

        if (HubBusinessDataSourceService != null)
        {
            HubBusinessDataSourceService.RepositoryID = vaultId;
        }

        var entry = new Entry
        {
            Id = connection.ID,
            Metadata = new EntryMetadata
            {
                Name = connection.Name,
                Type = connection.ConnectionType.ToEntryType(),
                VaultVersion = VaultVersion.Version3,
                ConnectionType = (int)connection.ConnectionType,
                Version = connection.Hub.Version,
                
            }
        };

        if (entry.Metadata.Type == EntryType.CredentialEntry)
        {
            // Credential entries expose their PAM provider ID in the clear metadata, next to the
            // encrypted data.
            entry.Metadata.ProviderId = connection.PAM.ProviderId;
        }

        entry.Metadata.Pam = connection.ToPAMEntryMetada();

        // Sets up variable specific to PAM entries
        if (entry.Metadata.Type == EntryType.PamAccount && entry.Metadata.Pam != null)
        {
            // These two values come from PAMProvider rather than PAM. They are set only for PAM
            // accounts whose ToPAMEntryMetada result was not null.
            entry.Metadata.Pam.AnyIdentityTemplateId = connection.PAMProvider.AnyIdentityTemplateID.ToGuidNullable();
            entry.Metadata.Pam.PamType = (int)connection.PAMProvider.PamType;
        }

        // The candidate group's path, with trailing backslashes removed, is compared to
        // GetParentGroup; the comparison is case-sensitive and the first match wins. Example: a
        // group with Group "A\B" and ParentGroupName "A\" looks for "A" and matches a group stored
        // as "A\". A plain entry with Group "A\B" matches the group stored as "A\B".
        Connection parentGroup = allNewPlusAlreadyExistingGroups.ToList().Find(c => c.ConnectionType == ConnectionType.Group && c.Group.TrimEnd('\\').Equals(GetParentGroup(connection)));
        entry.Metadata.ParentId = parentGroup?.ID;

        AddConnectionDataToEntry(hubClient, entry, connection, vaultId, hubKey, excludeSensitivesOrPasswords, isNew);

        return entry;
    }

    /// <summary>
    /// Decrypts an entry of any type, unlike ConvertBasicEntryToConnection. A null entry or null
    /// Data, a null decryption result, or JSON that loads as null all give null. Per-field secrets
    /// are left as stored; ResolveSensitives and ResolvePasswords decrypt them later.
    /// </summary>
    public static Connection ConvertEntryToConnection(Entry entry, Guid repositoryID, byte[] hubKey)
    {
        if (entry is null || entry.Data is null)
        {
            return null;
        }

        string decodedConnectionContentBase64 = Managed.DecryptWithKeyAsUtf8String(entry.Data, hubKey);

        if (decodedConnectionContentBase64 is null)
        {
            return null;
        }

        var connection = JsonManager.LoadObjectFromString<Connection>(decodedConnectionContentBase64);

        if (connection is null)
        {
            return null;
        }

        connection.RepositoryID = repositoryID.ToString();
        connection.ID = entry.Id;
        connection.Hub.Version = entry.Metadata.Version;

        return connection;
    }

    /// <summary>
    /// Accepts template data either as plain JSON or as JSON encrypted with hubKey. The second
    /// tuple value is true only when the encrypted form was read, so the caller learns how the data
    /// was stored. Empty input and a null decryption result both give (null, false).
    /// </summary>
    public static (PamProviderTemplate Id, bool) ConvertPamAnyIdentityTemplateDataToPamProviderTemplate(string templateString, byte[] hubKey)
    {
        if (string.IsNullOrEmpty(templateString))
        {
            return (null, false);
        }

        try
        {
            return (JsonManager.LoadObjectFromString<PamProviderTemplate>(templateString), false);
        }
        catch (Exception)
        {
            // This path is reached only when plain parsing throws. A plain parse that returns null
            // without throwing comes back as (null, false), and no decryption is tried.
            var decodedResult = Managed.DecryptWithKeyAsUtf8String(templateString, hubKey);

            if (decodedResult is null)
            {
                return (null, false);
            }

            var template = JsonManager.LoadObjectFromString<PamProviderTemplate>(decodedResult);

            return (template, true);
        }
    }
    
    /// <summary>
    /// The template's Name stays readable on the Hub object, while the whole template, name
    /// included, is stored encrypted in Data. A null Id gets a new random Guid on the Hub object.
    /// </summary>
    public static HubPamAnyIdentityTemplate ConvertPamProviderTemplateToPamAnyIdentityTemplate(PamProviderTemplate template, byte[] hubKey)
    {
        
        string jsonString = JsonManager.SaveObjectToString(template);
        var entry = new HubPamAnyIdentityTemplate
        {
            Id = template.Id ?? Guid.NewGuid(),
            Name = template.Name,
            Data = Managed.EncryptWithKeyAsBase64String(jsonString, hubKey),
        };

        return entry;
    }

    /// <summary>
    /// The data is read only through decryption with hubKey; there is no plain-JSON fallback here.
    /// Empty input or a null decryption result gives null.
    /// </summary>
    public static PamScriptTemplate ConvertPamScriptTemplateDataToPamScriptTemplate(string templateString, byte[] hubKey)
    {
        if (string.IsNullOrEmpty(templateString))
        {
            return null;
        }

        var decodedResult = Managed.DecryptWithKeyAsUtf8String(templateString, hubKey);

        if (decodedResult is null)
        {
            return null;
        }

        var template = JsonManager.LoadObjectFromString<PamScriptTemplate>(decodedResult);

        return template;
    }

    /// <summary>
    /// Guid.Empty counts as unset and is replaced by a new random Guid on the Hub object. The full
    /// template is encrypted into Data with hubKey.
    /// </summary>
    public static HubPamScriptTemplate ConvertPamScriptTemplateToHubPamScriptTemplate(
        PamScriptTemplate template, byte[] hubKey)
    {
        var jsonString = JsonManager.SaveObjectToString(template);

        var entry = new HubPamScriptTemplate
        {
            Id = template.Id == Guid.Empty ? Guid.NewGuid() : template.Id,
            Name = template.Name,
            Data = Managed.EncryptWithKeyAsBase64String(jsonString, hubKey)
        };

        return entry;
    }

    /// <summary>
    /// Wraps the hub key for sharing. A random 32-byte invitation key encrypts the hub key, and
    /// both that key and the ciphertext are stored as base64 on the invitation, so the invitation
    /// alone is enough to recover the hub key. Each call generates a new key and overwrites both
    /// fields.
    /// </summary>
    public static void EncryptInvitation(Invitation invitation, byte[] hubkey)
    {
        var invitationKey = Managed.GenerateKey(32);
        var encryptedHubKey = Managed.Encrypt(hubkey, invitationKey);

        // ReSharper disable once MustUseReturnValue
        invitation.InvitationKey = Cryptography.Utils.EncodeToBase64String(invitationKey);
        invitation.EncryptedHubKey = Cryptography.Utils.EncodeToBase64String(encryptedHubKey);
    }

    /// <summary>
    /// Unwraps JSON values that were serialized as an object with a single "string" property. An
    /// array value replaces its wrapper object, and a single string becomes a one-element array.
    /// Example: {"a":{"string":["x","y"]}} becomes {"a":["x","y"]}, and {"a":{"string":"x"}}
    /// becomes {"a":["x"]}.
    /// </summary>
    public static string FixMalformedStringArraysInJson(string json)
    {
        // The array pattern allows only one level of nested brackets inside the array; deeper
        // nesting does not match and is left unchanged. Whitespace around the braces, key or colon
        // also prevents a match.
        json = System.Text.RegularExpressions.Regex.Replace(json, @"\{""string"":(\[(?:[^\[\]]|\[(?:[^\[\]])*\])*\])\}", "$1");

        // Then handle single strings: {"string":"value"} → ["value"]
        json = System.Text.RegularExpressions.Regex.Replace(json, @"\{""string"":""((?:[^""\\]|\\.)*)""\}", "[\"$1\"]");

        return json;
    }
    /// <summary>
    /// Copies the policy into the Hub shape, keeping the string ID inside Data and its Guid form on
    /// the wrapper. Null heartbeat, password reset, template and propagation parts become empty Hub
    /// configurations through the From helpers below.
    /// </summary>
    public static HubPamAccountLifecyclePolicy FromAccountLifecyclePolicy(AccountLifecyclePolicy policy)
    {
        if (policy is null)
        {
            return null;
        }

        return new HubPamAccountLifecyclePolicy
        {
            Id = policy.ID.ToGuid(),
            Data = new PamAccountLifecyclePolicy
            {
                Id = policy.ID,
                Name = policy.Name,
                IsBuiltIn = policy.IsBuiltIn,
                IsDefault = policy.IsDefault,
                CheckInAction = FromPamCheckInActionInfo(policy.CheckInAction),
                Heartbeat = FromPamHeartbeatInfo(policy.Heartbeat),
                ResetPassword = FromPamPasswordResetInfo(policy.PasswordReset),
                PasswordTemplate = FromPamPasswordTemplateInfo(policy.PasswordTemplate),
                Propagation = FromPamPropagationInfo(policy.Propagation),
            }
        };
    }

    /// <summary>
    /// Loads one entry by ID and returns, in order: the connection, whether the user may view
    /// passwords, whether the user may execute entries, a pending-checkout flag, an
    /// approved-checkout flag and a blocked flag. All entries of the vault are fetched and searched
    /// in memory. A missing or unreadable entry gives null with every flag false.
    /// </summary>
    public static (Connection, bool shouldShowEntry, bool hasPermissionToView, bool hasCheckoutPending, bool hasCheckoutApproved, bool isBlocked) GetBasicConnectionFromHubVault(HubClient hubClient, byte[] hubKey, Guid repositoryID, Guid connectionID, bool isPam = false, Guid? userID = null)
    {
        var allConnections = hubClient.GetEntries(repositoryID);
        var entry = allConnections.FirstOrDefault(c => c.Id == connectionID);

        if (entry is null)
        {
            return (null, false, false, false, false, false);
        }

        var connection = ConvertBasicEntryToConnection(entry, repositoryID, hubKey);

        if (connection is null)
        {
            return (null, false, false, false, false, false);
        }

        var hasCheckoutPending = false;
        var hasCheckoutApproved = false;

        // Checkout state is looked up only for PAM entries when a user ID is given; otherwise both
        // checkout flags stay false.
        if (isPam && userID != null)
        {
            var state = ResolveCheckoutStateForUser(hubClient.GetCheckoutAppprovalRequestsByEntry(repositoryID, entry.Id), (Guid)userID);
            hasCheckoutPending = state.Item1;
            hasCheckoutApproved = state.Item2;
        }

        // The key request inside ResolvePasswords is where the Hub can refuse access, and its
        // status code decides the early returns below.
        try
        {
            // The flag is static and shared by every caller. It is therefore set only around this
            // call and reset in finally, even when an exception escapes.
            Connection.ForceResolveSensitives = true;
            ResolvePasswords(hubClient, connection);
        }
        catch (ApiException ex)
        {
            //Needs this to ensure this as is accurately put in blocked mode
            _ = int.TryParse(ex.Response, out var reponseCode);

            // A 403 whose response body parses to 17 returns the connection with both permission
            // flags false but keeps the checkout flags. A 423 (Locked) returns it with every flag
            // false except blocked. Any other ApiException is swallowed, and the permission checks
            // below still run.
            if (ex.StatusCode == 403 && reponseCode == 17)
            {
                return (connection, false, false, hasCheckoutPending, hasCheckoutApproved, false);
            }
            else if (ex.StatusCode == 423)
            {
                return (connection, false, false, false, false, true);
            }
        }
        finally
        {
            Connection.ForceResolveSensitives = false;
        }

        // Both checks require the permanent permissions object and the temporary flag to be
        // present; the result is then the permanent flag OR the temporary one. Example: permanent
        // ViewPassword false and temporary true gives true. A null temporary ViewPassword gives
        // false even when the permanent flag is true.
        var hasPermissionToView =
                (entry.AggregatedUserPermissions != null &&
                entry.AggregatedUserTemporaryPermissions?.ViewPassword != null &&
                (entry.AggregatedUserPermissions.ViewPassword
                || entry.AggregatedUserTemporaryPermissions.ViewPassword.Value));

        var hasPermissionToExecuteEntries =
                (entry.AggregatedUserPermissions != null &&
                entry.AggregatedUserTemporaryPermissions?.ExecuteEntries != null &&
                (entry.AggregatedUserPermissions.ExecuteEntries
                || entry.AggregatedUserTemporaryPermissions.ExecuteEntries.Value));

        // The third element holds the execute-entries result, and the last element is false
        // because the entry was not blocked.
        return (connection, hasPermissionToView, hasPermissionToExecuteEntries, hasCheckoutPending, hasCheckoutApproved, false);
    }

    /// <summary>
    /// Returns only the entries that ConvertBasicEntryToConnection accepts. Other types and
    /// undecryptable entries are dropped without an error, so the list can be shorter than the
    /// vault.
    /// </summary>
    public static List<Connection> GetBasicConnectionsFromHubVault(HubClient hubClient, byte[] hubKey, Guid repositoryID)
    {
        var unlockedEntries = hubClient.GetEntries(repositoryID);
        var decodedEntries = new List<Connection>();

        foreach (var entry in unlockedEntries)
        {
            var connection = ConvertBasicEntryToConnection(entry, repositoryID, hubKey);

            if (connection is not null)
            {
                decodedEntries.Add(connection);
            }
        }

        return decodedEntries;
    }

    /// <summary>
    /// Runs the same loop over every entry type. A null client or null key gives an empty list
    /// rather than null.
    /// </summary>
    public static List<Connection> GetConnectionsFromHubVault(HubClient hubClient, byte[] hubKey, Guid repositoryID)
    {
        if (hubClient is null || hubKey is null)
        {
            return [];
        }

        var unlockedEntries = hubClient.GetEntries(repositoryID);
        var decodedEntries = new List<Connection>();

        foreach (var entry in unlockedEntries)
        {
            var connection = ConvertEntryToConnection(entry, repositoryID, hubKey);

            if (connection is not null)
            {
                decodedEntries.Add(connection);
            }
        }

        return decodedEntries;
    }

    /// <summary>
    /// Returns null when the client returns null; otherwise it returns the groups as an array.
    /// </summary>
    public static Group[] GetGroups(HubClient hubClient, Version serverVersion)
    {
        var result = hubClient.GetGroups();

        return result?.ToArray();
    }

    /// <summary>
    /// Errors come back in the tuple instead of being thrown, and (null, null) means there was no
    /// client. Only active vaults are kept, and only those that are PAM-typed or hold credential
    /// content.
    /// </summary>
    public static (Daldevel.Hub.Clients.Vault[], Exception) GetPamVaults(HubClient hubClient)
    {
        if (hubClient is null)
        {
            return (null, null);
        }

        try
        {
            return ([.. hubClient.GetVaultsV3()
                .Where(v => (v.Type == HubVaultType.Pam || v.VaultContentType == VaultContentType.CredentialVault) && v.State == VaultState.Active)], null);
        }
        catch (Exception ex)
        {
            return (null, ex);
        }
    }

    /// <summary>
    /// Exchanges the access token for a token id at the online account's address, then reads the user's services; with no
    /// token, given or of that signed-in user, it returns (null, null) without making any request.
    /// </summary>
    public static async Task<(UserService[] urls, Exception exception)> GetPasswordHubUrls(string cloudUrl, string username, string accessToken = null)
    {
        try
        {
            // Without a caller token, the signed-in account for the username is looked up. The
            // second argument is true for any cloudUrl that does not contain the host named in the
            // code.
            if (accessToken is null)
            {
                var authenticationInfo = Daldevel.RemoteDesktopManager.Business.LucidAuthentication.LucidAuthentication
                    .GetConnectedUserByUsername(username, !cloudUrl.Contains("cloud.daldevel.net"));

                accessToken = authenticationInfo?.BearerToken;
            }

            // If no token was given and no account was found, no request is made.
            if (accessToken is null)
            {
                return (null, null);
            }

            // Decompression is set on the handler so gzip and deflate responses arrive readable.
            // The handler is disposed with the client when the method ends.
            using var handler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            };
            using var httpClient = Utils.HttpUtils.CreateHttpClient(handler);

            // The trailing slash matters for Uri resolution: "host/" becomes "host/api/", and the
            // relative "login/jwt" then resolves under "api/". Without the slash, the last path
            // segment would be replaced instead.
            var cloudApiUri = $"{cloudUrl.TrimEnd('/')}/api/";

            httpClient.BaseAddress = new Uri(cloudApiUri);

            using var tokenRequestMessage = new HttpRequestMessage(HttpMethod.Post, "login/jwt");
            tokenRequestMessage.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);

            using var tokenResponse = await httpClient.SendAsync(tokenRequestMessage);
            // The response body is a JSON string literal; trimming the surrounding quotes leaves
            // the bare token ID.
            var tokenResponseStr = (await tokenResponse.Content.ReadAsStringAsync()).Trim('"');

            // Both headers go on the client defaults, so the following request carries the token
            // ID and the same bearer token.
            httpClient.DefaultRequestHeaders.Add("tokenId", tokenResponseStr);
            httpClient.SetBearerToken(accessToken);

            var urlsResponse = await httpClient.GetStreamAsync("user-services");
            string urlsResponseStr;

            using (var reader = new StreamReader(urlsResponse))
            {
                urlsResponseStr = await reader.ReadToEndAsync();
            }

            // The services sit in the Data property of a wrapper object. JSON that loads as null
            // leaves the result null.
            var services = JsonConvert.DeserializeObject<Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<UserService>>(urlsResponseStr)?.Data;

            return (services, null);
        }
        catch (Exception ex)
        {
            // Network, HTTP and parse errors all come back in the tuple, because every step runs
            // inside this try.
            return (null, ex);
        }
    }

    /// <summary>
    /// Starts from the user's direct vault permission and merges in the permission of each group
    /// that both contains the user and has an entry on the vault. A user with no direct entry gets
    /// null, and groups are then not consulted. userID must be a Guid string, because group
    /// membership is checked by parsing it.
    /// </summary>
    public static VaultPermission GetUserVaultPermission(string userID, Group[] groups, Daldevel.Hub.Clients.Vault vault)
    {
        if (!vault.VaultPermissions.Users.TryGetValue(userID, out var vaultPermission))
        {
            return null;
        }

        VaultPermission finalVaultPermission = vaultPermission;

        foreach (var group in groups)
        {
            if (group.UserIds.Contains(new Guid(userID)))
            {
                if (vault.VaultPermissions.Groups.ContainsKey(group.Id.ToString()))
                {
                    finalVaultPermission.Merge(vault.VaultPermissions.Groups[group.Id.ToString()]);
                }
            }
        }

        return finalVaultPermission;
    }

    /// <summary>
    /// Errors are returned in the tuple rather than thrown, and (null, null) means there was no
    /// client.
    /// </summary>
    public static (Daldevel.Hub.Clients.Vault, Exception) GetVault(HubClient hubClient, Guid vaultID, Version serverVersion)
    {
        if (hubClient is null)
        {
            return (null, null);
        }

        try
        {
            var result = hubClient.GetVault(vaultID);

            return (result, null);
        }
        catch (Exception ex)
        {
            return (null, ex);
        }
    }

    /// <summary>
    /// Lists the active shared vaults plus the current user's personal vault, matched by the user's
    /// VaultId; the personal vault's state is not checked. When no current user is returned, only
    /// active shared vaults are listed. Exceptions come back in the tuple.
    /// </summary>
    public static (Daldevel.Hub.Clients.Vault[], Exception) GetVaults(HubClient hubClient, Version serverVersion)
    {
        if (hubClient is null)
        {
            return (null, null);
        }

        try
        {
            var hubUser = hubClient.GetCurrentUser();
            var result = hubClient.GetVaultsV3();

            if (hubUser is not null)
            {
                return ([.. result.Where(v => (v.Type.IsShared() && v.State == VaultState.Active) || (v.Type == HubVaultType.Personal && v.Id == hubUser.VaultId))], null);
            }
            else
            {
                return ([.. result.Where(v => (v.Type.IsShared() && v.State == VaultState.Active))], null);
            }
        }
        catch (Exception ex)
        {
            return (null, ex);
        }
    }

    /// <summary>
    /// Posts a PAM task, then polls it every five seconds until IsTaskCompleted reports a terminal
    /// status or the token is cancelled, and passes the final task to onComplete. A task still
    /// Pending after a set number of polls is handed to onCancel instead.
    /// </summary>
    public static async Task<T> PollTaskResult<T>(HubClient client, PAMTask task, Func<PAMTask, T> onCancel, Func<PAMTask, T> onComplete, CancellationToken token)
    {
        var result = await client.PostPAMTaskAsync(task, token);
        var numberOfTry = 0;

        do
        {
            // The first poll happens five seconds after posting. Cancelling the token during the
            // delay makes Task.Delay throw TaskCanceledException instead of returning.
            await Task.Delay(5000, token);
            result = await client.GetTaskByIdAsync(result.Id, result.VaultId, token);
            numberOfTry++;

            if (numberOfTry++ >= 6 && result.Status == PAMTaskStatus.Pending)
            {
                return onCancel(result);
            }
        }
        while (!IsTaskCompleted<T>(result) && !token.IsCancellationRequested);

        // If the token is cancelled after a poll returns, the loop ends and onComplete receives a
        // task that may not be finished.
        return onComplete(result);
    }

    /// <summary>
    /// Returns (pending, approved) for the requests the given user created. A pending request
    /// returns (true, false) at once, even if an approved one came earlier: Approved followed by
    /// Pending gives (true, false). Requests without audit info never match. Null input gives
    /// (false, false).
    /// </summary>
    public static (bool, bool) ResolveCheckoutStateForUser(IEnumerable<CheckoutApprovalRequest> requests, Guid userID)
    {
        if (requests is null)
        {
            return (false, false);
        }

        var hasCheckoutApproved = false;

        foreach (var request in requests)
        {
            if (request.Audit?.CreatedBy != userID)
            {
                continue;
            }

            if (request.Status == CheckoutApprovalRequestStatus.Pending)
            {
                return (true, false);
            }

            if (request.Status == CheckoutApprovalRequestStatus.Approved)
            {
                hasCheckoutApproved = true;
            }
        }

        return (false, hasCheckoutApproved);
    }

    /// <summary>
    /// Decrypts the password fields in place. The given key strings are used only when both are
    /// present; if either is null or empty, both are fetched from the Hub for the connection's
    /// vault and ID, replacing the one that was given. RepositoryID must be a Guid string. When no
    /// password is encrypted, nothing happens and no request is made.
    /// </summary>
    public static void ResolvePasswords(HubClient hubClient, Connection connection, string passwordKeyString = null, string sensitiveKeyString = null)
    {
        if (!connection.IsAnyPasswordEncrypted())
        {
            return;
        }

        var vaultGuid = Guid.Parse(connection.RepositoryID);

        if (string.IsNullOrEmpty(passwordKeyString) || string.IsNullOrEmpty(sensitiveKeyString))
        {
            var keys = hubClient.GetEntryPasswordKey(vaultGuid, connection.ID);
            passwordKeyString = keys.PasswordKey;
            sensitiveKeyString = keys.SensitiveKey;
        }

        // Convert.FromBase64String throws FormatException on text that is not valid base64.
        byte[] passwordKey = Convert.FromBase64String(passwordKeyString);
        byte[] sensitiveKey = Convert.FromBase64String(sensitiveKeyString);

        connection.DecryptPasswords(passwordKey, sensitiveKey);
    }

    /// <summary>
    /// Follows the same pattern for sensitive fields only, with one key. The Hub is asked only when
    /// no key string is given.
    /// </summary>
    public static void ResolveSensitives(HubClient hubClient, Connection connection, string sensitiveKeyString = null)
    {
        if (!connection.IsAnySensitiveEncrypted())
        {
            return;
        }

        var vaultGuid = Guid.Parse(connection.RepositoryID);

        if (string.IsNullOrEmpty(sensitiveKeyString))
        {
            sensitiveKeyString = hubClient.GetEntrySensitiveKey(vaultGuid, connection.ID).SensitiveKey;
        }

        byte[] sensitiveKey = Convert.FromBase64String(sensitiveKeyString);

        connection.DecryptSensitives(sensitiveKey);
    }

    /// <summary>
    /// Builds the Hub discovery settings; a null configuration gives an empty one. A missing Azure
    /// search mode becomes All and a missing AWS credential mode becomes Iam, both mapped by name.
    /// </summary>
    public static Daldevel.Hub.Clients.PAMAccountDiscoveryConfiguration ToAccountDiscoveryConfiguration(ScanConfigurationDto configuration, byte[] hubKey)
    {
        if (configuration is null)
        {
            return new PAMAccountDiscoveryConfiguration();
        }

        // Containers are sent twice: as given in Groups, and each encrypted separately with hubKey
        // in EncryptedDomainContainers. IgnoreSystemUsers is true only when ScanOptions holds
        // idMin as the exact text 1000; a missing key falls back to "0" and gives false.
        return new PAMAccountDiscoveryConfiguration
        {
            Groups = configuration.Container,
            Roles = configuration.Roles,
            AzureSearchMode = ToHubEnum<AzureSearchMode>(configuration.AzureSearchMode.GetValueOrDefault(Server.ApiWrapper.Models.NetworkDiscovery.Enums.AzureSearchMode.All)),
            AwsCredentialMode = configuration.AWSCredentialMode != null ? ToHubEnum<AWSCredentialMode>(configuration.AWSCredentialMode) : AWSCredentialMode.Iam,
            // Encrypt sensitive fields
            EncryptedDomainContainers = configuration.Container?.Select(container =>
                Managed.EncryptWithKeyAsBase64String(container, hubKey)).ToList(),
            IgnoreSystemUsers = configuration.ScanOptions is not null && configuration.ScanOptions.GetValueOrDefault("idMin", "0") == 1000.ToString(),
        };
    }

    /// <summary>
    /// For a built-in policy, the stored name is looked up as a UI resource key, and a non-empty
    /// result replaces it; otherwise the stored name is kept. Null sub-configurations become empty
    /// info objects.
    /// </summary>
    public static AccountLifecyclePolicy ToAccountLifecyclePolicy(HubPamAccountLifecyclePolicy policy)
    {
        if (policy is null)
        {
            return null;
        }

        var name = policy.Data.Name;

        if (policy.Data.IsBuiltIn)
        {
            string value =  Daldevel.RemoteDesktopManager.Properties.UIResources.ResourceManager.GetString(policy.Data.Name);

            if (!string.IsNullOrEmpty(value))
            {
                name = value;
            }
        }

        return new AccountLifecyclePolicy
        {
            ID = policy.Id.ToString(),
            Name = name,
            IsBuiltIn = policy.Data.IsBuiltIn,
            IsDefault = policy.Data.IsDefault,
            CheckInAction = ToPamCheckInActionInfo(policy.Data.CheckInAction),
            Heartbeat = ToPamHeartbeatInfo(policy.Data.Heartbeat),
            PasswordReset = ToPamPasswordResetInfo(policy.Data.ResetPassword),
            PasswordTemplate = ToPamPasswordTemplateInfo(policy.Data.PasswordTemplate),
            Propagation = ToPamPropagationInfo(policy.Data.Propagation),
        };
    }
    
    /// <summary>
    /// A null ID or masked contact becomes an empty string. MFA type text that MapHubMfaType does
    /// not recognize becomes None.
    /// </summary>
    public static ConfiguredMfaMethod ToConfiguredMfaMethod(ConfiguredMfaMethodDto dto)
    {
        return new ConfiguredMfaMethod
        {
            Id = dto.MfaId ?? string.Empty,
            Type = MapHubMfaType(dto.MfaType),
            IsDefault = dto.IsDefault,
            MaskedContact = dto.MaskedValue ?? string.Empty
        };
    }

    /// <summary>
    /// Maps an enum between types by member name: value.ToString() is parsed into T,
    /// case-sensitively. A value with no named member prints as digits, and Enum.TryParse accepts
    /// any number, so such a value carries over numerically. A name that T lacks throws
    /// ArgumentOutOfRangeException, and a null value throws NullReferenceException.
    /// </summary>
    public static T ToHubEnum<T>(object value)
    {
        if (Enum.TryParse(typeof(T), value.ToString(), out var e))
        {
            return (T)e;
        }

        throw new ArgumentOutOfRangeException(nameof(value));
    }

    /// <summary>
    /// A null ID becomes Guid.Empty. Every enum goes through ToHubEnum, so a member name missing on
    /// the Hub side throws. Tri-state booleans go through ToHubTriStateBoolean.
    /// </summary>
    public static Daldevel.Hub.Clients.PamCheckoutPolicy ToHubModel(PamCheckoutPolicy policy)
    {
        if (policy is null)
        {
            return null;
        }

        return new Daldevel.Hub.Clients.PamCheckoutPolicy
        {
            Id = policy.ID ?? Guid.Empty,
            Name = policy.Name,
            IsDefault = policy.IsDefault,
            CheckoutMode = ToHubEnum<PamCheckoutMode>(policy.CheckoutMode),
            CheckoutReasonMode = ToHubEnum<CheckoutReasonMode>(policy.CheckoutReasonMode),
            CheckoutTicketNumberMode = ToHubEnum<CheckoutTicketNumberMode>(policy.CheckoutTicketNumberMode),
            CheckoutApprovalMode = ToHubEnum<CheckoutApprovalMode>(policy.CheckoutApprovalMode),
            CheckoutMFAMode = ToHubEnum<CheckoutMFAMode>(policy.CheckoutMFAMode),
            AllowCheckoutOwnerAsApprover = ToHubEnum<AllowCheckoutOwnerAsApproverOptions>(policy.AllowCheckoutOwnerAsApprover),
            CheckoutTime = policy.CheckoutTime,
            MaxCheckoutTime = policy.MaxCheckoutTime,
            TerminateSessionsOnCheckIn = ToHubTriStateBoolean(policy.TerminateSessionsOnCheckIn),
            AllowCheckoutExtensions = ToHubTriStateBoolean(policy.AllowCheckoutExtensions),
            RequireApprovalForExtensions = ToHubEnum<CheckoutApprovalMode>(policy.RequireApprovalForExtensions),
            MaxExtensionTime = policy.MaxExtensionTime,
        };
    }

    /// <summary>
    /// Dates, counts and the version are copied unchanged, and each day is mapped by name. A null
    /// DaysOfWeek stays null. ToRdmPamPasswordResetInfo performs the reverse conversion.
    /// </summary>
    public static HubPamPasswordResetInfo ToHubPamPasswordResetInfo(PamPasswordResetInfo info)
    {
        if (info is null)
        {
            return null;
        }

        return new HubPamPasswordResetInfo
        {
            DayOfWeek = ToHubEnum<Clients.DayOfWeek>(info.DayOfWeek),
            DaysOfWeek = info.DaysOfWeek?.Select(d => ToHubEnum<Clients.DayOfWeek>(d)).ToArray(),
            EndDate = info.EndDate,
            EveryX = info.EveryX,
            Position = ToHubEnum<RecurrencePosition>(info.Position),
            RecurrenceMode = ToHubEnum<RecurrenceMode>(info.RecurrenceMode),
            ScheduleAtDateTime = info.ScheduleAtDateTime,
            ScheduleFrequency = info.ScheduleFrequency,
            ScheduleFrequencyUnit = ToHubEnum<PamResetPasswordFrequencyUnit>(info.ScheduleFrequencyUnit),
            ScheduleMode = ToHubEnum<ResetPasswordScheduleMode>(info.ScheduleMode),
            StartDate = info.StartDate,
            StartDateTimeUtc = info.StartDateTimeUtc,
            Version = info.Version,
        };
    }

    /// <summary>
    /// The whole risk info, ID included, is encrypted into Data. The metadata is always marked
    /// active and not built-in, whatever the source holds.
    /// </summary>
    public static HubPamPrivilegedAccessRisk ToHubPamPrivilegedAccessRisk(
        PamPrivilegedAccessRiskInfo riskInfo,
        RemoteDesktopManager.PamConnectionType providerType,
        byte[] hubKey)
    {
        return new HubPamPrivilegedAccessRisk
        {
            Id = riskInfo.ID,
            Data = Managed.EncryptWithKeyAsBase64String(JsonManager.SaveObjectToString(riskInfo), hubKey),
            Metadata = new HubPamPrivilegedAccessRiskMetadata
            {
                Name = riskInfo.Name,
                ProviderType = ToHubEnum<PamConnectionType>(providerType),
                IsActive = true,
                IsBuiltIn = false
            }
        };
    }

    /// <summary>
    /// Name and IsDefault are copied into clear metadata, and the full template is encrypted into
    /// Data; ToSshJitTemplate reads it back.
    /// </summary>
    public static HubPamSshJitTemplate ToHubPamSshJitTemplate(SshJitTemplate template, byte[] hubKey)
    {
        return new HubPamSshJitTemplate
        {
            Id = template.ID.ToGuid(),
            Data = Managed.EncryptWithKeyAsBase64String(JsonManager.SaveObjectToString(template), hubKey),
            Metadata = new PamSshJitTemplateMetadata
            {
                IsDefault = template.IsDefault,
                Name = template.Name
            }
        };
    }

    /// <summary>
    /// Only Data is set, so the script info travels encrypted with no clear metadata.
    /// </summary>
    public static HubScriptInfo ToHubScriptInfo(PowershellScriptInfo info,
        byte[] hubKey)
    {
        return new HubScriptInfo
        {
            Data = Managed.EncryptWithKeyAsBase64String(JsonManager.SaveObjectToString(info), hubKey)
        };
    }

    /// <summary>
    /// Paired with ToRDMDefaultBoolean, which maps each of the three values back, so a round trip
    /// keeps the value. Unknown inputs become Off.
    /// </summary>
    public static TriStateBoolean ToHubTriStateBoolean(DefaultBoolean value)
    {
        return value switch
        {
            DefaultBoolean.Default => TriStateBoolean.Off,
            DefaultBoolean.True => TriStateBoolean.On,
            DefaultBoolean.False => TriStateBoolean.Mandatory,
            _ => TriStateBoolean.Off
        };
    }

    /// <summary>
    /// Null or empty data and a null decryption result both give null.
    /// </summary>
    public static PamPrivilegedAccessRiskInfo ToPrivilegedAccessRiskInfo(HubPamPrivilegedAccessRisk encrypted, byte[] hubKey)
    {
        if (encrypted is null || string.IsNullOrEmpty(encrypted.Data))
        {
            return null;
        }

        var info = Managed.DecryptWithKeyAsUtf8String(encrypted.Data, hubKey);

        var riskInfo = info is null ? null : JsonManager.LoadObjectFromString<PamPrivilegedAccessRiskInfo>(info);
        if (riskInfo is not null)
        {
            // The envelope's ID overrides whatever ID was stored in the encrypted JSON.
            riskInfo.ID = encrypted.Id;
        }
        return riskInfo;
    }

    /// <summary>
    /// The inverse of ToHubTriStateBoolean; unknown inputs become Default.
    /// </summary>
    public static DefaultBoolean ToRDMDefaultBoolean(TriStateBoolean value)
    {
        return value switch
        {
            TriStateBoolean.Off => DefaultBoolean.Default,
            TriStateBoolean.On => DefaultBoolean.True,
            TriStateBoolean.Mandatory => DefaultBoolean.False,
            _ => DefaultBoolean.Default
        };
    }

    /// <summary>
    /// Uses the same name-based mapping as ToHubEnum, with one substitution for PamCheckoutMode
    /// values that have no counterpart.
    /// </summary>
    public static T ToRDMEnum<T>(object value)
    {
        // The check runs on the source value. A value that prints as MandatoryOnElevationOnly or
        // as 3 is replaced with Never before parsing, so it is then mapped by the name Never.
        if (value is PamCheckoutMode)
        {
            // Account for unsupported enum value for mapping
            if (value.ToString() == "MandatoryOnElevationOnly" || value.ToString() == "3")
            {
                value = PamCheckoutMode.Never;
            }
        }

        if (Enum.TryParse(typeof(T), value.ToString(), out var e))
        {
            return (T)e;
        }

        throw new ArgumentOutOfRangeException(nameof(value));
    }

    /// <summary>
    /// The attribute tells nullable analysis that the result is non-null whenever hubPolicy is
    /// non-null. Enum mapping failures throw ArgumentOutOfRangeException.
    /// </summary>
    [return: System.Diagnostics.CodeAnalysis.NotNullIfNotNull("hubPolicy")]
    public static PamCheckoutPolicy ToRDMModel(Daldevel.Hub.Clients.PamCheckoutPolicy hubPolicy)
    {
        if (hubPolicy is null)
        {
            return null;
        }

        return new PamCheckoutPolicy
        {
            ID = hubPolicy.Id,
            Name = hubPolicy.Name,
            IsDefault = hubPolicy.IsDefault,
            CheckoutMode = ToRDMEnum<RemoteDesktopManager.PamCheckoutMode>(hubPolicy.CheckoutMode),
            CheckoutReasonMode = ToRDMEnum<RemoteDesktopManager.CheckoutReasonMode>(hubPolicy.CheckoutReasonMode),
            CheckoutTicketNumberMode = ToRDMEnum<RemoteDesktopManager.CheckoutTicketNumberMode>(hubPolicy.CheckoutTicketNumberMode),
            CheckoutApprovalMode = ToRDMEnum<RemoteDesktopManager.CheckoutApprovalMode>(hubPolicy.CheckoutApprovalMode),
            CheckoutMFAMode = ToRDMEnum<RemoteDesktopManager.CheckoutMFAMode>(hubPolicy.CheckoutMFAMode),
            AllowCheckoutOwnerAsApprover = ToRDMEnum<RemoteDesktopManager.AllowCheckoutOwnerAsApproverOptions>(hubPolicy.AllowCheckoutOwnerAsApprover),
            CheckoutTime = hubPolicy.CheckoutTime,
            MaxCheckoutTime = hubPolicy.MaxCheckoutTime,
            TerminateSessionsOnCheckIn = ToRDMDefaultBoolean(hubPolicy.TerminateSessionsOnCheckIn),
            AllowCheckoutExtensions = ToRDMDefaultBoolean(hubPolicy.AllowCheckoutExtensions),
            RequireApprovalForExtensions = ToRDMEnum<RemoteDesktopManager.CheckoutApprovalMode>(hubPolicy.RequireApprovalForExtensions),
            MaxExtensionTime = hubPolicy.MaxExtensionTime,
        };
    }

    /// <summary>
    /// The reverse of ToHubPamPasswordResetInfo, with days mapped to System.DayOfWeek. Null input
    /// gives null, which ToPamPasswordResetInfo uses to detect that the full record is absent.
    /// </summary>
    public static PamPasswordResetInfo ToRdmPamPasswordResetInfo(HubPamPasswordResetInfo info)
    {
        if (info is null)
        {
            return null;
        }

        return new PamPasswordResetInfo
        {
            DayOfWeek = ToRDMEnum<System.DayOfWeek>(info.DayOfWeek),
            DaysOfWeek = info.DaysOfWeek?.Select(d => ToRDMEnum<System.DayOfWeek>(d)).ToArray(),
            EndDate = info.EndDate,
            EveryX = info.EveryX,
            Position = ToRDMEnum<RemoteDesktopManager.RecurrencePosition>(info.Position),
            RecurrenceMode = ToRDMEnum<RemoteDesktopManager.RecurrenceMode>(info.RecurrenceMode),
            ScheduleAtDateTime = info.ScheduleAtDateTime,
            ScheduleFrequency = info.ScheduleFrequency,
            ScheduleFrequencyUnit = ToRDMEnum<RemoteDesktopManager.PamResetPasswordFrequencyUnit>(info.ScheduleFrequencyUnit),
            ScheduleMode = ToRDMEnum<RemoteDesktopManager.ResetPasswordScheduleMode>(info.ScheduleMode),
            StartDate = info.StartDate,
            StartDateTimeUtc = info.StartDateTimeUtc,
            Version = info.Version,
        };
    }

    /// <summary>
    /// info must be non-null; a null decryption result gives null.
    /// </summary>
    public static PowershellScriptInfo ToScriptInfo(HubScriptInfo info, byte[] hubKey)
    {
        var decodedResult = Managed.DecryptWithKeyAsUtf8String(info.Data, hubKey);

        return decodedResult is null ? null : JsonManager.LoadObjectFromString<PowershellScriptInfo>(decodedResult);
    }

    /// <summary>
    /// ID and IsDefault are set from the envelope after decryption, so the metadata flag wins over
    /// the value stored in Data.
    /// </summary>
    public static SshJitTemplate ToSshJitTemplate(HubPamSshJitTemplate encrypted, byte[] hubKey)
    {
        var json = Managed.DecryptWithKeyAsUtf8String(encrypted.Data, hubKey);

        var template = json == null ? null : JsonManager.LoadObjectFromString<SshJitTemplate>(json);
        if (template is not null)
        {
            template.ID = encrypted.Id.ToString();
            template.IsDefault = encrypted.Metadata.IsDefault;
        }
        return template;
    }

    /// <summary>
    /// Resolves a connection's lifecycle policy ID against the dictionary keyed by policy Guid. It
    /// returns false for a null connection, for an empty or non-Guid ID, and for an ID not in the
    /// dictionary.
    /// </summary>
    public static bool TryGetPolicyFromConnection(Connection connection, Dictionary<Guid, AccountLifecyclePolicy> policies, out AccountLifecyclePolicy matchingPolicy)
    {
        matchingPolicy = null;

        if (connection is null)
        {
            return false;
        }

        var policyIdString = connection.GetPamAccountLifecyclePolicy().PolicyID;

        // For this fixed ID, the dictionary is not searched by key. Instead, the first policy with
        // IsDefault set, in dictionary enumeration order, is chosen, and the method fails when
        // none has the flag.
        if (policyIdString == "14acd411-cada-4abd-b424-9a993df98374")
        {
            matchingPolicy = policies.Values.FirstOrDefault(v => v.IsDefault);

            return matchingPolicy is not null;
        }

        if (!string.IsNullOrEmpty(policyIdString) && Guid.TryParse(policyIdString, out Guid guidFromString) && policies.TryGetValue(guidFromString, out var valueFromGuid))
        {
            matchingPolicy = valueFromGuid;

            return true;
        }
        return false;
    }

    
    /// <summary>
    /// Check-in actions and the mode are mapped one by one, by name, into the Hub enums.
    /// </summary>
    private static PamCheckInActionConfiguration FromPamCheckInActionInfo(PamCheckInActionInfo info)
    {
        return new PamCheckInActionConfiguration
        {
            Actions = info.Actions.OrEmpty().Select(a =>
                ToHubEnum<CheckInAction>(a)).ToArray(),
            Mode = ToHubEnum<CheckInActionMode>(info.Mode)
        };
    }
    /// <summary>
    /// A null heartbeat gives an empty configuration. The date is written with DateTime.ToString,
    /// which uses the current culture, and ToPamHeartbeatInfo parses it back with
    /// DateTime.TryParse.
    /// </summary>
    private static PAMHeartbeatConfiguration FromPamHeartbeatInfo(PamHeartbeatInfo info)
    {
        if (info is null)
        {
            return new PAMHeartbeatConfiguration();
        }

        return new PAMHeartbeatConfiguration
        {
            Mode = ToHubEnum<HeartbeatScheduleMode>(info.ScheduleMode),
            FrequencyUnit = ToHubEnum<HeartbeatFrequencyUnit>(info.ScheduleFrequencyUnit),
            Frequency = info.ScheduleFrequency,
            ScheduleAtDateTime = info.ScheduleAtDateTime?.ToString(),
        };
    }
    /// <summary>
    /// Sends the schedule both as flat fields and as the full PasswordResetInfo.
    /// ToPamPasswordResetInfo prefers the full record and uses the flat fields only when that
    /// record is null.
    /// </summary>
    private static PamResetPasswordConfiguration FromPamPasswordResetInfo(PamPasswordResetInfo info)
    {
        if (info is null)
        {
            return new PamResetPasswordConfiguration();
        }

        return new PamResetPasswordConfiguration
        {
            ScheduleMode = ToHubEnum<ResetPasswordScheduleMode>(info.ScheduleMode),
            ScheduleFrequencyUnit = ToHubEnum<PamResetPasswordFrequencyUnit>(info.ScheduleFrequencyUnit),
            ScheduleFrequency = info.ScheduleFrequency,
            ScheduleAtDateTime = info.ScheduleAtDateTime?.ToString(),
            PasswordResetInfo = ToHubPamPasswordResetInfo(info)
        };
    }
    private static PamPasswordTemplateConfiguration FromPamPasswordTemplateInfo(PamPasswordTemplateInfo info)
    {
        if (info is null)
        {
            return new PamPasswordTemplateConfiguration();
        }

        return new PamPasswordTemplateConfiguration
        {
            Mode = ToHubEnum<PasswordTemplateMode>(info.Mode),
            TemplateID = info.TemplateID,
        };
    }
    /// <summary>
    /// A null propagation gives an empty configuration; otherwise the mode is mapped by name and
    /// the script IDs are carried over.
    /// </summary>
    private static PamPropagationConfiguration FromPamPropagationInfo(PamPropagationInfo info)
    {
        if (info is null)
        {
            return new PamPropagationConfiguration();
        }

        return new PamPropagationConfiguration
        {
            ResolutionMode = ToRDMEnum<PropagationResolutionMode>(info.Mode),
            ScriptConfigurationIds = info.ScriptConfigurationIds,
        };
    }
    /// <summary>
    /// Returns the path that ConvertConnectionToEntry compares against group paths. For a group,
    /// that is its ParentGroupName without trailing backslashes; for any other connection, it is
    /// the Group path as stored. Example: a group with parent name "A\" yields "A", and an entry in
    /// "A\B" yields "A\B".
    /// </summary>
    private static string GetParentGroup(Connection connection)
    {
        if (connection.ConnectionType == ConnectionType.Group)
        {
            return connection.ParentGroupName.TrimEnd('\\');
        }
        else
        {
            return connection.Group;
        }
    }
    /// <summary>
    /// Maps the Hub's MFA type text to the local enum. Matching is exact and case-sensitive, and
    /// null or unknown text gives None.
    /// </summary>
    private static TwoFactorAuthenticationType MapHubMfaType(string hubMfaType)
    {
        switch (hubMfaType)
        {
            case "App":
                return TwoFactorAuthenticationType.Google;
            case "Email":
                return TwoFactorAuthenticationType.Email;
            case "Sms":
                return TwoFactorAuthenticationType.Sms;
            case "Push":
                return TwoFactorAuthenticationType.Lucid;
            case "RecoveryCode":
                return TwoFactorAuthenticationType.Yubikey;
            case "SecurityKey":
                return TwoFactorAuthenticationType.Fido2;
            default:
                return TwoFactorAuthenticationType.None;
        }
    }
    /// <summary>
    /// A null configuration gives a new, empty info object rather than null.
    /// </summary>
    private static PamCheckInActionInfo ToPamCheckInActionInfo(PamCheckInActionConfiguration configuration)
    {
        if (configuration is null)
        {
            return new PamCheckInActionInfo();
        }

        return new PamCheckInActionInfo
        {
            Actions = configuration.Actions.OrEmpty().Select(a =>
                ToRDMEnum<RemoteDesktopManager.PamCheckInAction>(a)).ToArray(),
            Mode = ToHubEnum<RemoteDesktopManager.PamCheckInActionMode>(configuration.Mode)
        };
    }
    private static PamHeartbeatInfo ToPamHeartbeatInfo(PAMHeartbeatConfiguration configuration)
    {
        if (configuration is null)
        {
            return new PamHeartbeatInfo();
        }
        // On failure, DateTime.TryParse leaves DateTime.MinValue, so non-empty but unreadable text
        // becomes MinValue; only a null or empty string becomes null.
        _ = DateTime.TryParse(configuration.ScheduleAtDateTime, out var scheduleAtDateTime);
        return new PamHeartbeatInfo
        {
            ScheduleMode = ToRDMEnum<RemoteDesktopManager.HeartbeatScheduleMode>(configuration.Mode),
            ScheduleFrequencyUnit = ToRDMEnum<RemoteDesktopManager.HeartbeatFrequencyUnit>(configuration.FrequencyUnit),
            ScheduleFrequency = configuration.Frequency,
            ScheduleAtDateTime = string.IsNullOrEmpty(configuration.ScheduleAtDateTime) ? null : scheduleAtDateTime,
        };
    }
    /// <summary>
    /// A null configuration gives a new, empty info object rather than null.
    /// </summary>
    private static PamPasswordResetInfo ToPamPasswordResetInfo(PamResetPasswordConfiguration configuration)
    {
        if (configuration is null)
        {
            return new PamPasswordResetInfo();
        }

        // When the full record is present, it is returned as-is and the flat fields are ignored.
        var legacySupport = ToRdmPamPasswordResetInfo(configuration.PasswordResetInfo);

        if (legacySupport is not null)
        {
            return legacySupport;
        }

        // Uses the same parse rule as the heartbeat: unreadable non-empty text gives
        // DateTime.MinValue, and null or empty text gives null.
        _ = DateTime.TryParse(configuration.ScheduleAtDateTime, out var scheduleAtDateTime);

        return new PamPasswordResetInfo
        {
            ScheduleMode = ToRDMEnum<RemoteDesktopManager.ResetPasswordScheduleMode>(configuration.ScheduleMode),
            ScheduleFrequencyUnit = ToRDMEnum<RemoteDesktopManager.PamResetPasswordFrequencyUnit>(configuration.ScheduleFrequencyUnit),
            ScheduleFrequency = configuration.ScheduleFrequency,
            ScheduleAtDateTime = string.IsNullOrEmpty(configuration.ScheduleAtDateTime) ? null : scheduleAtDateTime,
        };
    }
    private static PamPasswordTemplateInfo ToPamPasswordTemplateInfo(PamPasswordTemplateConfiguration configuration)
    {
        if (configuration is null)
        {
            return new PamPasswordTemplateInfo();
        }

        return new PamPasswordTemplateInfo
        {
            Mode = ToRDMEnum<RemoteDesktopManager.PasswordTemplateMode>(configuration.Mode),
            TemplateID = configuration.TemplateID,
        };
    }
    /// <summary>
    /// A null configuration gives an empty info object; otherwise the mode is mapped by name and
    /// the script IDs are copied into a new array.
    /// </summary>
    private static PamPropagationInfo ToPamPropagationInfo(PamPropagationConfiguration configuration)
    {
        if (configuration is null)
        {
            return new PamPropagationInfo();
        }

        return new PamPropagationInfo
        {
            Mode = ToRDMEnum<RemoteDesktopManager.PropagationResolutionMode>(configuration.ResolutionMode),
            ScriptConfigurationIds = configuration.ScriptConfigurationIds.OrEmpty().ToArray(),
        };
    }

    /// <summary>
    /// Complete, Failed and Canceled are terminal. Pending and every other status keep
    /// PollTaskResult polling.
    /// </summary>
    internal static bool IsTaskCompleted<T>(PAMTask task)
    {
        return task.Status switch
        {
            PAMTaskStatus.Complete => true,
            PAMTaskStatus.Failed => true,
            PAMTaskStatus.Canceled => true,
            _ => false
        };
    }
}
