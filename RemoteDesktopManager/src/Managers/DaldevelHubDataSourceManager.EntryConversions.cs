/*
 * Converts connections to Hub vault entries and back, and maps Hub permissions, overrides,
 * deleted, opened and recent entries to local types. The outgoing paths sanitize a connection,
 * pick its parent id, serialize it to JSON and encrypt it with the data source's key from
 * GetHubKey. The incoming paths decrypt the entry data, then overwrite identity fields from the
 * entry envelope. The transfer path also manages per-entry sensitive and password keys through
 * connectionsCache and encrypts those fields before serializing. Every connection-building variant
 * goes through ConvertEntryToCommonConnection and then adds group, parent or complexity data as
 * its inputs allow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.Cryptography;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// The PAM part of an entry's Hub metadata: its account kind and, for an any-identity account,
        /// the provider template it follows; null for an entry that is no PAM account.
        /// </summary>
        internal static PamEntryMetadata ToPAMEntryMetada(this Connection connection)
        {
            // A null connection also lands here, because the null-conditional yields null, which
            // is not PAM; so both null and non-PAM connections get no PAM metadata.
            if (connection?.ConnectionType != ConnectionType.PAM)
            {
                return null;
            }

            // An AnyIdentityTemplateID that is null, empty or not a valid Guid string fails
            // TryParse and leaves AnyIdentityTemplateId null instead of throwing.
            return new PamEntryMetadata
            {
                PamType = (int)connection.PAM.PamType,
                AnyIdentityTemplateId = Guid.TryParse(connection.PAM.AnyIdentityTemplateID, out var templateId) ? templateId : null,
            };
        }

        /// <summary>
        /// Builds a v1.1 entry whose key pair travels in the metadata as Base64. The connection's
        /// own sensitive and password fields are not re-encrypted here; the whole JSON is encrypted
        /// only with the hub key.
        /// </summary>
        private static Entry ConvertConnectionToEntryForMessage(Guid dataSourceID, Guid destinationRepositoryId, Connection connection, Connection[] currentConnections)
        {
            // The rest of the method edits the object returned by Clone rather than the passed
            // connection. PAM, ParentID and Shortcut are still read from the passed connection
            // further down.
            Connection connectionToConvert = connection.Clone(true, true);
            connectionToConvert.RepositoryID = destinationRepositoryId.ToString();

            SanitizeConnectionForHub(connectionToConvert);

            var entry = new Entry
            {
                Id = connectionToConvert.ID,
                Metadata = new EntryMetadata
                {
                    Name = string.IsNullOrEmpty(connectionToConvert.Name) ? connectionToConvert.ConnectionType.ToString() : connectionToConvert.Name,
                    Type = connectionToConvert.ConnectionType.ToEntryType(),
                    ConnectionType = (int) connectionToConvert.ConnectionType,
                    VaultVersion = VaultVersion.v1_1,
                    ProtectPermissions = true
                }
            };

            // ProviderId is copied only when set, so a null provider leaves the metadata's default
            // untouched.
            if (connection.PAM.ProviderId != null)
            {
                entry.Metadata.ProviderId = connection.PAM.ProviderId;
            }

            entry.Metadata.Pam = connection.ToPAMEntryMetada();

            // DecryptHubConnectionKeys fills Hub.SensitiveKey and Hub.PasswordKey, which the next
            // two lines read. Both must run after this call.
            DecryptHubConnectionKeys(dataSourceID,connectionToConvert);
            entry.Metadata.SensitiveKey = connectionToConvert.Hub.SensitiveKey.EncodeToBase64String();
            entry.Metadata.PasswordKey = connectionToConvert.Hub.PasswordKey.EncodeToBase64String();
            
            // An explicit ParentID wins. Otherwise the parent is searched in currentConnections,
            // and with no list the entry gets no parent.
            if (!string.IsNullOrEmpty(connection.ParentID))
            {
                entry.Metadata.ParentId = connection.ParentID.ToGuid();
            }
            else
            {
                entry.Metadata.ParentId = currentConnections != null
                    ? FindParentConnectionId(currentConnections, connection)
                    : null;
            }

            // A link entry carries only the id of its shortcut's source as TargetEntryId and has
            // no encrypted Data. Every other type stores the full serialized connection.
            if (entry.Metadata.Type == EntryType.Link)
            {
                entry.Metadata.TargetEntryId = connection.Shortcut.SourceID.ToGuid();
            }
            else
            {
                var data = JsonManager.SaveObjectToString(connectionToConvert);
                entry.Data = data.EncryptWithKeyAsBase64String(GetHubKey(dataSourceID));
            }
            return entry;
        }

        /// <summary>
        /// Despite its null default, a connection must be passed, since the first statement
        /// dereferences it. Unlike the message path, this method changes the passed object itself
        /// (RepositoryID, encrypted fields, authorizer list). It builds a v1.6 entry carrying
        /// permissions and version.
        /// </summary>
        private static Entry ConvertConnectionToEntryForTransfer(Guid dataSourceID, Guid sourceRepositoryID, Guid? destinationRepositoryId = null, Connection connection = null, bool excludeSensitivesOrPasswords = false, Connection[] currentConnections = null)
        {       
            // The source repository is set before sanitizing and building metadata. It is replaced
            // by the destination further down, so the key cache lookup uses the destination id
            // when one is given.
            connection.RepositoryID = sourceRepositoryID.ToString();

            SanitizeConnectionForHub(connection);

            var entry = new Entry
            {
                Id = connection.ID,
                Metadata = new EntryMetadata
                {
                    Name = string.IsNullOrEmpty(connection.Name) ? connection.ConnectionType.ToString() : connection.Name,
                    Type = connection.ConnectionType.ToEntryType(),
                    ConnectionType = (int)connection.ConnectionType,
                    VaultVersion = VaultVersion.v1_6,
                    Permissions = ConvertHubEntryPermissionsToEntryPermissions(connection.Hub.HubEntryPermissions),
                    Version = connection.Hub.Version
                }
            };

            if (connection.PAM.ProviderId != null)
            {
                entry.Metadata.ProviderId = connection.PAM.ProviderId;
            }

            entry.Metadata.Pam = connection.ToPAMEntryMetada();

            // DateTime.Now is local time, not UTC.
            if (connection.Hub.HasPasswordChanged)
            {
                entry.Metadata.PasswordChanged = DateTime.Now;
            }

            if (destinationRepositoryId.HasValue)
            {
                connection.RepositoryID = destinationRepositoryId.Value.ToString();
            }

            if (!string.IsNullOrEmpty(connection.ParentID))
            {
                entry.Metadata.ParentId = connection.ParentID.ToGuid();
            }
            else
            {
                entry.Metadata.ParentId = currentConnections != null
                    ? FindParentConnectionId(currentConnections, connection)
                    : null;
            }
            
            if (entry.Metadata.Type == EntryType.Link)
            {
                entry.Metadata.TargetEntryId = connection.Shortcut.SourceID.ToGuid();
            }
            else
            {
                if (!excludeSensitivesOrPasswords)
                {
                    // Keys are cached per data source and repository. A repository with nothing
                    // cached yet acts as an empty map, so every connection in it counts as new.
                    var connectionRepositoryId = connection.RepositoryID.ToGuid();
                    var vaultCachedConnections = connectionsCache.Contains(dataSourceID, connectionRepositoryId) ? connectionsCache.Get(dataSourceID, connectionRepositoryId) : new Dictionary<Guid, Connection>();

                    EntrySensitive entrySensitive = null;
                    EntryPassword entryPassword = null;
                    
                    // A PasswordPro entry whose password is already encrypted skips all key
                    // handling and is serialized as it is.
                    if (connection.ConnectionType != ConnectionType.PasswordPro || !IsPasswordEncrypted(connection.PAM.Password))
                    {
                        // New keys are made for every PasswordPro entry and for any connection not
                        // yet in the vault cache. A cached non-PasswordPro connection reuses its
                        // stored keys: for example, an edited cached RDP entry takes the else
                        // branch, leaves both variables null and then gets them from the cache
                        // below.
                        if (connection.ConnectionType == ConnectionType.PasswordPro || !vaultCachedConnections.ContainsKey(connection.ID))
                        {
                            var sensitiveKey = Managed.GenerateKey();
                            var passwordKey = Managed.GenerateKey();
                            entry.Metadata.SensitiveKey = sensitiveKey.EncodeToBase64String();
                            entry.Metadata.PasswordKey = passwordKey.EncodeToBase64String();

                            // The new keys are cached before any field is encrypted, so the cache
                            // holds the keys that match the data sent with this entry.
                            entrySensitive = CacheConnectionSensitiveKey(sensitiveKey, dataSourceID, connectionRepositoryId, connection.ID);
                          
                            entryPassword = CacheConnectionPasswordKey(passwordKey, sensitiveKey, dataSourceID, connectionRepositoryId, connection.ID);
                        }
                        else
                        {
                            // ResolveSensitives and ResolvePasswords run before EncryptSensitives
                            // and EncryptPasswords, so the fields are encrypted with the cached
                            // keys fetched next.
                            ResolveSensitives(dataSourceID, connection);
                            ResolvePasswords(dataSourceID, connection);
                        }

                        // Reached with null values only from the reuse branch. After this step
                        // both values are read without a null check.
                        if (entryPassword == null || entrySensitive == null)
                        {
                            entrySensitive = GetConnectionSensitiveInformation(dataSourceID, connectionRepositoryId,  connection.ID);
                            entryPassword = GetConnectionPasswordInformation(dataSourceID, connectionRepositoryId, connection.ID);
                        }

                        connection.EncryptSensitives(entrySensitive.ToSensitiveKeyBytes());
                        connection.EncryptPasswords(entryPassword.ToPasswordKeyBytes());
                    }
                }

                //Hub should not send temporary access authorizer list
                connection.Security.TemporaryAccessAuthorizerIDs = Array.Empty<string>();

                // Serialization happens after the authorizer list is cleared and the fields are
                // encrypted, so the hub-key layer wraps the already key-encrypted fields.
                var data = JsonManager.SaveObjectToString(connection);
                entry.Data = data.EncryptWithKeyAsBase64String(GetHubKey(dataSourceID));
            }
            return entry;
        }

        /// <summary>
        /// First throws InvalidOperationException when no user in users matches the entry's
        /// ModifiedBy id, so callers must supply that user.
        /// </summary>
        private static ConnectionHistoryEntity ConvertDeletedEntryToConnectionHistoryEntry(DeletedEntry deletedEntry, Guid repositoryId, ICollection<UserHistory> users)
        {
            var user = users.First(u => u.Id.Equals(deletedEntry.Audit.ModifiedBy));

            // ID is the entry Guid's hash code, an int, and HistoryType "d" marks the record as a
            // deletion.
            return new ConnectionHistoryEntity()
            {
                ID = deletedEntry.EntryId.GetHashCode(),
                HistoryType = "d",
                ConnectionID = deletedEntry.EntryId,
                RepositoryID = repositoryId,
                Name = deletedEntry.Name,
                ConnectionType = deletedEntry.ConnectionType,
                CreationDate = deletedEntry.Audit.CreatedDate,
                ModifiedUsername = user.Name,
                ModifiedLoggedUserName = user.Email,
                ModifiedDate = deletedEntry.Audit.ModifiedDate,
            };
        }
        
        /// <summary>
        /// Data is Base64 text of bytes encrypted with the hub key. It is decoded, decrypted, read
        /// as UTF-8 and parsed. The connection and repository ids then come from the override
        /// envelope, not from the decrypted JSON.
        /// </summary>
        private static BaseConnectionOverride ConvertEntryOverrideToConnectionOverride(Guid dataSourceID, EntryOverride entryOverride) {
            var hubKey = GetHubKey(dataSourceID);
            var data = JsonManager.LoadObjectFromString<BaseConnectionOverride> (entryOverride.Data.Base64StringToByteArray().DecryptWithKey(hubKey).ByteArrayToUtf8String());
            data.ConnectionID = entryOverride.EntryId;
            data.RepositoryID = entryOverride.VaultId.ToString();
            return data;
        }
        
        /// <summary>
        /// The return type is nullable, but every path returns an object. Each cast from a nullable
        /// flag throws if that flag is null.
        /// </summary>
        private static HubEntryPermission? ConvertEntryPermissionRoleToHubEntryPermission(string? usersOrGroupID, EntryPermission? entryPermission, Guid? roleId = null, TemporaryEntryPermission? temporaryEntryPermission = null)
        {
            // A missing permission gives a HubEntryPermission with all defaults instead of null.
            if (entryPermission == null)
                return new HubEntryPermission();

            var rtn = new HubEntryPermission
            {
                RoleId = roleId != null ? (Guid) roleId : Guid.Empty,
                UserOrGroupID = usersOrGroupID,
                ViewEntries = (bool) entryPermission.ViewEntries,
                AddEntries = (bool) entryPermission.AddEntries,
                EditEntries = (bool) entryPermission.EditEntries,
                DeleteEntries = (bool) entryPermission.DeleteEntries,
                ExecuteEntries = (bool) entryPermission.ExecuteEntries,
                ViewPassword = (bool) entryPermission.ViewPassword,
                ViewSensitive = (bool) entryPermission.ViewSensitive,
                ViewPasswordHistory = (bool) entryPermission.ViewPasswordHistory,
                ViewSensitiveHistory = (bool) entryPermission.ViewSensitiveHistory,
                ManageAttachments = (bool) entryPermission.ManageAttachments,
                ManageDocumentation = (bool) entryPermission.ManageDocumentation,
                ViewEntryLogs = (bool) entryPermission.ViewEntryLogs,
                ViewEntryHistory = (bool) entryPermission.ViewEntryHistory,
                ForceCheckin = (bool) entryPermission.ForceCheckin,
                ApproveCheckout = (bool) entryPermission.ApproveCheckout,
                TemporaryAccessApprover = (bool) entryPermission.TemporaryAccessApprover
            };
            
            // Temporary rights are OR-ed onto the base ones, so they can only add rights: a base
            // ViewPassword of false with a temporary true becomes true, while a base true stays
            // true whatever the temporary flag says.
            if (temporaryEntryPermission != null)
            {
                rtn.ViewEntries |= (bool) temporaryEntryPermission.ViewEntries;
                rtn.AddEntries |= (bool) temporaryEntryPermission.AddEntries;
                rtn.EditEntries |= (bool) temporaryEntryPermission.EditEntries;
                rtn.DeleteEntries |= (bool) temporaryEntryPermission.DeleteEntries;
                rtn.ExecuteEntries |= (bool) temporaryEntryPermission.ExecuteEntries;
                rtn.ViewPassword |= (bool) temporaryEntryPermission.ViewPassword;
                rtn.ViewSensitive |= (bool) temporaryEntryPermission.ViewSensitive;
                rtn.ViewPasswordHistory |= (bool) temporaryEntryPermission.ViewPasswordHistory;
                rtn.ViewSensitiveHistory |= (bool) temporaryEntryPermission.ViewSensitiveHistory;
                rtn.ManageAttachments |= (bool) temporaryEntryPermission.ManageAttachments;
                rtn.ManageDocumentation |= (bool) temporaryEntryPermission.ManageDocumentation;
                rtn.ViewEntryLogs |= (bool) temporaryEntryPermission.ViewEntryLogs;
                rtn.ViewEntryHistory |= (bool) temporaryEntryPermission.ViewEntryHistory;
                rtn.ForceCheckin |= (bool) temporaryEntryPermission.ForceCheckin;
                rtn.ApproveCheckout |= (bool) temporaryEntryPermission.ApproveCheckout;
                rtn.TemporaryAccessApprover |= (bool) temporaryEntryPermission.TemporaryAccessApprover;
            }
            
            return rtn;
        }
        
        /// <summary>
        /// Each user and group keeps its dictionary key as UserOrGroupID and passes on its RoleId.
        /// No temporary permissions are merged here.
        /// </summary>
        private static HubEntryPermissions ConvertEntryPermissionsToHubEntryPermissions(EntryPermissions permissions)
        {
            var users = permissions.Users.Select(permissionsUser => ConvertEntryPermissionRoleToHubEntryPermission(permissionsUser.Key, permissionsUser.Value, permissionsUser.Value.RoleId)).ToList();

            var groups = permissions.Groups.Select(permissionsGroup => ConvertEntryPermissionRoleToHubEntryPermission(permissionsGroup.Key, permissionsGroup.Value, permissionsGroup.Value.RoleId)).ToList();

            return new HubEntryPermissions
            {
                Users = users.ToArray(),
                Groups = groups.ToArray()
            };
        }
        
        /// <summary>
        /// Entries without Data are rebuilt as empty connections: a credential entry becomes
        /// Credential and every other type becomes a Group with the GreyDark image. Entries with
        /// Data are decrypted with the hub key and parsed.
        /// </summary>
        private static Connection ConvertEntryToCommonConnection(Guid dataSourceID, Guid repositoryID, Entry entry)
        {
            Connection connection;
            
            if (string.IsNullOrEmpty(entry.Data))
            {
                connection = new Connection();
                connection.ConnectionType = entry.Metadata.Type == EntryType.CredentialEntry ? ConnectionType.Credential : ConnectionType.Group;
                if (connection.ConnectionType == ConnectionType.Group) connection.ImageName = "[GreyDark]";
            }
            else
            {
                connection = JsonManager.LoadObjectFromString<Connection>(entry.Data.DecryptWithKeyAsUtf8String(GetHubKey(dataSourceID)));    
            }

            // Name seem to be replaced with group separator with connection type 25 so we cheat to be able to display them in the hub
            if (connection.ConnectionType == ConnectionType.Group && entry.Metadata.Name.Contains(';'))
            {
                connection.Name = entry.Metadata.Name.Replace(";","");
            }
            else
            {
                // Outside the semicolon case, the metadata name always replaces the decrypted one,
                // and an empty name falls back to the connection type's name; a group named "A;B"
                // shows as "AB" above.
                connection.Name = string.IsNullOrEmpty(entry.Metadata.Name) ? connection.ConnectionType.ToString() : entry.Metadata.Name;
            }
            // Repository, id and privacy come from the caller and the envelope and override any
            // values stored in the decrypted JSON.
            connection.RepositoryID = repositoryID.ToString();  
            connection.ID = entry.Id;
            connection.IsPrivate = PrivateConnectionManager.IsCurrent;
            // The Base64 keys from the metadata are passed through EncryptHubConnectionKey before
            // being kept on the connection. The export path undoes this with
            // DecryptHubConnectionKeys.
            connection.Hub.EncryptedPasswordKey = EncryptHubConnectionKey(dataSourceID, entry.Metadata.PasswordKey);
            connection.Hub.EncryptedSensitiveKey = EncryptHubConnectionKey(dataSourceID, entry.Metadata.SensitiveKey);
            // The null-forgiving operator holds because the converter never returns null.
            // Aggregated temporary rights are merged into the aggregated ones.
            connection.Hub.AggregatedUserPermissions = 
                ConvertEntryPermissionRoleToHubEntryPermission(
                    usersOrGroupID: string.Empty,
                    entry.AggregatedUserPermissions,
                    temporaryEntryPermission: entry.AggregatedUserTemporaryPermissions)!;
            connection.Hub.HubEntryPermissions = ConvertEntryPermissionsToHubEntryPermissions(entry.Metadata.Permissions);
            connection.Hub.Version = entry.Metadata.Version;

            return connection;
        }

        /// <summary>
        /// ToDictionary throws ArgumentException if two connections share an ID. This overload sets
        /// only the group, not ParentID or the complexity usage.
        /// </summary>
        private static Connection ConvertEntryToConnection(Guid dataSourceID, Guid repositoryID, Entry entry, Connection[] connections)
        {
            var rtn = ConvertEntryToCommonConnection(dataSourceID, repositoryID, entry);
 
            rtn.Group = BuildConnectionGroup(connections.ToDictionary(c => c.ID), entry, rtn.Group);

            return rtn;
        }

        private static Connection ConvertEntryToConnection(Guid dataSourceID, Guid repositoryID, Entry entry, Dictionary<Guid, Entry> entries)
        {
            var rtn = ConvertEntryToCommonConnection(dataSourceID, repositoryID, entry);

            rtn.Group = BuildConnectionGroup(entries, entry, rtn.Group);
            
            // Here the parent is worked out from the entry map, replacing whatever ParentID the
            // decrypted JSON held.
            rtn.ParentID = BuildConnectionParentID(entry, entries);

            // A usage left at Inherit while validation has a concrete value takes its usage from
            // the validation: for example, Inherit with Required becomes Required.
            if (rtn.Security.PasswordComplexityUsageOverride == PasswordComplexityUsage.Inherit && 
                rtn.Security.PasswordComplexityValidationOverride != PasswordComplexityValidation.Inherited)
            { 
                rtn.Security.PasswordComplexityUsageOverride = ConvertPasswordComplexityValidationToPasswordComplexityUsage(rtn);
            }

            return rtn;
        }

        /// <summary>
        /// Same as ConvertEntryToConnection, plus DecryptHubConnectionKeys on the result, so the
        /// exported connection carries the entry keys decrypted rather than in their encrypted
        /// form.
        /// </summary>
        private static Connection ConvertEntryToConnectionForExport(Guid dataSourceID, Guid repositoryID, Entry entry, Dictionary<Guid, Entry> entries)
        {
            var rtn = ConvertEntryToConnection(dataSourceID, repositoryID, entry, entries);

            DecryptHubConnectionKeys(dataSourceID, rtn);

            return rtn;
        }

        /// <summary>
        /// Uses only the common conversion, so no group or parent is computed for these
        /// connections.
        /// </summary>
        private static Connection ConvertEntryToSELROVIAConnection(Guid dataSourceID, Guid repositoryID, Entry entry)
        {
            return ConvertEntryToCommonConnection(dataSourceID, repositoryID, entry);
        }

        /// <summary>
        /// The local names are crossed, but the final assignment puts the Hub Users into Users and
        /// the Hub Groups into Groups. ToDictionary throws if two permissions share a
        /// UserOrGroupID.
        /// </summary>
        private static EntryPermissions ConvertHubEntryPermissionsToEntryPermissions(HubEntryPermissions hubEntryPermissions)
        {
            var users = hubEntryPermissions.Groups.ToDictionary(p => p.UserOrGroupID, ConvertHubEntryPermissionToEntryPermission);
            var groups = hubEntryPermissions.Users.ToDictionary(p => p.UserOrGroupID, ConvertHubEntryPermissionToEntryPermission);

            return new EntryPermissions
            {
                Users = groups,
                Groups = users,
            };
        }
        
        /// <summary>
        /// A permission tied to a role keeps only its RoleId and leaves every flag unset. Only a
        /// permission with no role, or an empty one, copies each flag.
        /// </summary>
        private static EntryPermissionRole ConvertHubEntryPermissionToEntryPermission(HubEntryPermission hubEntryPermission)
        {
            var rtn = new EntryPermissionRole
            {
                RoleId = hubEntryPermission.RoleId,
            };

            // Guid.Empty counts as "no role", matching the Guid.Empty written for a null role in
            // the opposite conversion.
            if (rtn.RoleId != null && rtn.RoleId != Guid.Empty)
                return rtn;

            return new EntryPermissionRole
            {
                RoleId = hubEntryPermission.RoleId,
                ViewEntries = hubEntryPermission.ViewEntries,
                AddEntries = hubEntryPermission.AddEntries,
                EditEntries = hubEntryPermission.EditEntries,
                DeleteEntries = hubEntryPermission.DeleteEntries,
                ExecuteEntries = hubEntryPermission.ExecuteEntries,
                ViewPassword = hubEntryPermission.ViewPassword,
                ViewSensitive = hubEntryPermission.ViewSensitive,
                ViewPasswordHistory = hubEntryPermission.ViewPasswordHistory,
                ViewSensitiveHistory = hubEntryPermission.ViewSensitiveHistory,
                ManageAttachments = hubEntryPermission.ManageAttachments,
                ManageDocumentation = hubEntryPermission.ManageDocumentation,
                ViewEntryLogs = hubEntryPermission.ViewEntryLogs,
                ViewEntryHistory = hubEntryPermission.ViewEntryHistory,
                ForceCheckin = hubEntryPermission.ForceCheckin,
                ApproveCheckout = hubEntryPermission.ApproveCheckout,
                TemporaryAccessApprover = hubEntryPermission.TemporaryAccessApprover
            };
        }
        
        /// <summary>
        /// An opened entry with no Data still yields a log entity with only the envelope fields
        /// filled. Unlike entry Data, this Data is Base64-decoded to bytes before decryption.
        /// </summary>
        private static ConnectionLogEntity ConvertOpenedEntryToConnectionLogEntity(Guid dataSourceID, OpenedEntry openedEntry, Dictionary<Guid, UserHistory> usersById)
        {
            ConnectionLogEntity rtn;
            UserHistory user;
            
            if (string.IsNullOrEmpty(openedEntry.Data))
            {
                rtn = new ConnectionLogEntity();
            }
            else
            {
                var hubKey = GetHubKey(dataSourceID);
                rtn = JsonManager.LoadObjectFromString<ConnectionLogEntity>(openedEntry.Data.Base64StringToByteArray().DecryptWithKeyAsUtf8String(hubKey));
            }
            // GetValueOrDefault gives null for an unknown creator, so LoggedUserName stays null
            // instead of throwing.
            user = usersById.GetValueOrDefault(openedEntry.Audit.CreatedBy);
            
            rtn.ID = openedEntry.Id;
            rtn.ConnectionID = openedEntry.EntryId;
            rtn.RepositoryID = openedEntry.VaultId;
            rtn.CreationDate = openedEntry.Audit.CreatedDate;
            // Both the start time and the creation date come from the audit creation time. The UTC
            // value is derived from that same timestamp.
            rtn.StartDateTime = openedEntry.Audit.CreatedDate;
            rtn.StartDateTimeUTC = openedEntry.Audit.CreatedDate.ToUniversalTime();
            rtn.LoggedUserName = user?.Email;
            
            return rtn;
        }

        /// <summary>
        /// Each named validation maps to the usage of the same name, and any other value, including
        /// Inherited, maps to Inherit.
        /// </summary>
        private static PasswordComplexityUsage ConvertPasswordComplexityValidationToPasswordComplexityUsage(Connection connection)
        {
            return connection.Security.PasswordComplexityValidationOverride switch
            {
                PasswordComplexityValidation.Disabled => PasswordComplexityUsage.Disabled,
                PasswordComplexityValidation.Required => PasswordComplexityUsage.Required,
                PasswordComplexityValidation.CustomRegex => PasswordComplexityUsage.CustomRegex,
                PasswordComplexityValidation.AllowDefaultPassword => PasswordComplexityUsage.AllowDefaultPassword,
                _ => PasswordComplexityUsage.Inherit
            };
        }
        
        /// <summary>
        /// The recent item's vault id serves as the repository id, and its date is shown in local
        /// time.
        /// </summary>
        private static SELROVIAConnection ConvertRecentEntryToSELROVIAConnection(Guid dataSourceID, RecentEntry recentEntry)
        {
            return new SELROVIAConnection(ConvertEntryToSELROVIAConnection(dataSourceID, recentEntry.VaultId, recentEntry.Entry))
            {
                Date = recentEntry.Date.ToLocalTime()
            };
        }

        /// <summary>
        /// Builds one operation per id, in the order given and with the same type. When a map is
        /// given, each operation carries the matching entry, or null when the id is missing.
        /// </summary>
        private static EntryBatch ConvertToEntryBatch(Guid[] entriesIds, EntryBatchOperationType type, Dictionary<Guid, Entry> entries = null)
        {
            var operations = new List<EntryBatchOperation>();
            Entry entry = null;
            foreach (var entryId in entriesIds)
            {
                // With a null map the call is skipped and entry keeps its initial null. A failed
                // TryGetValue also sets entry to null, so no earlier entry carries over to the
                // next id.
                entries?.TryGetValue(entryId, out entry);
                operations.Add(new EntryBatchOperation{EntryId = entryId, Entry = entry, Type = type});
            }

            return new EntryBatch { Operations = operations };
        }
    }
}
