/*
 * Converts between local connection objects and remote Entry records in both directions, and
 * builds history and log records from remote audit data. The Entry builders set the connection's
 * repository, sanitize it, fill metadata and parent, and for anything but a shortcut store the
 * connection as JSON encrypted with the data source key from GetHubKey. The reverse path decrypts
 * that JSON in ConvertEntryToCommonConnection and then layers group, parent and permission details
 * on top. Permission converters map role-based and per-flag rights between the two permission
 * models. The transfer path also generates or reuses per-entry sensitive and password keys through
 * a per-data-source, per-repository connections cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.Utils;
using Newtonsoft.Json;
using ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType;
using PasswordComplexityUsage = Daldevel.RemoteDesktopManager.PasswordComplexityUsage;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        #region Conversion

        /// <summary>
        /// Builds an insert or update history record from the previous state of an entry. The
        /// record's ID is the entry version. A last modifier missing from users leaves the names
        /// null.
        /// </summary>
        private static ConnectionHistoryEntity ConvertConnectionToConnectionHistoryEntity(Entry previousEntry, Connection connection, ICollection<UserHistory> users)
        {
            // The insert or update choice compares CreatedDate with ModifiedDate exactly, so an
            // entry counts as an insert only while those two audit times are equal. The user
            // lookup runs twice, once for the name and once for the email.
            var historyEntity = new ConnectionHistoryEntity
            {
                ID = previousEntry.Metadata.Version, // np. Używamy wersji z Hub jako ID
                ConnectionID = connection.ID,
                RepositoryID = Guid.Parse(connection.RepositoryID),
                HistoryType = previousEntry.Audit.CreatedDate == previousEntry.Audit.ModifiedDate ? "i" : "u",  // `i` dla inserta, `u` dla update
                ConnectionType = (int)connection.ConnectionType,
                ConnectionSubType = connection.ConnectionSubType,
                GroupName = connection.Group,
                Name = connection.Name,
                CreationDate = connection.CreationDateTime,
                ModifiedDate = previousEntry.Audit.ModifiedDate.ToLocalTime(),
                ModifiedUsername = users.FirstOrDefault(u => u.Id.Equals(previousEntry.Audit.ModifiedBy))?.Name,
                ModifiedLoggedUserName = users.FirstOrDefault(u => u.Id.Equals(previousEntry.Audit.ModifiedBy))?.Email,
                Data = SerializationManager.SaveObjectToString(connection),
                ParentID = Guid.TryParse(connection.ParentID, out Guid parentId) ? parentId : null
            };

            return historyEntity;
        }

        /// <summary>
        /// Passing a null destination keeps the connection in repositoryID, so this is a transfer
        /// into the same repository.
        /// </summary>
        private static Entry ConvertConnectionToEntry(Guid dataSourceID, Guid repositoryID, Connection connection, bool excludeSensitivesOrPasswords, Connection[] currentConnections)
        {
            return ConvertConnectionToEntryForTransfer(dataSourceID, repositoryID, null, connection, excludeSensitivesOrPasswords, currentConnections);
        }

        private static Entry ConvertConnectionToEntryForMessage(Guid dataSourceID, Guid destinationRepositoryId, Connection connection, Connection[] currentConnections)
        {
            // Work on a clone so that changing the repository, sanitizing and decrypting keys do
            // not alter the caller's connection. PAM and ParentID further down are still read from
            // the original.
            var connectionClone = connection.Clone(true, true);
            connectionClone.RepositoryID = destinationRepositoryId.ToString();
            SanitizeConnectionForHub(connectionClone);

            var entry = new Entry
            {
                Id = connectionClone.ID,

                Metadata = new EntryMetadata
                {
                    Name = string.IsNullOrEmpty(connectionClone.Name) ? connectionClone.ConnectionType.ToString() : connectionClone.Name,
                    Type = connectionClone.ConnectionType.ToEntryType(),
                    ConnectionType = (int)connectionClone.ConnectionType,
                    VaultVersion = VaultVersion.V2,
                    ProtectPermissions = true
                }
            };
            

            // The provider is copied only when one is set, so an existing metadata value is not
            // overwritten with null.
            if (connection.PAM.ProviderId != null)
            {
                entry.Metadata.ProviderId = connection.PAM.ProviderId;
            }
            entry.Metadata.Pam = connection.ToPAMEntryMetada();

            // Keys are decrypted on the clone and written in plain Base64 into the metadata. No
            // new keys are generated, unlike the transfer path.
            DecryptHubConnectionKeys(dataSourceID, connectionClone);

            entry.Metadata.SensitiveKey = connectionClone.Hub.SensitiveKey.EncodeToBase64String();
            entry.Metadata.PasswordKey = connectionClone.Hub.PasswordKey.EncodeToBase64String();

            // An explicit ParentID wins. Otherwise the parent is looked up in currentConnections,
            // and a null array leaves ParentId null.
            if (!String.IsNullOrEmpty(connection.ParentID))
            {
                entry.Metadata.ParentId = connection.ParentID.ToGuid();
            }
            else
            {
                entry.Metadata.ParentId = currentConnections?.FindParentConnectionId(connection);
            }

            // Shortcuts carry only a pointer to their source entry and no encrypted Data payload.
            if (entry.Metadata.Type == EntryType.Shortcut)
            {
                entry.Metadata.TargetEntryId = connectionClone.Shortcut.SourceID.ToGuid();
                return entry;
            }

            var json = JsonManager.SaveObjectToString(connectionClone);
            entry.Data = Managed.EncryptWithKeyAsBase64String(json, GetHubKey(dataSourceID));

            return entry;
        }

        private static Entry ConvertConnectionToEntryForTransfer(Guid dataSourceID, Guid sourceRepositoryID, Guid? destinationRepositoryId, Connection connection, bool excludeSensitivesOrPasswords, Connection[] currentConnections)
        {
            // Unlike the message path, this method changes the caller's connection in place:
            // repository, sanitization, encrypted secrets and cleared temporary authorizers all
            // stay on the object passed in.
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
                    VaultVersion = VaultVersion.Version6,
                    Permissions = ConvertHubEntryPermissionsToEntryPermissions(connection.Hub.HubEntryPermissions),
                    Version = connection.Hub.Version
                }
            };

            if (connection.PAM.ProviderId != null)
            {
                entry.Metadata.ProviderId = connection.PAM.ProviderId;
            }
            entry.Metadata.Pam = connection.ToPAMEntryMetada();

            // PasswordChanged is stamped with local time whenever the connection reports a changed
            // password.
            if (connection.Hub.HasPasswordChanged)
            {
                entry.Metadata.PasswordChanged = DateTime.Now;
            }

            // The repository is switched to the destination only after the metadata is built, so
            // the cache lookup and the serialized JSON both use the destination repository.
            if (destinationRepositoryId != null)
            {
                connection.RepositoryID = destinationRepositoryId.Value.ToString();
            }

            if (!String.IsNullOrEmpty(connection.ParentID))
            {
                entry.Metadata.ParentId = connection.ParentID.ToGuid();
            }
            else
            {
                entry.Metadata.ParentId = currentConnections?.FindParentConnectionId(connection);
            }

            if (entry.Metadata.Type == EntryType.Shortcut)
            {
                entry.Metadata.TargetEntryId = connection.Shortcut.SourceID.ToGuid();
                return entry;
            }

            // When excludeSensitivesOrPasswords is true, no keys are put into the metadata and
            // secrets are serialized without re-encryption.
            if (!excludeSensitivesOrPasswords)
            {
                var repositoryID = connection.RepositoryID.ToGuid();
                // A missing cache is treated as an empty dictionary, so the ContainsKey test below
                // fails and fresh keys are generated.
                var cache = connectionsCache.Contains(dataSourceID, repositoryID) ? connectionsCache.Get(dataSourceID, repositoryID) : new Dictionary<Guid, Connection>();

                EntrySensitive sensitiveValue = null;
                EntryPassword passwordValue = null;

                // A credential whose PAM password is already encrypted skips this block entirely.
                // For example, a credential with a plain password always gets new keys, while a
                // cached RDP-style entry reuses its stored keys.
                if (connection.ConnectionType != ConnectionType.Credential || !IsPasswordEncrypted(connection.PAM.Password))
                {
                    // Credentials always get new keys, even when cached. Other types get new keys
                    // only if the cache has no entry for this ID.
                    if (!cache.ContainsKey(connection.ID) || connection.ConnectionType == ConnectionType.Credential)
                    {
                        // no existing key or a credential entry which cannot mix password & encrypted content
                        var sensitiveKey = Managed.GenerateKey(32);
                        // Both keys are 32 random bytes. They are stored Base64-encoded in the
                        // metadata and also cached, so later conversions of the same ID can reuse
                        // them.
                        var passwordKey = Managed.GenerateKey(32);
                        entry.Metadata.SensitiveKey = sensitiveKey.EncodeToBase64String();
                        entry.Metadata.PasswordKey = passwordKey.EncodeToBase64String();

                        sensitiveValue = CacheConnectionSensitiveKey(sensitiveKey, dataSourceID, repositoryID, connection.ID);
                        passwordValue = CacheConnectionPasswordKey(passwordKey, sensitiveKey, dataSourceID, repositoryID, connection.ID);
                    }
                    else
                    {
                        // The connection is already cached, so its secrets are resolved before
                        // they are encrypted again with the cached keys fetched below.
                        ResolveSensitives(dataSourceID, connection);
                        ResolvePasswords(dataSourceID, connection);
                    }

                    // This fallback runs only on the reuse branch, where both values are still
                    // null, and reads the key material from the cache.
                    if (passwordValue == null || sensitiveValue == null)
                    {
                        sensitiveValue = GetConnectionSensitiveInformation(dataSourceID, repositoryID, connection.ID);
                        passwordValue = GetConnectionPasswordInformation(dataSourceID, repositoryID, connection.ID);
                    }

                    connection.EncryptSensitives(sensitiveValue.ToSensitiveKeyBytes());
                    connection.EncryptPasswords(passwordValue.ToPasswordKeyBytes());
                }
            }

            // Temporary access authorizers are cleared before serialization, so they are never
            // stored in the entry data.
            connection.Security.TemporaryAccessAuthorizerIDs = Array.Empty<string>();

            var json = JsonManager.SaveObjectToString(connection);
            entry.Data = Managed.EncryptWithKeyAsBase64String(json, GetHubKey(dataSourceID));

            return entry;
        }

        private static ConnectionHistoryEntity ConvertDeletedEntryToConnectionHistoryEntry(DeletedEntry deletedEntry, Guid repositoryId, ICollection<UserHistory> users)
        {
            // First throws if no user matches ModifiedBy, so the users collection must contain the
            // deleting user.
            var user = users.First(u => u.Id.Equals(deletedEntry.Audit.ModifiedBy));

            // The record ID is the hash code of the entry GUID rather than a version number. Dates
            // are copied unchanged, with no local-time conversion.
            return new ConnectionHistoryEntity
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
                ModifiedDate = deletedEntry.Audit.ModifiedDate
            };
        }

        /// <summary>
        /// Data is Base64 ciphertext under the data source key. The decrypted JSON is parsed, then
        /// the connection and repository IDs are overwritten from the override's own fields rather
        /// than taken from the payload.
        /// </summary>
        private static BaseConnectionOverride ConvertEntryOverrideToConnectionOverride(Guid dataSourceID, EntryOverride entryOverride)
        {
            var key = GetHubKey(dataSourceID);

            var connectionOverride = JsonManager.LoadObjectFromString<BaseConnectionOverride>(Managed.DecryptWithKey(entryOverride.Data.Base64StringToByteArray(), key).ByteArrayToUtf8String());
            connectionOverride.ConnectionID = entryOverride.EntryId;
            connectionOverride.RepositoryID = entryOverride.VaultId.ToString();
            return connectionOverride;
        }

        /// <summary>
        /// A null permission gives a default HubEntryPermission. A null roleId becomes Guid.Empty,
        /// which the reverse converter reads as having no role.
        /// </summary>
        private static HubEntryPermission ConvertEntryPermissionRoleToHubEntryPermission(string usersOrGroupID, EntryPermission entryPermission, Guid? roleId = null, TemporaryEntryPermission temporaryEntryPermission = null)
        {
            if (entryPermission == null)
            {
                return new HubEntryPermission();
            }

            var hubEntryPermission = new HubEntryPermission
            {
                RoleId = roleId ?? Guid.Empty,
                UserOrGroupID = usersOrGroupID,
                ViewEntries = entryPermission.ViewEntries,
                AddEntries = entryPermission.AddEntries,
                EditEntries = entryPermission.EditEntries,
                DeleteEntries = entryPermission.DeleteEntries,
                ExecuteEntries = entryPermission.ExecuteEntries,
                ViewPassword = entryPermission.ViewPassword,
                ViewSensitive = entryPermission.ViewSensitive,
                ViewPasswordHistory = entryPermission.ViewPasswordHistory,
                ViewSensitiveHistory = entryPermission.ViewSensitiveHistory,
                ManageAttachments = entryPermission.ManageAttachments,
                ManageDocumentation = entryPermission.ManageDocumentation,
                ViewEntryLogs = entryPermission.ViewEntryLogs,
                ViewEntryHistory = entryPermission.ViewEntryHistory,
                ForceCheckin = entryPermission.ForceCheckin,
                ApproveCheckout = entryPermission.ApproveCheckout,
                TemporaryAccessApprover = entryPermission.TemporaryAccessApprover
            };

            // Temporary rights are ORed in, so they can grant but never revoke. For example,
            // ViewPassword false with a temporary ViewPassword true gives true. Every temporary
            // flag must have a value, because .Value is read directly.
            if (temporaryEntryPermission != null)
            {
                hubEntryPermission.ViewEntries |= temporaryEntryPermission.ViewEntries.Value;
                hubEntryPermission.AddEntries |= temporaryEntryPermission.AddEntries.Value;
                hubEntryPermission.EditEntries |= temporaryEntryPermission.EditEntries.Value;
                hubEntryPermission.DeleteEntries |= temporaryEntryPermission.DeleteEntries.Value;
                hubEntryPermission.ExecuteEntries |= temporaryEntryPermission.ExecuteEntries.Value;
                hubEntryPermission.ViewPassword |= temporaryEntryPermission.ViewPassword.Value;
                hubEntryPermission.ViewSensitive |= temporaryEntryPermission.ViewSensitive.Value;
                hubEntryPermission.ViewPasswordHistory |= temporaryEntryPermission.ViewPasswordHistory.Value;
                hubEntryPermission.ViewSensitiveHistory |= temporaryEntryPermission.ViewSensitiveHistory.Value;
                hubEntryPermission.ManageAttachments |= temporaryEntryPermission.ManageAttachments.Value;
                hubEntryPermission.ManageDocumentation |= temporaryEntryPermission.ManageDocumentation.Value;
                hubEntryPermission.ViewEntryLogs |= temporaryEntryPermission.ViewEntryLogs.Value;
                hubEntryPermission.ViewEntryHistory |= temporaryEntryPermission.ViewEntryHistory.Value;
                hubEntryPermission.ForceCheckin |= temporaryEntryPermission.ForceCheckin.Value;
                hubEntryPermission.ApproveCheckout |= temporaryEntryPermission.ApproveCheckout.Value;
                hubEntryPermission.TemporaryAccessApprover |= temporaryEntryPermission.TemporaryAccessApprover.Value;
            }

            return hubEntryPermission;
        }

        /// <summary>
        /// Each dictionary key, a user or group ID, becomes UserOrGroupID, and the role ID is taken
        /// from the permission value itself. Temporary permissions are not applied here.
        /// </summary>
        private static HubEntryPermissions ConvertEntryPermissionsToHubEntryPermissions(EntryPermissions permissions)
        {
            var hubEntryPermissionsUsers = permissions.Users.Select(permissionsUser =>
                {
                    return ConvertEntryPermissionRoleToHubEntryPermission(permissionsUser.Key, permissionsUser.Value, permissionsUser.Value.RoleId);
                }).ToList();
            
            var hubEntryPermissionsGroups = permissions.Groups.Select(permissionsGroup =>
            {
                return ConvertEntryPermissionRoleToHubEntryPermission(permissionsGroup.Key, permissionsGroup.Value, permissionsGroup.Value.RoleId);
            }).ToList();

            return new HubEntryPermissions
            {
                Users = hubEntryPermissionsUsers.ToArray(),
                Groups = hubEntryPermissionsGroups.ToArray()
            };
        }

        /// <summary>
        /// Shared by the full, export and SELROVIA conversions. It does not set Group or ParentID.
        /// </summary>
        private static Connection ConvertEntryToCommonConnection(Guid dataSourceID, Guid repositoryID, Entry entry)
        {
            Connection connection;
            // An entry without Data is a container. A Folder type becomes ManagedFolder and any
            // other type becomes Group, and only Group gets the default grey image.
            if (string.IsNullOrEmpty(entry.Data))
            {
                connection = new Connection { ConnectionType = entry.Metadata.Type == EntryType.Folder ? ConnectionType.ManagedFolder : ConnectionType.Group };
                if (connection.ConnectionType == ConnectionType.Group)
                {
                    connection.ImageName = "[GreyDark]";
                }
            }
            else
            {
                // Otherwise Data is decrypted with the data source key and the JSON is parsed into
                // a full connection.
                connection = JsonManager.LoadObjectFromString<Connection>(Managed.DecryptWithKeyAsUtf8String(entry.Data, GetHubKey(dataSourceID)));
            }

            // For groups, semicolons are removed from the metadata name. For example, "A;B"
            // becomes "AB". Other names fall back to the connection type name when empty.
            if (connection.ConnectionType == ConnectionType.Group && entry.Metadata.Name.Contains(";"))
            {
                connection.Name = entry.Metadata.Name.Replace(";", "");
            } 
            else
            {
                connection.Name = string.IsNullOrEmpty(entry.Metadata.Name) ? connection.ConnectionType.ToString() : entry.Metadata.Name;
            }

            connection.RepositoryID = repositoryID.ToString();
            // Metadata values override any ID, repository or version stored inside the encrypted
            // JSON.
            connection.ID = entry.Id;
            connection.IsPrivate = PrivateConnectionManager.IsCurrent;
            // The Base64 keys from the metadata are kept on the connection only in the form
            // produced by EncryptHubConnectionKey.
            connection.Hub.EncryptedPasswordKey = EncryptHubConnectionKey(dataSourceID, entry.Metadata.PasswordKey);
            connection.Hub.EncryptedSensitiveKey = EncryptHubConnectionKey(dataSourceID, entry.Metadata.SensitiveKey);
            // Aggregated permissions have an empty user ID and include temporary rights merged
            // through the OR step.
            connection.Hub.AggregatedUserPermissions = ConvertEntryPermissionRoleToHubEntryPermission(String.Empty, entry.AggregatedUserPermissions, null, entry.AggregatedUserTemporaryPermissions);
            connection.Hub.HubEntryPermissions = ConvertEntryPermissionsToHubEntryPermissions(entry.Metadata.Permissions);
            connection.Hub.Version = entry.Metadata.Version;

            return connection;
        }

        private static Connection ConvertEntryToConnection(Guid dataSourceID, Guid repositoryID, Entry entry, Connection[] connections)
        {
            var connection = ConvertEntryToCommonConnection(dataSourceID, repositoryID, entry);

            // ToDictionary throws on duplicate connection IDs. This overload sets Group but leaves
            // ParentID as loaded from the data.
            var connectionDictionary = connections.ToDictionary(c => c.ID);
            connection.Group = BuildConnectionGroup(connectionDictionary, entry, connection.Group);
            return connection;
        }

        private static Connection ConvertEntryToConnection(Guid dataSourceID, Guid repositoryID, Entry entry, Dictionary<Guid, Entry> entries)
        {
            var connection = ConvertEntryToCommonConnection(dataSourceID, repositoryID, entry);

            connection.Group = BuildConnectionGroup(entries, entry, connection.Group);
            // Unlike the array overload, this one also rebuilds ParentID from the entry map.
            connection.ParentID = BuildConnectionParentID(entry, entries);

            // The usage override is derived only when it is still Unchanged and a validation other
            // than ValidateNone is set, so an explicit usage is never replaced.
            if (connection.Security.PasswordComplexityUsageOverride == PasswordComplexityUsage.Unchanged && connection.Security.PasswordComplexityValidationOverride != PasswordComplexityValidation.ValidateNone)
            {
                connection.Security.PasswordComplexityUsageOverride = ConvertPasswordComplexityValidationToPasswordComplexityUsage(connection);
            }
            return connection;
        }

        private static Connection ConvertEntryToConnectionForExport(Guid dataSourceID, Guid repositoryID, Entry entry, Dictionary<Guid, Entry> entries)
        {
            var connection = ConvertEntryToConnection(dataSourceID, repositoryID, entry, entries);
            // DecryptHubConnectionKeys is applied to the keys that ConvertEntryToCommonConnection
            // stored through EncryptHubConnectionKey.
            DecryptHubConnectionKeys(dataSourceID, connection);
            return connection;
        }

        private static Connection ConvertEntryToSELROVIAConnection(Guid dataSourceID, Guid repositoryID, Entry entry)
        {
            // Only the common conversion is done: no Group, ParentID or password complexity
            // mapping.
            var connection = ConvertEntryToCommonConnection(dataSourceID, repositoryID, entry);

            return connection;
        }

        private static EntryPermissions ConvertHubEntryPermissionsToEntryPermissions(HubEntryPermissions hubEntryPermissions)
        {
            // ToDictionary throws if two permissions share a UserOrGroupID.
            var entryPermissionsGroups = hubEntryPermissions.Groups.ToDictionary(p => p.UserOrGroupID, ConvertHubEntryPermissionToEntryPermission);
            var entryPermissionsUsers = hubEntryPermissions.Users.ToDictionary(p => p.UserOrGroupID, ConvertHubEntryPermissionToEntryPermission);

            return new EntryPermissions
            {
                Users = entryPermissionsUsers,
                Groups = entryPermissionsGroups
            };
        }

        private static EntryPermissionRole ConvertHubEntryPermissionToEntryPermission(HubEntryPermission hubEntryPermission)
        {
            // When a role is set, only the role ID is returned and the individual flags are
            // dropped, because the role defines the rights.
            if (hubEntryPermission.RoleId != Guid.Empty)
            {
                return new EntryPermissionRole
                {
                    RoleId = hubEntryPermission.RoleId
                };
            }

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

        private static ConnectionLogEntity ConvertOpenedEntryToConnectionLogEntity(Guid dataSourceID, OpenedEntry openedEntry, Dictionary<Guid, UserHistory> usersById)
        {
            ConnectionLogEntity connectionLog;
            // An opened entry without Data gives an empty log record. The ID, repository and time
            // fields below are filled in either way.
            if (string.IsNullOrEmpty(openedEntry.Data))
            {
                connectionLog = new ConnectionLogEntity();
            }
            else
            {
                var key = GetHubKey(dataSourceID);
                connectionLog = JsonManager.LoadObjectFromString<ConnectionLogEntity>(Managed.DecryptWithKeyAsUtf8String(openedEntry.Data.Base64StringToByteArray(), key));
            }

            // A creator missing from usersById gives a null user, so LoggedUserName stays null.
            var user = usersById.GetValueOrDefault(openedEntry.Audit.CreatedBy);

            connectionLog.ID = openedEntry.Id;
            connectionLog.ConnectionID = openedEntry.EntryId;
            connectionLog.RepositoryID = openedEntry.VaultId;
            connectionLog.CreationDate = openedEntry.Audit.CreatedDate;
            // The start time is the audit creation time. The UTC value is derived with
            // ToUniversalTime, which depends on the DateTime's Kind.
            connectionLog.StartDateTime = openedEntry.Audit.CreatedDate;
            connectionLog.StartDateTimeUTC = openedEntry.Audit.CreatedDate.ToUniversalTime();
            connectionLog.LoggedUserName = user?.Email;

            return connectionLog;
        }

        
        #endregion
    }
}
