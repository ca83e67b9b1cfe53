/*
 * Wraps a per-data-source hub client for several jobs: handbook pages, secure messages, password
 * templates, and resolving encrypted passwords and sensitive values on connections. Most public
 * methods look up the client and the hub key from the data source ID on each call. Handbook pages
 * and message titles and bodies are encrypted with the hub key before they are sent and decrypted
 * with it after they are fetched. Passwords and sensitive values use per-entry keys fetched from
 * the hub; the connection-level resolvers store these keys on connection.Hub so later calls skip
 * the fetch. Foreign values, whose source repository and connection IDs point at another entry,
 * are decrypted with that source entry's keys before the connection's own values.
 */
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using RemoteDesktopManager.Business.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers;

public static partial class DaldevelHubDataSourceManager
{
    #region Message

    public static IEnumerable<ConnectionHandbookPage> GetHandbookPages(Guid dataSourceID, Guid repositoryID, Guid connectionID)
    {
        // Each page's Data arrives as ciphertext; the Select steps below are lazy, so decryption
        // and JSON parsing only run when the caller enumerates the result, and GetHubKey is called
        // once per page.
        var handBookpages = GetClient(dataSourceID).GetHandbookPages(repositoryID, connectionID);
        var encryptedPages = handBookpages.Select(handbookPage => Cryptography.Managed.DecryptWithKeyAsUtf8String(handbookPage.Data, GetHubKey(dataSourceID)));
        return encryptedPages.Select(JsonManager.LoadObjectFromString<ConnectionHandbookPage>);
    }

    public static ConnectionHandbookPage[] GetHandbookPagesWithFilter(Guid dataSourceID, Guid repositoryID, Guid connectionID, string filter)
    {
        // Matches the filter against each page's decrypted Data text, ignoring case under the
        // current culture; string.Contains with a comparison throws ArgumentNullException when
        // filter is null.
        return GetHandbookPages(dataSourceID, repositoryID, connectionID).Where(handpage => handpage.Data.Contains(filter, StringComparison.CurrentCultureIgnoreCase)).ToArray();
    }

