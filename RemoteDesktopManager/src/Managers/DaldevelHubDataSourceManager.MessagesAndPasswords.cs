/*
 * Bridges the app's messages, password templates, entry check-out state and encrypted entry values
 * to a hub data source, routing each call through the client and, for messages, the key that
 * GetClient and GetHubKey return for a data source ID. Outgoing messages and issue alerts have
 * their title and content encrypted with the hub key before posting. Incoming ones are decrypted
 * with the same key and mapped back, with their attached entries turned into connections. Password
 * templates are mapped field by field in both directions. The connection-wide resolve methods
 * first decrypt values a connection borrows from other entries, each with keys fetched for its
 * source, then decrypt the connection's own values with keys cached on connection.Hub, fetching
 * them only when absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using RemoteDesktopManager.Business.Shared.Models;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// Returns the current user's messages, newest first by audit creation date. The hub key
        /// and the user history map are read once and shared by every conversion in the Select.
        /// </summary>
        public static Business.DataSourceMessage[] GetCurrentUserMessages(Guid dataSourceID)
        {
            var hubKey = GetHubKey(dataSourceID);
            var hubClient = GetClient(dataSourceID);
            var userHistories = GetUserHistory(dataSourceID);

            return hubClient.GetMessages().OrderByDescending(m => m.Audit.CreatedDate)
                .Select(m => ConvertToRDMMessage(dataSourceID, m, hubKey, userHistories)).ToArray();
        }

        /// <summary>
        /// Posts one alert per recipient listed in the issue, so an issue with no recipients posts
        /// nothing. Each alert is a separate PostMessage call, so an exception part way through
        /// ends the loop after earlier recipients have already been posted to.
        /// </summary>
        public static void ReportIssue(Guid dataSourceId, Issue issue, Connection connection)
        {
            var hubClient = GetClient(dataSourceId);
            var hubKey = GetHubKey(dataSourceId);

            var hubAlerts = ConvertIssueToMessages(issue, connection, hubKey);

            foreach (var hubAlert in hubAlerts)
            {
                hubClient.PostMessage(hubAlert);
            }
        }

        /// <summary>
        /// Encrypts and posts a new message. When includesPassword is set, the message goes through
        /// the password-copy endpoint instead, which needs the connection's repository as a GUID.
        /// If connection is null or its RepositoryID is missing or not a GUID, TryParse leaves
        /// repositoryId at Guid.Empty and nothing is sent.
        /// </summary>
        public static void SendMessage(Guid dataSourceID, Business.DataSourceMessage message,
            bool includesPassword, Connection connection = null)
        {
            var hubKey = GetHubKey(dataSourceID);
            var hubClient = GetClient(dataSourceID);

            var hubMessage = ConvertToNewHubMessage(dataSourceID, message, hubKey);

            if (includesPassword)
            {
                Guid.TryParse(connection?.RepositoryID, out var repositoryId);
                if (repositoryId != Guid.Empty)
                {
                    hubClient.PostPasswordCopyInApp(hubMessage, repositoryId, connection?.ID);
                }
            }
            else
            {
                hubClient.PostMessage(hubMessage);
            }
        }

        /// <summary>
        /// Sends only the message ID and the read flag. A message whose ID is null is addressed as
        /// Guid.Empty.
        /// </summary>
        public static void UpdateMessage(Guid dataSourceID, Business.DataSourceMessage message)
        {
            var hubClient = GetClient(dataSourceID);
            var hubMessage = ConvertToHubMessage(message);
            hubClient.PutMessage(message.ID.GetValueOrDefault(), hubMessage);
        }

        /// <summary>
        /// Builds a portable entry for a connection, stamped with a vault version and a source
        /// entry ID. idMaping is inverted so that its values can be looked up by the connection's
        /// ID and its keys become the source ID. For example, the mapping {X -&gt; Y} with a
        /// connection whose ID prints as Y gives SourceEntryId from X, and an ID not in the map
        /// keeps the connection's own ID. Duplicate values in idMaping make ToDictionary throw
        /// ArgumentException.
        /// </summary>
        private static PortableEntry ConvertConnectionToPortableEntry(Connection connection, Guid repID,
            Connection[] connections, Dictionary<string, string> idMaping)
        {
            var inverseIdMapping = idMaping.ToDictionary(kv => kv.Value, k => k.Key);


            var portableEntry = new PortableEntry();
            var vault = GetVaultFromCache(connection.DataSourceID, repID);

            portableEntry.Entry = ConvertConnectionToEntryForMessage(connection.DataSourceID,
                connection.RepositoryID.ToGuid(), connection, connections);
            // The version stamped on the entry is that of the cached vault for repID, while the
            // entry itself is converted with the connection's own RepositoryID.
            portableEntry.Entry.Metadata.VaultVersion = vault.Version;

            portableEntry.SourceEntryId =
                inverseIdMapping.TryGetValue(connection.ID.ToString(), out var entryId)
                    ? entryId.ToGuid()
                    : connection.ID;
            portableEntry.SourceVaultId = connection.RepositoryID.ToGuid();

            return portableEntry;
        }


        /// <summary>
        /// Title and body are encrypted once, and the same ciphertext strings are reused in every
        /// recipient's alert. The title joins the ConnectionStatusBehavior_Broken resource string
        /// and the connection name with " : ".
        /// </summary>
        private static Message[] ConvertIssueToMessages(Issue issue, Connection connection, byte[] hubKey)
        {
            var hubAlerts = new List<Message>();
            var title =
                Cryptography.Managed.EncryptWithKeyAsBase64String(
                    BusinessResources.ConnectionStatusBehavior_Broken + " : " + connection.Name, hubKey);

            var messageBody = Cryptography.Managed.EncryptWithKeyAsBase64String(issue.Message, hubKey);
            foreach (var recipientId in issue.RecipientIds)
            {
                var hubAlert = new Message()
                {
                    ToUserId = recipientId,
                    IsRead = false,
                    Title = title,
                    Content = messageBody,
                    IsTemporary = false
                };
                hubAlerts.Add(hubAlert);
            }

            return hubAlerts.ToArray();
        }

        /// <summary>
        /// Gives the partial message that UpdateMessage sends: only Id and IsRead are set, and
        /// every other property stays at its default.
        /// </summary>
        private static Message ConvertToHubMessage(Business.DataSourceMessage dataSourceMessage)
        {
            var hubMessage = new Message()
            {
                Id = dataSourceMessage.ID.GetValueOrDefault(),
                IsRead = dataSourceMessage.IsRead,
            };
            return hubMessage;
        }

        /// <summary>
        /// Maps a new outgoing message to the hub shape, encrypting subject and body with the hub
        /// key. Without ExpiresOn the message is not temporary and ExpirationDate still receives
        /// the current local time. With ExpiresOn it is temporary until that time. IsHighPriority
        /// is true only for the High priority.
        /// </summary>
        private static Message ConvertToNewHubMessage(Guid dataSourceID,
            Business.DataSourceMessage dataSourceMessage, byte[] hubKey)
        {
            // Each attached connection is exported by its own hub call through GetPortableEntry.
            // OrderBy on ParentId == null sorts false before true, so entries with a parent come
            // first and root entries last. For example, with A having no parent and B having
            // parent A, the list is B, A.
            var hubMessage = new Message()
            {
                IsRead = dataSourceMessage.IsRead,

                ToUserId = dataSourceMessage.ToUserId,
                Title = Cryptography.Managed.EncryptWithKeyAsBase64String(dataSourceMessage.Subject, hubKey),
                Content = Cryptography.Managed.EncryptWithKeyAsBase64String(dataSourceMessage.Message, hubKey),
                IsTemporary = dataSourceMessage.ExpiresOn != null,
                ExpirationDate = dataSourceMessage.ExpiresOn ?? DateTime.Now,

                IsHighPriority = dataSourceMessage.Priority == SecureMessagePriority.High,


                Entries = (dataSourceMessage.Connections.Select(c => GetPortableEntry(dataSourceID, c))
                    .OrderBy(e => e.Entry.Metadata.ParentId == null)).ToList(),
            };
            return hubMessage;
        }

        /// <summary>
        /// Decrypts and maps one hub message. The sender name comes from the user history map and
        /// falls back to the lblUnknown label when the creator is not in it. ExpiresOn is set only
        /// for temporary messages.
        /// </summary>
        private static Business.DataSourceMessage ConvertToRDMMessage(Guid dataSourceID, Message hubMessage,
            byte[] hubKey, Dictionary<Guid, UserHistory> userHistories)
        {
            var entryList = hubMessage.Entries.ToList();
            // OrderByDescending on the same bool puts root entries first, the reverse of the order
            // used when sending. Every entry Id must be unique, or the ToDictionary below throws
            // ArgumentException.
            var entries = hubMessage.Entries.Select(e => e.Entry).OrderByDescending( //materialize enumerable
                entry => entry.Metadata.ParentId == null).ToList();

            var dataSourceMessage = new Business.DataSourceMessage()
            {
                ID = hubMessage.Id,
                Subject = Cryptography.Managed.DecryptWithKeyAsUtf8String(hubMessage.Title, hubKey),
                Message = Cryptography.Managed.DecryptWithKeyAsUtf8String(hubMessage.Content, hubKey),
                ToUserId = hubMessage.ToUserId,
                FromUserId = hubMessage.Audit.CreatedBy
            };
            dataSourceMessage.FromName =
                userHistories.TryGetValue(hubMessage.Audit.CreatedBy, out var userHistory)
                    ? userHistory.Name
                    : UIResources.lblUnknown;
            dataSourceMessage.SentOn = hubMessage.Audit.CreatedDate;
            dataSourceMessage.IsRead = hubMessage.IsRead;
            dataSourceMessage.IsReadLabel = (hubMessage.IsRead) ? "✓" : string.Empty;
            dataSourceMessage.ExpiresOn = hubMessage.IsTemporary ? hubMessage.ExpirationDate : (DateTime?)null;
            // Connections keep the hub's order from entryList rather than the sorted list. The
            // dictionary of all entries by Id is passed alongside each entry and is built again
            // for each one.
            dataSourceMessage.Connections = entryList.Select(entry =>
                    ConvertEntryToConnection(dataSourceID, entry.SourceVaultId, entry.Entry,
                        entries.ToDictionary(e => e.Id)))
                .ToList();
            dataSourceMessage.Priority = (hubMessage.IsHighPriority)
                ? SecureMessagePriority.High
                : SecureMessagePriority.Normal;

            return dataSourceMessage;
        }

        /// <summary>
        /// Asks the hub for an exportable copy of the connection's entry, making one client call
        /// per connection.
        /// </summary>
        private static PortableEntry GetPortableEntry(Guid dataSourceID, Connection connection)
        {
            var hubClient = GetClient(dataSourceID);
            var portableEntry = hubClient.GetEntryForExport(connection.RepositoryID.ToGuid(), connection.ID);

            return portableEntry;
        }

        public static void DeletePasswordTemplate(Guid dataSourceId, Guid templateId)
        {
            var hubClient = GetClient(dataSourceId);
            hubClient.DeletePasswordTemplate(templateId);
        }

        /// <summary>
        /// The hub's template list is requested when this method runs, but Select is deferred. The
        /// mapping therefore runs each time the result is enumerated and produces new
        /// PasswordConfiguration objects on every pass.
        /// </summary>
        public static IEnumerable<PasswordConfiguration> GetPasswordTemplates(Guid dataSourceID)
        {
            var hubClient = GetClient(dataSourceID);

            return hubClient.GetPasswordTemplates().Select(template =>
            {
                // Minimum counts are forced to 0 when their character class is off, and a missing
                // minimum also reads as 0. For example, DigitCharUsage true with MinDigitCharCount
                // null gives DigitsMin 0. Length is the passphrase length when a passphrase
                // configuration exists, otherwise MaxPasswordLength. Each of the three position
                // flags is true only when PberUsageOption equals that enum member's integer value.
                var configuration = new PasswordConfiguration()
                {
                    ID = template.Id.ToString(),
                    Name = template.Name,

                    Length = template.PassphraseConfiguration?.PassphraseLength ?? template.MaxPasswordLength,

                    IncludeLowerCase = template.LowercaseCharUsage,
                    LowerCaseMin = (template.LowercaseCharUsage)
                        ? template.MinLowercaseLetterCount ?? 0
                        : 0,

                    IncludeUpperCase = template.UppercaseCharUsage,
                    UpperCaseMin = (template.UppercaseCharUsage) ? template.MinUppercaseLetterCount ?? 0 : 0,

                    IncludeDigits = template.DigitCharUsage,
                    DigitsMin = (template.DigitCharUsage) ? template.MinDigitCharCount ?? 0 : 0,

                    CustomCharacters = template.CustomChars,
                    CustomCharactersMin =
                        (!string.IsNullOrEmpty(template.CustomChars)) ? template.MinCustomCharCount ?? 0 : 0,

                    IncludeSpecialChar = template.SymbolCharUsage,
                    SpecialCharMin = (template.SymbolCharUsage) ? template.MinSymbolCharCount ?? 0 : 0,
                    CustomExcludeCharacters = template.ExcludedChars,

                    IncludeCharFromBeginning = template.PberUsageOption == (int)PasswordExclusionRuleUsageOption.AtBeginning,
                    IncludeCharBetweenFirstAndLast = template.PberUsageOption == (int)PasswordExclusionRuleUsageOption.Inner,
                    IncludeCharFromLast = template.PberUsageOption == (int)PasswordExclusionRuleUsageOption.AtEnd,
                    ExcludeCharacters = template.PberChars,

                    PassphraseCapitalizeFirstLetter = template.PassphraseConfiguration?.PassphraseCapitalizeFirstLetter ?? false,
                    WordSeperator = template.PassphraseConfiguration?.WordSeperator,
                    PassphraseAppendNumberFrequency = template.PassphraseConfiguration?.PassphraseAppendNumberFrequency ?? 0,
                    PassphraseAppendNumber = template.PassphraseConfiguration?.PassphraseAppendNumber ?? false,
                    PassphraseDictionary = template.PassphraseConfiguration?.PassphraseDictionary,
                };

                return configuration;
            });
        }


        /// <summary>
        /// templateID selects the record that PutPasswordTemplate writes, while the body carries
        /// Guid.Parse(configuration.ID); the two are separate inputs. The returned value is the
        /// configuration's ID, not templateID.
        /// </summary>
        public static string SavePasswordTemplate(Guid dataSourceID, Guid templateID,
            PasswordConfiguration passwordConfiguration)
        {
            var hubClient = GetClient(dataSourceID);
            hubClient.PutPasswordTemplate(templateID, ConvertPasswordConfigurationToPasswordTemplate(passwordConfiguration));

            return passwordConfiguration.ID;
        }

        /// <summary>
        /// Reverses the GetPasswordTemplates mapping. Minimums become null when their class is off,
        /// and the custom minimum is null when CustomCharacters is empty. CustomCharUsage comes
        /// from CustomCharactersMin &gt; 0 alone. Guid.Parse throws ArgumentNullException for a
        /// null ID and FormatException for a non-GUID one.
        /// </summary>
        private static PasswordTemplate ConvertPasswordConfigurationToPasswordTemplate(
            PasswordConfiguration configuration)
        {
            var template = new PasswordTemplate()
            {
                Id = Guid.Parse(configuration.ID),
                Name = configuration.Name,
                MaxPasswordLength = configuration.Length,
                LowercaseCharUsage = configuration.IncludeLowerCase,
                MinLowercaseLetterCount = !configuration.IncludeLowerCase ? null : configuration.LowerCaseMin,
                UppercaseCharUsage = configuration.IncludeUpperCase,
                MinUppercaseLetterCount = !configuration.IncludeUpperCase ? null : configuration.UpperCaseMin,
                DigitCharUsage = configuration.IncludeDigits,
                MinDigitCharCount = !configuration.IncludeDigits ? null : configuration.DigitsMin,
                CustomChars = configuration.CustomCharacters,
                MinCustomCharCount = !string.IsNullOrEmpty(configuration.CustomCharacters)
                    ? configuration.CustomCharactersMin
                    : null,
                MinSymbolCharCount = !configuration.IncludeSpecialChar ? null : configuration.SpecialCharMin,
                SymbolCharUsage = configuration.IncludeSpecialChar,

                CustomCharUsage = configuration.CustomCharactersMin > 0,
                ExcludedChars = configuration.CustomExcludeCharacters,
                PasswordGeneratorMode = (int)configuration.Mode,
            };

            // A passphrase configuration is attached only in DiceWeb mode. PassphraseLength is
            // copied there separately, and Length goes to MaxPasswordLength in every mode.
            if ((PasswordGeneratorMode)template.PasswordGeneratorMode == PasswordGeneratorMode.DiceWeb)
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

        /// <summary>
        /// Decrypts a connection in place with keys stored as Base64 on the entry's metadata.
        /// Sensitive values are decrypted first, and only when a sensitive key is present.
        /// Passwords are decrypted only when a password key is present, with the sensitive key
        /// bytes passed as the second key; those bytes are a zero-length array when no sensitive
        /// key exists.
        /// </summary>
        public static void ResolveEntryTemplateSensitivesAndPasswords(Entry entry, Connection connection)
        {
            var sensitiveBytes = string.IsNullOrEmpty(entry.Metadata.SensitiveKey)
                ? Array.Empty<byte>()
                : Convert.FromBase64String(entry.Metadata.SensitiveKey);

            if (sensitiveBytes.Length != 0)
            {
                connection.DecryptSensitives(sensitiveBytes);
            }

            if (string.IsNullOrEmpty(entry.Metadata.PasswordKey)) return;

            var passwordBytes = Convert.FromBase64String(entry.Metadata.PasswordKey);
            connection.DecryptPasswords(passwordBytes, sensitiveBytes);
        }
        
        /// <summary>
        /// Resolves a single stored password value, returning plain values unchanged. Encrypted
        /// values carry source repository and connection IDs, which must parse as GUIDs, and that
        /// source's keys are fetched. The password key is tried first, and any exception falls back
        /// to the sensitive key. Either path returns the stored data when decryption yields null,
        /// and an exception from the fallback propagates.
        /// </summary>
        public static string ResolvePassword(Guid dataSourceID, string password)
        {
            var sensitiveProperty= Connection.LoadSensitivePropertyFromValue(password);
            if (!sensitiveProperty.IsEncrypted()) return password;
            
            var repositoryId = Guid.Parse(sensitiveProperty.SourceRepositoryId);
            var sourceConnectionId = Guid.Parse(sensitiveProperty.SourceConnectionId);

            var passwordInfo = GetConnectionPasswordInformation(dataSourceID, repositoryId, sourceConnectionId);

            var passwordKey = Convert.FromBase64String(passwordInfo.PasswordKey ?? string.Empty);
            var hubKey = Convert.FromBase64String(passwordInfo.SensitiveKey ?? string.Empty);

            try
            {
                return Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data,passwordKey) ?? sensitiveProperty.Data;
            }
            catch
            {
                return Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data,hubKey) ?? sensitiveProperty.Data;
            }
        }

        /// <summary>
        /// Decrypts a password from an older version of the connection with the key the hub holds
        /// for that version. Values that are not encrypted, or not of the Password type, come back
        /// as their raw Data. An empty key from the hub raises HubConnectionDecryptionException
        /// before any Base64 decoding.
        /// </summary>
        public static string ResolvePasswordHistory(Guid dataSourceID, Connection connection, string value, int version)
        {
            var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(value);

            if (!sensitiveProperty.IsEncrypted() || sensitiveProperty.Type != SensitivePropertyType.Password)
            {
                return sensitiveProperty.Data;
            }  
            var repositoryId = Guid.Parse(connection.RepositoryID);
            var sourceConnectionId = connection.ID;
            var client = GetClient(dataSourceID);
            var entryPassword = client.GetEntryHistoryPasswordKey(repositoryId, sourceConnectionId, version);

            EnsureValidForDecryption(entryPassword,connection);
            var passwordKey = Convert.FromBase64String(entryPassword.PasswordKey);

            return Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data,passwordKey);
        }
        /// <summary>
        /// Decrypts every password value of a connection. Foreign values are handled first with
        /// their source keys. The connection's own values then use the keys cached on
        /// connection.Hub; when either key is missing, both are fetched and cached together. A
        /// decryption failure is logged as a silent error naming the connection and is not
        /// rethrown.
        /// </summary>
        public static void ResolvePasswords(Guid dataSourceID, Connection connection)
        {
            DecryptForeignPasswords(dataSourceID, connection);

            if (!connection.IsAnyPasswordEncrypted()) return;

            if (connection.Hub.PasswordKey == null || connection.Hub.SensitiveKey == null)
            {
                var repositoryId = Guid.Parse(connection.RepositoryID);
                var passwordInfo = GetConnectionPasswordInformation(dataSourceID, repositoryId, connection.ID);

                var passwordKey = Convert.FromBase64String(passwordInfo.PasswordKey ?? string.Empty);
                var hubKey = Convert.FromBase64String(passwordInfo.SensitiveKey ?? string.Empty);

                connection.Hub.SensitiveKey = hubKey;
                connection.Hub.PasswordKey = passwordKey;
            }
            
            try
            {
                connection.DecryptPasswords(connection.Hub.PasswordKey, connection.Hub.SensitiveKey);
            }
            catch (Exception e)
            {
                BusinessManager.LogService.LogSilentError(connection.Name + " might be broken. \n " + e.Message);
            }
            
        }

        /// <summary>
        /// Resolves an attachment's password in place. An empty stored value is normalized to
        /// string.Empty, and a plain value is left as it is. The key lookup uses the connection's
        /// repository with the attachment's own ConnectionID, and an empty key throws
        /// HubAttachmentDecryptionException.
        /// </summary>
        public static void ResolvePasswords(Guid dataSourceID, Connection connection, AttachmentItem attachmentItem)
        {
            var item = Connection.LoadSensitivePropertyFromValue(attachmentItem.Password);

            if (string.IsNullOrEmpty(item.Data))
            {
                attachmentItem.Password = string.Empty;
                return;
            }

            if (!item.IsEncrypted()) return;

            var repositoryId = Guid.Parse(connection.RepositoryID);
            var sourceConnectionId = attachmentItem.ConnectionID;

            var client = GetClient(dataSourceID);
            var attachmentPassword = client.GetAttachmentPasswordKey(repositoryId, sourceConnectionId, attachmentItem.ID);
            EnsureValidForDecryption(attachmentPassword, attachmentItem);
            var passwordKey = Convert.FromBase64String(attachmentPassword.PasswordKey);

            attachmentItem.Password = Managed.DecryptWithKeyAsUtf8String(item.Data, passwordKey);
        }

        /// <summary>
        /// Resolves a single sensitive value with the sensitive key of the connection it came from.
        /// Unlike ResolvePassword, missing source IDs are logged and return an empty string instead
        /// of throwing. A null decryption result falls back to the stored data.
        /// </summary>
        public static string ResolveSensitive(Guid dataSourceId, string sensitive)
        {
            var item = Connection.LoadSensitivePropertyFromValue(sensitive);
            if (!item.IsEncrypted()) return sensitive;
            
            if (item.SourceRepositoryId == null || item.SourceConnectionId == null)
            {
                LogManager.LogSilentError("Hub resolve sensitive repoId or connectionId is null");
                return string.Empty;
            }
            
            var repositoryId = Guid.Parse(item.SourceRepositoryId);
            var sourceConnectionId = Guid.Parse(item.SourceConnectionId);

            
            
            var sensitiveInfo = GetConnectionSensitiveInformation(dataSourceId, repositoryId, sourceConnectionId);

            var hubKey = Convert.FromBase64String(sensitiveInfo.SensitiveKey ?? string.Empty);

            return Managed.DecryptWithKeyAsUtf8String(item.Data, hubKey) ?? item.Data;
            
        }
        
        /// <summary>
        /// Follows the same flow as ResolvePasswordHistory for values of the Sensitive type, using
        /// the versioned sensitive key. An empty key throws HubConnectionDecryptionException.
        /// </summary>
        public static string ResolveSensitiveHistory(Guid dataSourceID, Connection connection, string value, int version)
        {
            var item = Connection.LoadSensitivePropertyFromValue(value);

            if (!item.IsEncrypted() || item.Type != SensitivePropertyType.Sensitive)
            {
                return item.Data;
            }
            var repositoryId = Guid.Parse(connection.RepositoryID);
            var sourceConnectionId = connection.ID;
            var client = GetClient(dataSourceID);
            var sensitive = client.GetEntryHistorySensitiveKey(repositoryId, sourceConnectionId, version);

            EnsureValidForDecryption(sensitive,connection);
            var hubKey = Convert.FromBase64String(sensitive.SensitiveKey);

            return Managed.DecryptWithKeyAsUtf8String(item.Data, hubKey);
        }

        /// <summary>
        /// Works as the sensitive counterpart of ResolvePasswords: foreign values first, then the
        /// connection's own values with the cached sensitive key, which is fetched only when
        /// connection.Hub.SensitiveKey is null. There is no catch here, so decryption errors reach
        /// the caller.
        /// </summary>
        public static void ResolveSensitives(Guid dataSourceID, Connection connection)
        {
            DecryptForeignSensitives(dataSourceID, connection);
            
            if (!connection.IsAnySensitiveEncrypted()) return;

            if (connection.Hub.SensitiveKey == null)
            {
                var repositoryId = Guid.Parse(connection.RepositoryID);
                var sensitiveInfo = GetConnectionSensitiveInformation(dataSourceID, repositoryId, connection.ID);
                var hubKey = Convert.FromBase64String(sensitiveInfo.SensitiveKey ?? string.Empty);

                connection.Hub.SensitiveKey = hubKey;
            }


            connection.DecryptSensitives(connection.Hub.SensitiveKey);
        }

        /// <summary>
        /// Replaces each foreign password instance with its decrypted value, fetching the source
        /// connection's key pair once per foreign instance. Instances for which IsForeign is false
        /// are skipped and are handled by the cached-key step in ResolvePasswords.
        /// </summary>
        private static void DecryptForeignPasswords(Guid dataSourceID, Connection connection)
        {
            var passwordInstances = Connection.GetPasswordInstances(connection);
            
            foreach (var instance in passwordInstances)
            {
                if (!instance.IsForeign(connection)) continue;
                
                var sourceRepositoryId = Guid.Parse(instance.Property.SourceRepositoryId);
                var sourceConnectionId = Guid.Parse(instance.Property.SourceConnectionId);
                
                var passwordInfo = GetConnectionPasswordInformation(dataSourceID, sourceRepositoryId, sourceConnectionId);

                var passwordKey = Convert.FromBase64String(passwordInfo.PasswordKey ?? string.Empty);
                var hubKey = Convert.FromBase64String(passwordInfo.SensitiveKey ?? string.Empty);
                    
                connection.SetSensitivePropertyValueFromString(instance, connection.DecryptForeignSensitiveOrPassword(instance.Property, passwordKey, hubKey));
            }
        }

        /// <summary>
        /// Works like DecryptForeignPasswords, except that only the sensitive key is fetched and
        /// null is passed as the second key.
        /// </summary>
        private static void DecryptForeignSensitives(Guid dataSourceID, Connection connection)
        {
            var sensitiveInstances = Connection.GetSensitiveInstances(connection);
            
            foreach (var instance in sensitiveInstances)
            {
                if (!instance.IsForeign(connection)) continue;
                
                var sourceRepositoryId = Guid.Parse(instance.Property.SourceRepositoryId);
                var sourceConnectionId = Guid.Parse(instance.Property.SourceConnectionId);
                
                var sensitiveInfo = GetConnectionSensitiveInformation(dataSourceID, sourceRepositoryId, sourceConnectionId);

                var hubKey = Convert.FromBase64String(sensitiveInfo.SensitiveKey ?? string.Empty);

                connection.SetSensitivePropertyValueFromString(instance, connection.DecryptForeignSensitiveOrPassword(instance.Property, hubKey, null));
            }
        }

        /// <summary>
        /// Looks up the connection by ID and checks the key against it. When no connection is
        /// found, only a debug message is logged, no check is made and nothing is thrown.
        /// </summary>
        private static void EnsureValidForDecryption(EntryPassword password, Guid connectionID)
        {
            var connection = FindConnectionFromId(connectionID);
            if (connection == null)
            {
                LogManager.LogDebug($"HB -> Unable to find connection to check version.  Is it from another vault? {connectionID}");
            }
            else
            {
                EnsureValidForDecryption(password, connection);
            }
        }

        /// <summary>
        /// Serves as the sensitive-key counterpart of the overload above, with the same lookup and
        /// the same debug-only outcome when the connection is missing.
        /// </summary>
        private static void EnsureValidForDecryption(EntrySensitive sensitive, Guid connectionID)
        {
            var connection = FindConnectionFromId(connectionID);
            if (connection == null)
            {
                LogManager.LogDebug($"HB -> Unable to find connection to check version.  Is it from another vault? {connectionID}");
            }
            else
            {
                EnsureValidForDecryption(sensitive, connection);
            }
        }

        /// <summary>
        /// An attachment key that is null or empty throws an exception that carries the attachment.
        /// </summary>
        private static void EnsureValidForDecryption(AttachmentPassword password, AttachmentItem attachment)
        {
            if (string.IsNullOrEmpty(password.PasswordKey))
            {
                throw new HubAttachmentDecryptionException(attachment, MsgResources.PotentiallyCorruptedConnection);
            }
        }

        private static void EnsureValidForDecryption(EntryPassword password, Connection connection)
        {
            EnsureValidForDecryption(password.PasswordKey, connection);
        }

        private static void EnsureValidForDecryption(EntrySensitive sensitive, Connection connection)
        {
            EnsureValidForDecryption(sensitive.SensitiveKey, connection);
        }

        /// <summary>
        /// Holds the check shared by the entry key overloads. A null or empty key throws
        /// HubConnectionDecryptionException carrying the connection, which stops callers before
        /// Convert.FromBase64String runs.
        /// </summary>
        private static void EnsureValidForDecryption(string key, Connection connection)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new HubConnectionDecryptionException(connection, MsgResources.PotentiallyCorruptedConnection);
            }
        }

        /// <summary>
        /// Sends a check-in for the entry in the given vault through the data source's client.
        /// </summary>
        public static void CheckIn(Guid dataSourceId, Guid repositoryId, Guid connectionId)
        {
            var hubClient = GetClient(dataSourceId);
            hubClient.PutEntryStateCheckin(repositoryId, connectionId);
        }

        /// <summary>
        /// Builds a new entry state with a fresh Audit and sends it as the entry's check-out, keyed
        /// by both vault and entry ID.
        /// </summary>
        public static void CheckOut(Guid dataSourceId, Guid repositoryId, Guid connectionId, string comment, DateTime? expirationDate)
        {
            var hubClient = GetClient(dataSourceId);
            // The connection's name is copied into the checkout state; a connection that is not
            // found locally leaves it null. A null expirationDate is passed through unchanged.
            var connection = FindConnectionFromId(connectionId);
            var entryState = new EntryState { EntryId = connectionId, 
                VaultId = repositoryId, 
                CheckoutAudit = new Audit(), 
                EntryName = connection?.Name, 
                Comment = comment,
                ExpirationDate = expirationDate
            };
            hubClient.PutEntryStateCheckout(repositoryId, connectionId, entryState);
        }

        /// <summary>
        /// Asks the hub to delete the state record of the entry in the given vault.
        /// </summary>
        public static void DeleteEntryStates(Guid dataSourceId, Guid repositoryId, Guid connectionId)
        {
            var hubClient = GetClient(dataSourceId);
            hubClient.DeleteEntryState(repositoryId, connectionId);
        }
    }
}