    public static void UpdateHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, ConnectionHandbookPage handbook)
    {
        // The whole handbook object is serialized into Data, so the stored payload holds every
        // field, while Name stays readable next to the ciphertext.
        var handbookPage = new HandbookPage
        {
            Id = Guid.Parse(handbook.ID),
            Name = handbook.Name,
            Data = JsonManager.SaveObjectToString(handbook)
        };

        // Encryption must follow serialization: GetHandbookPages reverses these steps by
        // decrypting first and then parsing the JSON.
        handbookPage.Data = Cryptography.Managed.EncryptWithKeyAsBase64String(handbookPage.Data, GetHubKey(dataSourceID));
        GetClient(dataSourceID).PutHandbookPage(repositoryID, connectionID, handbookPage.Id, handbookPage);
    }

    public static void DeleteMessage(Guid dataSourceID, Guid messageID)
    {
        GetClient(dataSourceID).DeleteMessage(messageID);
    }

    public static DataSourceMessage[] GetCurrentUserMessages(Guid dataSourceID)
    {
        // The key, client and user history map are fetched once and reused for every message,
        // instead of once per message.
        var hubKey = GetHubKey(dataSourceID);
        var client = GetClient(dataSourceID);
        var userHistories = GetUserHistory(dataSourceID);
        // Messages come back newest first, ordered by the audit creation date.
        return client.GetMessages().OrderByDescending(m => m.Audit.CreatedDate).Select(m => ConvertToRDMMessage(dataSourceID, m, hubKey, userHistories)).ToArray();
    }

    public static void ReportIssue(Guid dataSourceId, Issue issue, Connection connection)
    {
        var client = GetClient(dataSourceId);
        var key = GetHubKey(dataSourceId);
        // Subject and body are encrypted once and shared by all recipients' copies; an issue with
        // no recipients posts nothing.
        var messages = ConvertIssueToMessages(issue, connection, key);
        foreach (var message in messages)
        {
            client.PostMessage(message);
        }
    }

    public static void SendMessage(Guid dataSourceID, DataSourceMessage message, bool includesPassword, Connection connection = null)
    {
        var key = GetHubKey(dataSourceID);
        var client = GetClient(dataSourceID);
        var hubMessage = ConvertToNewHubMessage(dataSourceID, message, key);
        // A message carrying a password goes through the password-copy endpoint, which needs the
        // repository. If the connection is null or its RepositoryID does not parse, TryParse
        // leaves Guid.Empty and nothing is posted.
        if (includesPassword)
        {
            Guid.TryParse(connection?.RepositoryID, out var repositoryId);
            if (repositoryId != Guid.Empty)
            {
                client.PostPasswordCopyInApp(hubMessage, repositoryId, connection?.ID);
            }
        }
        else
        {
            client.PostMessage(hubMessage);
        }
    }

    public static void UpdateMessage(Guid dataSourceID, DataSourceMessage message)
    {
        // Only the ID and the read flag are sent here, so this path changes message state, such as
        // marking it read, and not its content.
        GetClient(dataSourceID).PutMessage(message.ID, ConvertToHubMessage(message));
    }

    private static PortableEntry ConvertConnectionToPortableEntry(Connection connection, Guid repID, Connection[] connections, Dictionary<string, string> idMaping)
    {
        // Inverts the ID map so a connection's current ID can be traced back to the ID it was
        // mapped from. Two keys sharing one value make ToDictionary throw.
        var backwardMapping = idMaping.ToDictionary(kv => kv.Value, k => k.Key);

        var entry = new PortableEntry();
        var vault = GetVaultFromCache(connection.DataSourceID, repID);

        entry.Entry = ConvertConnectionToEntryForMessage(connection.DataSourceID, connection.RepositoryID.ToGuid(), connection, connections);
        entry.Entry.Metadata.VaultVersion = vault.Version;
        // Example: with idMaping {"A": "B"} and connection ID B, the backward map yields A, so
        // SourceEntryId is A; an ID missing from the map is used as is.
        entry.SourceEntryId = backwardMapping.TryGetValue(connection.ID.ToString(), out var clone) ? clone.ToGuid() : connection.ID;
        entry.SourceVaultId = connection.RepositoryID.ToGuid();
        return entry;
    }

    private static Message[] ConvertIssueToMessages(Issue issue, Connection connection, byte[] hubKey)
    {
        List<Message> messages = new List<Message>();
        // The subject is the localized broken-status text joined to the connection name with " :
        // ", encrypted with the hub key like the body.
        string subject = Cryptography.Managed.EncryptWithKeyAsBase64String(BusinessResources.ConnectionStatusBehavior_Broken + " : " + connection.Name, hubKey);
        string body = Cryptography.Managed.EncryptWithKeyAsBase64String(issue.Message, hubKey);

        foreach (var recipientId in issue.RecipientIds)
        {
            Message message = new Message
            {
                ToUserId = recipientId,
                IsRead = false,
                Title = subject,
                Content = body,
                IsTemporary = false
            };

            messages.Add(message);
        }

        return messages.ToArray();
    }

    private static Message ConvertToHubMessage(DataSourceMessage dataSourceMessage)
    {
        return new Message()
        {
            Id = dataSourceMessage.ID,
            IsRead = dataSourceMessage.IsRead,
        };
    }

    private static Message ConvertToNewHubMessage(Guid dataSourceID, DataSourceMessage dataSourceMessage, byte[] hubKey)
    {
        // A null ExpiresOn makes the message non-temporary, yet ExpirationDate is still set to the
        // current time because the hub field is filled either way.
        var message = new Message()
        {
            IsRead = dataSourceMessage.IsRead,
            ToUserId = dataSourceMessage.ToUserId,
            Title = Cryptography.Managed.EncryptWithKeyAsBase64String(dataSourceMessage.Subject, hubKey),
            Content = Cryptography.Managed.EncryptWithKeyAsBase64String(dataSourceMessage.Message, hubKey),
            IsTemporary = dataSourceMessage.ExpiresOn != null,
            ExpirationDate = dataSourceMessage.ExpiresOn ?? DateTime.Now,
            IsHighPriority = dataSourceMessage.Priority == SecureMessagePriority.High,
        };

        // Each attached connection is exported through one hub call. OrderBy on a bool puts false
        // first, so entries that have a parent come before those with no parent.
        message.Entries = dataSourceMessage.Connections.Select(c => GetPortableEntry(dataSourceID, c)).OrderBy(e => e.Entry.Metadata.ParentId == null).ToList();

        return message;
    }

    private static DataSourceMessage ConvertToRDMMessage(Guid dataSourceID, Message hubMessage, byte[] hubKey, Dictionary<Guid, UserHistory> userHistories)
    {
        // The original portable entries are kept so each connection can be rebuilt with its
        // SourceVaultId, while the separate entries list feeds the lookup by ID.
        var sourcePortableEntries = hubMessage.Entries.ToList();
        // Sorting is the reverse of sending: entries with no parent come first.
        var entries = hubMessage.Entries.Select(e => e.Entry).OrderByDescending(entry => entry.Metadata.ParentId == null).ToList();

        var dataSourceMessage = new DataSourceMessage()
        {
            ID = hubMessage.Id,
            Subject = Cryptography.Managed.DecryptWithKeyAsUtf8String(hubMessage.Title, hubKey),
            Message = Cryptography.Managed.DecryptWithKeyAsUtf8String(hubMessage.Content, hubKey),
            ToUserId = hubMessage.ToUserId,
            FromUserId = hubMessage.Audit.CreatedBy,
            FromName = userHistories.TryGetValue(hubMessage.Audit.CreatedBy, out var userHistory) ? userHistory.Name : UIResources.lblUnknown,
            SentOn = hubMessage.Audit.CreatedDate,
            IsRead = hubMessage.IsRead,
            IsReadLabel = hubMessage.IsRead ? "✓" : string.Empty,
            ExpiresOn = hubMessage.IsTemporary ? hubMessage.ExpirationDate : null,
            Connections = sourcePortableEntries.Select(entry => ConvertEntryToConnection(dataSourceID, entry.SourceVaultId, entry.Entry, entries.ToDictionary(e => e.Id))).ToList(),
            Priority = hubMessage.IsHighPriority ? SecureMessagePriority.High : SecureMessagePriority.Normal,
        };

        return dataSourceMessage;
    }

    private static PortableEntry GetPortableEntry(Guid dataSourceID, Connection connection)
    {
        var client = GetClient(dataSourceID);
        // The hub returns the entry in export form for the connection's repository, which is how
        // SendMessage attaches connections.
        return client.GetEntryForExport(connection.RepositoryID.ToGuid(), connection.ID);
    }

    #endregion Message

    #region Password Templates

    public static void DeletePasswordTemplate(Guid dataSourceId, Guid templateId)
    {
        GetClient(dataSourceId).DeletePasswordTemplate(templateId);
    }

    public static IEnumerable<PasswordConfiguration> GetPasswordTemplates(Guid dataSourceID)
    {
        return GetClient(dataSourceID).GetPasswordTemplates().Select(ConvertPasswordTemplateToPasswordConfiguration);
    }

    public static string SavePasswordTemplate(Guid dataSourceID, Guid templateID, PasswordConfiguration passwordConfiguration)
    {
        GetClient(dataSourceID).PutPasswordTemplate(templateID, ConvertPasswordConfigurationToPasswordTemplate(passwordConfiguration));
        // The ID returned comes from the configuration, not from the templateID argument used as
        // the storage key.
        return passwordConfiguration.ID;
    }

    private static PasswordTemplate ConvertPasswordConfigurationToPasswordTemplate(PasswordConfiguration configuration)
    {
        // Guid.Parse throws FormatException when the configuration ID is not a GUID. Each minimum
        // count is null when its character class is turned off.
        var template = new PasswordTemplate
        {
            Id = Guid.Parse(configuration.ID),
            Name = configuration.Name,
            MaxPasswordLength = configuration.Length,
            LowercaseCharUsage = configuration.IncludeLowerCase,
            MinLowercaseLetterCount = configuration.IncludeLowerCase ? configuration.LowerCaseMin : null,
            UppercaseCharUsage = configuration.IncludeUpperCase,
            MinUppercaseLetterCount = configuration.IncludeUpperCase ? configuration.UpperCaseMin : null,
            DigitCharUsage = configuration.IncludeDigits,
            MinDigitCharCount = configuration.IncludeDigits ? configuration.DigitsMin : null,
            CustomChars = configuration.CustomCharacters,
            MinCustomCharCount = !String.IsNullOrEmpty(configuration.CustomCharacters) ? configuration.CustomCharactersMin : null,
            MinSymbolCharCount = configuration.IncludeSpecialChar ? configuration.SpecialCharMin : null,
            SymbolCharUsage = configuration.IncludeSpecialChar,
            CustomCharUsage = configuration.CustomCharactersMin > 0,
            ExcludedChars = configuration.CustomExcludeCharacters,
            PasswordGeneratorMode = configuration.Mode,
        };

        // Passphrase settings are copied only in passphrase mode; in other modes
        // PassphraseConfiguration is not set here.
        if (template.PasswordGeneratorMode == PasswordGeneratorMode.Passphrase)
        {
            template.PassphraseConfiguration = new PassphraseGeneratorConfiguration()
            {
                PassphraseDictionary = configuration.PassphraseDictionary,
                PassphraseAppendNumber = configuration.PassphraseAppendNumber,
                PassphraseCapitalizeFirstLetter = configuration.PassphraseCapitalizeFirstLetter,
                WordSeperator = configuration.WordSeperator,
                PassphraseAppendNumberFrequency = configuration.PassphraseAppendNumberFrequency,
                PassphraseLength = configuration.PassphraseLength
            };
        }
        return template;
    }
    #endregion Password Templates

    #region Fetching

    public static void ResolveEntryTemplateSensitivesAndPasswords(Entry entry, Connection connection)
    {
        // A missing sensitive key becomes an empty array, which skips sensitive decryption but is
        // still passed to password decryption below.
        var sensitiveKey = string.IsNullOrEmpty(entry.Metadata.SensitiveKey) ? [] : Convert.FromBase64String(entry.Metadata.SensitiveKey);
        if (sensitiveKey.Length > 0)
        {
            connection.DecryptSensitives(sensitiveKey);
        }

        // Without a password key the passwords are left encrypted, though sensitives may already
        // be decrypted.
        if (string.IsNullOrEmpty(entry.Metadata.PasswordKey))
        {
            return;
        }

        var passwordKey = Convert.FromBase64String(entry.Metadata.PasswordKey);
        connection.DecryptPasswords(passwordKey, sensitiveKey);
    }

    public static string ResolvePassword(Guid dataSourceID, string password)
    {
        var property = Connection.LoadSensitivePropertyFromValue(password);

        // Values that are not encrypted are returned as given, with no hub call.
        if (!property.IsEncrypted())
        {
            return password;
        }

        var sourceRepositoryId = Guid.Parse(property.SourceRepositoryId);
        var sourceConnectionId = Guid.Parse(property.SourceConnectionId);

        var passwordInfo = GetConnectionPasswordInformation(dataSourceID, sourceRepositoryId, sourceConnectionId);
        // Missing keys become empty arrays, because Convert.FromBase64String of an empty string
        // returns zero bytes.
        var passwordKey = Convert.FromBase64String(passwordInfo.PasswordKey ?? String.Empty);
        var sensitiveKey = Convert.FromBase64String(passwordInfo.SensitiveKey ?? String.Empty);
        try
        {
            // Letting this here in case the base key and the combine key are swapped when it find the wrong key.
            return Cryptography.Managed.DecryptWithKeyAsUtf8String(property.Data, passwordKey) ?? property.Data;
        }
        catch
        {
            // When decryption with the password key throws, the sensitive key is tried. A null
            // result from either attempt falls back to the stored data as is.
            return Cryptography.Managed.DecryptWithKeyAsUtf8String(property.Data, sensitiveKey) ?? property.Data;
        }
    }
    public static string ResolvePasswordHistory(Guid dataSourceID, Connection connection, string value, int version)
    {
        var property = Connection.LoadSensitivePropertyFromValue(value);
        // Values that are not encrypted, or are not of password type, come back as their stored
        // data with no hub call.
        if (!property.IsEncrypted() || property.Type != SensitivePropertyType.Password)
        {
            return property.Data;
        }


        var repositoryId = Guid.Parse(connection.RepositoryID);
        var connectionId = connection.ID;

        // History values use the key of that specific version, not the entry's current key.
        var passwordInfo = GetClient(dataSourceID).GetEntryHistoryPasswordKey(repositoryId, connectionId, version);

        // Called with the fetched key information and the connection before the key is decoded and
        // used.
        EnsureValidForDecryption(passwordInfo, connection);

        var passwordKey = Convert.FromBase64String(passwordInfo.PasswordKey);
        return Cryptography.Managed.DecryptWithKeyAsUtf8String(property.Data, passwordKey);
    }

    public static void ResolvePasswords(Guid dataSourceID, Connection connection)
    {
        // Foreign passwords are resolved first with their source entries' keys, so the check below
        // only sees the connection's own encrypted values.
        DecryptForeignPasswords(dataSourceID, connection);

        if (!connection.IsAnyPasswordEncrypted())
        {
            return;
        }

        // Keys are fetched only when either one is missing, then stored on connection.Hub for
        // reuse by later calls and by ResolveSensitives.
        if (connection.Hub.PasswordKey == null || connection.Hub.SensitiveKey == null)
        {
            var repositoryId = Guid.Parse(connection.RepositoryID);

            var passwordInfo = GetConnectionPasswordInformation(dataSourceID, repositoryId, connection.ID);
            var passwordKey = Convert.FromBase64String(passwordInfo.PasswordKey ?? String.Empty);
            var sensitiveKey = Convert.FromBase64String(passwordInfo.SensitiveKey ?? String.Empty);

            connection.Hub.SensitiveKey = sensitiveKey;
            connection.Hub.PasswordKey = passwordKey;
        }

        try
        {
            // A failure is logged silently with the connection name and not thrown, so the
            // connection may keep some passwords encrypted.
            connection.DecryptPasswords(connection.Hub.PasswordKey, connection.Hub.SensitiveKey);
        }
        catch (Exception ex)
        {
            BusinessManager.LogService.LogSilentError(connection.Name + " might be broken. \n " + ex.Message);
        }
    }

    public static void ResolvePasswords(Guid dataSourceID, Connection connection, AttachmentItem attachmentItem)
    {
        var property = Connection.LoadSensitivePropertyFromValue(attachmentItem.Password);

        // An empty stored value clears the password to an empty string.
        if (String.IsNullOrEmpty(property.Data))
        {
            attachmentItem.Password = String.Empty;
            return;
        }

        // An unencrypted password is left in attachmentItem.Password unchanged.
        if (!property.IsEncrypted())
        {
            return;
        }

        var repositoryId = Guid.Parse(connection.RepositoryID);
        var connectionId = attachmentItem.ConnectionID;

        // The repository comes from the connection, but the entry ID comes from the attachment,
        // and the key is specific to that attachment.
        var passwordInfo = GetClient(dataSourceID).GetAttachmentPasswordKey(repositoryId, connectionId, attachmentItem.ID);

        EnsureValidForDecryption(passwordInfo, attachmentItem);

        var passwordKey = Convert.FromBase64String(passwordInfo.PasswordKey);

        attachmentItem.Password = Cryptography.Managed.DecryptWithKeyAsUtf8String(property.Data, passwordKey);
    }

    public static string ResolveSensitive(Guid dataSourceId, string sensitive)
    {
        var property = Connection.LoadSensitivePropertyFromValue(sensitive);

        if (!property.IsEncrypted())
        {
            return sensitive;
        }

        // Without source IDs the key owner cannot be found, so the error is logged and an empty
        // string is returned instead of the ciphertext.
        if (property.SourceRepositoryId == null || property.SourceConnectionId == null)
        {
            LogManager.LogSilentError("Hub resolve sensitive repoId or connectionId is null");
            return String.Empty;
        }

        var sourceRepositoryId = Guid.Parse(property.SourceRepositoryId);
        var sourceConnectionId = Guid.Parse(property.SourceConnectionId);

        var sensitiveInfo = GetConnectionSensitiveInformation(dataSourceId, sourceRepositoryId, sourceConnectionId);
        var sensitiveKey = Convert.FromBase64String(sensitiveInfo.SensitiveKey ?? String.Empty);

        // A null decryption result falls back to the stored data.
        return Cryptography.Managed.DecryptWithKeyAsUtf8String(property.Data, sensitiveKey) ?? property.Data;
    }

    public static string ResolveSensitiveHistory(Guid dataSourceID, Connection connection, string value, int version)
    {
        var property = Connection.LoadSensitivePropertyFromValue(value);
        // Only encrypted values of property type are decrypted; all others return their stored
        // data.
        if (!property.IsEncrypted() || property.Type != SensitivePropertyType.Property)
        {
            return property.Data;
        }

        var repositoryId = Guid.Parse(connection.RepositoryID);
        var connectionId = connection.ID;

        var sensitiveInfo = GetClient(dataSourceID).GetEntryHistorySensitiveKey(repositoryId, connectionId, version);

        EnsureValidForDecryption(sensitiveInfo, connection);

        var sensitiveKey = Convert.FromBase64String(sensitiveInfo.SensitiveKey);
        return Cryptography.Managed.DecryptWithKeyAsUtf8String(property.Data, sensitiveKey);
    }

    public static void ResolveSensitives(Guid dataSourceID, Connection connection)
    {
        // Foreign sensitives are decrypted first with their own source keys, as ResolvePasswords
        // does for passwords.
        DecryptForeignSensitives(dataSourceID, connection);

        if (!connection.IsAnySensitiveEncrypted())
        {
            return;
        }

        // Only the sensitive key is needed here; once stored on connection.Hub it is reused,
        // including by ResolvePasswords when the password key is also there.
        if (connection.Hub.SensitiveKey == null)
        {
            var repositoryId = Guid.Parse(connection.RepositoryID);

            var sensitiveInfo = GetConnectionSensitiveInformation(dataSourceID, repositoryId, connection.ID);
            var sensitiveKey = Convert.FromBase64String(sensitiveInfo.SensitiveKey ?? String.Empty);

            connection.Hub.SensitiveKey = sensitiveKey;
        }

        connection.DecryptSensitives(connection.Hub.SensitiveKey);
    }

    private static void DecryptForeignPasswords(Guid dataSourceID, Connection connection)
    {
        var instances = Business.Connection.GetPasswordInstances(connection);
        foreach (var instance in instances)
        {
            // Values owned by this connection are skipped and left for the connection's own key.
            if (!instance.IsForeign(connection))
            {
                continue;
            }

            var sourceRepositoryId = Guid.Parse(instance.Property.SourceRepositoryId);
            var sourceConnectionId = Guid.Parse(instance.Property.SourceConnectionId);

            // Keys are fetched from the source entry for each foreign value, with no caching
            // across values that share a source.
            var passwordInfo = GetConnectionPasswordInformation(dataSourceID, sourceRepositoryId, sourceConnectionId);
            var passwordKey = Convert.FromBase64String(passwordInfo.PasswordKey ?? String.Empty);
            var sensitiveKey = Convert.FromBase64String(passwordInfo.SensitiveKey ?? String.Empty);

            // The decrypted text is written back into the same property instance in place.
            connection.SetSensitivePropertyValueFromString(instance, connection.DecryptForeignSensitiveOrPassword(instance.Property, passwordKey, sensitiveKey));
        }
    }

    private static void DecryptForeignSensitives(Guid dataSourceID, Connection connection)
    {
        var instances = Business.Connection.GetSensitiveInstances(connection);
        foreach (var instance in instances)
        {
            if (!instance.IsForeign(connection))
            {
                continue;
            }

            var sourceRepositoryId = Guid.Parse(instance.Property.SourceRepositoryId);
            var sourceConnectionId = Guid.Parse(instance.Property.SourceConnectionId);

            var sensitiveInfo = GetConnectionSensitiveInformation(dataSourceID, sourceRepositoryId, sourceConnectionId);
            var sensitiveKey = Convert.FromBase64String(sensitiveInfo.SensitiveKey ?? String.Empty);

            // Only the sensitive key is passed, unlike the password path, which also passes the
            // password key.
            connection.SetSensitivePropertyValueFromString(instance, connection.DecryptForeignSensitiveOrPassword(instance.Property, sensitiveKey));
        }
    }

    private static void EnsureValidForDecryption(EntryPassword password, Guid connectionID)
    {
        // The connection is looked up by ID; when none is found only a debug line is logged and no
        // check is made.
        var search = FindConnectionFromId(connectionID);
        if (search == null)
        {
            LogManager.LogDebug("HB -> Unable to find connection to check version.  Is it from another vault? " + connectionID);
            return;
        }
        // A found connection is passed on to the overload that takes the connection.
        EnsureValidForDecryption(password, search);
    }

    #endregion Fetching
}
