/*
 * Answers permission questions about entries for the current user. These cover copying secrets,
 * viewing passwords, adding, editing, deleting or moving entries, and the text that describes an
 * entry's permission overrides. Most checks run cheap gates first (null entry meaning the root,
 * external repository, engine readiness or online state), then the data-source flags on Context,
 * then the per-entry rules on Engine.Role. The Enable* methods wrap the Can* methods, which build
 * CanSaveResult objects through CreateCanSave or CreateCanSaveOk. Password checks go through
 * CanViewPassword, which can first resolve a linked credential entry and falls back to a
 * temporary-access grant. A protectedGroups list is filled by ExtractProtectedGroups, read by
 * InjectProtectedGroups and IsProtectedGroup, and cleared by ResetCache, so the readers see groups
 * only after an extraction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Security;
using Daldevel.Utils;
using Newtonsoft.Json;
namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine : IConnectionEngine
    {
        public partial class SecuritySubEngine : BaseSubEngine
        {
            /// <summary>
            /// Check if the actual user can copy the password of the connection.
            /// Check if password is not empty.
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            /// <summary>
            /// Whether the user may copy the one-time password of the entry, in this engine.
            /// </summary>
            public bool CanCopyOTP(Connection connection) => ActionManager.CanCopyOTP(connection, Engine);

            /// <summary>
            /// Whether the user may copy the username, domain or serial of the entry, in this engine.
            /// </summary>
            public bool CanCopyUserName(Connection connection) => Kernel.ActionService.CanCopyUserName(connection, Engine);

            /// <summary>
            /// Like CanCopyUserName, these two pass the entry and this engine to the action service
            /// and return its answer unchanged.
            /// </summary>
            public bool CanCopyDomain(Connection connection) => Kernel.ActionService.CanCopyDomain(connection, Engine);

            public bool CanCopySerial(Connection connection) => Kernel.ActionService.CanCopySerial(connection, Engine);

            /// <summary>
            /// Decides per entry type whether a password value exists to copy, then whether the
            /// user may view it. Every granting path ends in CanViewPassword with resolveConnection
            /// true, so an entry linked to credentials is judged against what it resolves to.
            /// </summary>
            public bool CanCopyPassword(Connection connection)
            {
                // Cannot copy password of NULL connection
                if (connection == null || connection.IsExternalRepository || connection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
                {
                    // Besides a null entry, refusal also covers entries from an external
                    // repository and entries whose credential link equals the fixed ID compared
                    // above, before any type-specific test runs.
                    return false;
                }
                
                // The credential-type descriptor can veto copying outright. When no descriptor is
                // found the check goes on, and the later CanViewPassword calls pass
                // checkSupportCopyCredentials false because this veto has already been applied
                // here.
                var credentialResolverConnectionTypeDescriptor = CredentialTypeManager.Find(connection);
                if (credentialResolverConnectionTypeDescriptor != null && !credentialResolverConnectionTypeDescriptor.SupportCopyCredentials)
                {
                    return false;
                }

                // An entry that is not a data entry gets no field-by-field test; only the
                // view-password right decides.
                if (connection.ConnectionType != ConnectionType.DataEntry)
                {
                    return Engine.Security.CanViewPassword(connection, false, true);
                }
                // For data entries the branches are tried in this order and the first type that
                // HasType accepts decides. If an entry reports more than one type, only the
                // earliest matching branch is used.
                var dataEntryConnection = connection.DataEntry;
                if (dataEntryConnection.HasType(DataEntryConnectionType.Browser))
                {
                    // A browser entry counts as having a password if it stores a web password
                    // itself, or links to a credential entry or a personal credential ID.
                    if (!String.IsNullOrEmpty(dataEntryConnection.WebPassword) || !String.IsNullOrEmpty(dataEntryConnection.CredentialConnectionID) || !String.IsNullOrEmpty(dataEntryConnection.PersonalConnectionID))
                    {
                        // An admin-only web password additionally needs the engine to report an
                        // administrator or vault owner; without that the method returns false even
                        // when a password exists.
                        if (!dataEntryConnection.WebPasswordForAdministrator || Engine.IsAdminOrVaultOwner)
                        {
                            return Engine.Security.CanViewPassword(connection, false, true);
                        }
                    }
                    return false;
                }
                if (dataEntryConnection.HasType(DataEntryConnectionType.Credentials))
                {
                    if (!String.IsNullOrEmpty(dataEntryConnection.Password))
                    {
                        // Here the admin-only flag is tested against Context.IsAdministrator, not
                        // against Engine.IsAdminOrVaultOwner as in the browser branch.
                        if (!dataEntryConnection.PasswordForAdministrator || Context.IsAdministrator)
                        {
                            return Engine.Security.CanViewPassword(connection, false, true);
                        }
                    }
                    return false;
                }
                if (dataEntryConnection.HasType(DataEntryConnectionType.Email))
                {
                    // Any one of the three mailbox passwords being set is enough, combined with
                    // the view right.
                    return (!String.IsNullOrEmpty(dataEntryConnection.EmailPOP3Password)
                        || !String.IsNullOrEmpty(dataEntryConnection.EmailIMAPPassword)
                        || !String.IsNullOrEmpty(dataEntryConnection.EmailSMTPPassword)) && Engine.Security.CanViewPassword(connection, false, true);
                }
                if (dataEntryConnection.HasType(DataEntryConnectionType.Router))
                {
                    // Either the wireless network password or the base-station password makes the
                    // entry copyable.
                    return (!String.IsNullOrEmpty(dataEntryConnection.WifiWirelessNetworkPassword)
                        || !String.IsNullOrEmpty(dataEntryConnection.WifiBaseStationPassword))
                        && Engine.Security.CanViewPassword(connection, false, true);
                }
                if (dataEntryConnection.HasType(DataEntryConnectionType.BankCard))
                {
                    return !String.IsNullOrEmpty(dataEntryConnection.BankPin) && Engine.Security.CanViewPassword(connection, false, true);
                }
                if (dataEntryConnection.HasType(DataEntryConnectionType.ApplicationAutomation))
                {
                    return !String.IsNullOrEmpty(dataEntryConnection.ApplicationSendKeyPassword) && Engine.Security.CanViewPassword(connection, false, true);
                }
                if (dataEntryConnection.HasType(DataEntryConnectionType.SafeDeposit))
                {
                    return (!String.IsNullOrEmpty(dataEntryConnection.SafeDepositPasscode) && Engine.Security.CanViewPassword(connection, false, true));
                }
                // Data entries of any other type never offer a copyable password.
                return false;
            }
            /// <summary>
            /// Determines if entry (or root) can be deleted.
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            public CanSaveResult CanDelete(Connection connection)
            {
                // A null entry stands for the root, where only the data source's AllowDelete flag
                // applies.
                SaveMode saveMode = SaveMode.Delete;
                if (connection == null)
                {
                    return Context.AllowDelete ? CreateCanSaveOk(saveMode) : CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessDatasourceDenied);
                }
                // A non-null answer from PrivateOrGlobalCanSaveResult is final and is returned
                // before the data-source flag or role is consulted. Null means no verdict, so the
                // checks continue.
                var privateOrGlobalCanSaveResult = PrivateOrGlobalCanSaveResult(connection, saveMode);
                if (privateOrGlobalCanSaveResult != null)
                {
                    return privateOrGlobalCanSaveResult;
                }

                if (!Context.AllowDelete)
                {
                    return CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessDatasourceDenied);
                }
                // When the data source allows deletion, the role decides. A refusal here is
                // reported as AccessEntryDenied rather than AccessDatasourceDenied, so callers can
                // tell which layer refused.
                return Engine.Role.CanDelete(connection) ? CreateCanSaveOk(saveMode) : CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessEntryDenied);

            }
            /// <summary>
            /// Determines if all entries can be deleted.
            /// </summary>
            /// <param name="connections"></param>
            /// <returns></returns>
            public bool CanDelete(Connection[] connections)
            {
                // A null or empty selection is treated as deletable.
                if (ArrayUtils.IsNullOrEmpty(connections))
                {
                    return true;
                }
                // Each entry goes through EnableDelete, so the readiness and external-repository
                // gates apply per entry; All stops at the first refusal.
                return connections.All(EnableDelete);
            }
            /// <summary>
            /// Determines if entries can be deleted in the specified group.
            /// </summary>
            /// <param name="group"></param>
            /// <returns></returns>
            public CanSaveResult CanDeleteInGroup(String group)
            {
                // The data-source flag is checked before the group rule. A group-level refusal
                // sets IsDeniedInGroup so callers can distinguish it from a per-entry denial.
                if (!Context.AllowDelete)
                {
                    return CreateCanSave(SaveMode.Delete, CanSaveResult.ValidationError.AccessDatasourceDenied);
                }
                if (!Engine.Role.CanDeleteInGroup(group))
                {
                    var result = CreateCanSave(SaveMode.Delete, CanSaveResult.ValidationError.AccessEntryDenied);
                    result.IsDeniedInGroup = true;
                    return result;
                }
                return CreateCanSaveOk(SaveMode.Delete);
            }
            /// <summary>
            /// Determines if entry (or root) can be edited.
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            public CanSaveResult CanEdit(Connection connection)
            {
                // Same layering as CanDelete(Connection) but with the AllowEdit flag and the
                // role's edit right.
                SaveMode saveMode = SaveMode.Modify;
                if (connection == null)
                {
                    return Context.AllowEdit ? CreateCanSaveOk(saveMode) : CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessDatasourceDenied);
                }
                // A read-only entry is refused before the private or global check and before any
                // flag or role is consulted.
                if (connection.IsReadOnly)
                {
                    return CreateCanSave(saveMode, CanSaveResult.ValidationError.IsReadOnly);
                }

                var privateOrGlobalCanSaveResult = PrivateOrGlobalCanSaveResult(connection, saveMode);
                if (privateOrGlobalCanSaveResult != null)
                {
                    return privateOrGlobalCanSaveResult;
                }

                if (!Context.AllowEdit)
                {
                    return CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessDatasourceDenied);
                }
                
                return Engine.Role.CanEdit(connection) ? CreateCanSaveOk(saveMode) : CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessEntryDenied);

            }
            /// <summary>
            /// Determines if multiple entries can be edited.
            /// </summary>
            /// <param name="connections"></param>
            /// <returns></returns>
            public CanEditResult CanEdit(Connection[] connections)
            {
                // A null or empty selection yields no denied list and reports access to all.
                if (ArrayUtils.IsNullOrEmpty(connections))
                {
                    return new CanEditResult(null, true);
                }
                var denyEditConnections = new List<Connection>();
                var haveAccessToAll = true;
                // The root default view access is read once and reused for every entry in the
                // loop.
                var rootDefaultAccess = Engine.Role.CanViewRootDefault;
                foreach (var connection in connections)
                {
                    // An entry the user cannot view is not added to the denied list; it only
                    // clears haveAccessToAll. For three entries where one is hidden, one editable
                    // and one not, the result holds one denied entry and haveAccessToAll false.
                    if (!Engine.Role.CanView(connection, rootDefaultAccess))
                    {
                        // Denied to view entry
                        haveAccessToAll = false;
                        continue;
                    }
                    // EnableEdit includes the engine's online or writable-offline gate, so when
                    // that gate is closed every viewable entry ends up in the denied list.
                    if (EnableEdit(connection))
                    {
                        // Can edit entry
                        continue;
                    }
                    // Cannot edit entry
                    denyEditConnections.Add(connection);
                }
                return new CanEditResult(denyEditConnections, haveAccessToAll);
            }
            /// <summary>
            /// Determines if entry (or root) information can be edited.
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            public CanSaveResult CanEditInformation(Connection connection)
            {
                // Follows CanEdit(Connection) except that the entry's read-only flag is not
                // checked and the role's CanEditInformation right decides.
                SaveMode saveMode = SaveMode.Modify;
                if (connection == null)
                {
                    return Context.AllowEdit ? CreateCanSaveOk(saveMode) : CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessDatasourceDenied);
                }
                var privateOrGlobalCanSaveResult = PrivateOrGlobalCanSaveResult(connection, saveMode);
                if (privateOrGlobalCanSaveResult != null)
                {
                    return privateOrGlobalCanSaveResult;
                }

                if (!Context.AllowEdit)
                {
                    return CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessDatasourceDenied);
                }
                
                return Engine.Role.CanEditInformation(connection) ? CreateCanSaveOk(saveMode) : CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessEntryDenied);
            }
            /// <summary>
            /// Determines if entries information can be edited in the specified group.
            /// </summary>
            /// <param name="group"></param>
            /// <returns></returns>
            public CanSaveResult CanEditInGroup(String group)
            {
                // Mirrors CanDeleteInGroup for the Modify mode and the AllowEdit flag, again
                // marking group-level refusals with IsDeniedInGroup.
                if (!Context.AllowEdit)
                {
                    return CreateCanSave(SaveMode.Modify, CanSaveResult.ValidationError.AccessDatasourceDenied);
                }
                if (!Engine.Role.CanEditInGroup(group))
                {
                    var result = CreateCanSave(SaveMode.Modify, CanSaveResult.ValidationError.AccessEntryDenied);
                    result.IsDeniedInGroup = true;
                    return result;
                }
                return CreateCanSaveOk(SaveMode.Modify);
            }
            /// <summary>
            /// Determines if entry (or root) playlist can be edited.
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            public bool CanEditPlaylist(Connection connection)
            {
                // Returns the Result of the same kind of CanSaveResult chain as CanEdit. Unlike
                // CanEdit, the entry's IsReadOnly flag is not consulted.
                if (!Engine.IsReadyOrOffline)
                {
                    return false;
                }
                if (connection != null && connection.IsExternalRepository)
                {
                    return false;
                }


                SaveMode saveMode = SaveMode.Modify;
                if (connection == null)
                {
                    // For the root, only the data source's AllowEdit flag decides.
                    return Context.AllowEdit ? CreateCanSaveOk(saveMode).Result : CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessDatasourceDenied).Result;
                }


                var privateOrGlobalCanSaveResult = PrivateOrGlobalCanSaveResult(connection, saveMode);
                if (privateOrGlobalCanSaveResult != null)
                {
                    return privateOrGlobalCanSaveResult.Result;
                }

                // A private entry passes this step regardless of AllowEdit and the engine's
                // read-only state, but it still needs the role's edit right at the end.
                var canEditPlaylist = (Context.AllowEdit && !Engine.IsReadOnly) || connection.IsPrivate;

                if (!Engine.IsReadyOrOffline)
                {
                    canEditPlaylist = false;
                }

                if (!canEditPlaylist)
                {
                    // A refusal at this step is reported as a data-source denial, not an entry
                    // denial.
                    return CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessDatasourceDenied).Result;
                }

                return Engine.Role.CanEdit(connection) ? CreateCanSaveOk(saveMode).Result : CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessEntryDenied).Result;

            }

            /// <summary>
            /// Determines if the current user can move connections
            /// </summary>
            /// <returns></returns>
            public bool CanMove()
            {
                // Moving is always allowed in user vault mode or for an administrator or vault
                // owner. Otherwise it depends on the custom security's CanMove, and is false when
                // no custom security is set.
                if (!Engine.UserVaultMode && !Engine.IsAdminOrVaultOwner)
                {
                    return Context.CustomSecurity?.CanMove ?? false;
                }
                return true;
            }

            /// <summary>
            /// Determines if the current user can move defined connection
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            public bool CanMove(Connection connection)
            {
                // Needs both the engine-wide move permission and the role's move right for this
                // entry.
                return CanMove() && Engine.Role.CanMove(connection);
            }

            /// <summary>
            /// Check if the actual user can get the password of given connection. 
            /// This will evaluate multiple elements like the connection type, the properties of the connection, if the user is administrator, etc...
            /// </summary>
            /// <param name="connection">Connection to check</param>
            /// <param name="checkSupportCopyCredentials">Determines if we need to checked the property of the credential resolver's CanCopyCredentials. We will removed this condition as soon as we have a real Credential resolver Class, not only descriptor</param>
            /// <param name="resolveConnection">Determines if we need to resolve the credentials to check if the underlying credentials are retrievable. If the item is going to be resolved anyway before checking retrievability then there is no need for a resolvation.</param>
            /// <returns>Returns true if user can get the given connection password, otherwise false.</returns>
            public bool CanViewPassword(Connection connection, bool checkSupportCopyCredentials = false, bool resolveConnection = false)
            {
                // Null and external-repository entries never expose a password, whatever the
                // flags.
                if (connection == null || connection.IsExternalRepository)
                {
                    return false;
                }

                if (checkSupportCopyCredentials)
                {
                    var credentialResolverConnectionTypeDescriptor = CredentialTypeManager.Find(connection);
                    if (credentialResolverConnectionTypeDescriptor != null && !credentialResolverConnectionTypeDescriptor.SupportCopyCredentials)
                    {
                        return false;
                    }
                }

                if (resolveConnection)
                {
                    // CanViewPasswordResolved gives a validity flag and an optional resolved
                    // entry. Invalid refuses; valid with no entry grants at once without any role
                    // check; otherwise the remaining checks run on the resolved entry instead of
                    // the original.
                    var (valid, resultConnection) = CanViewPasswordResolved(connection);
                    if (!valid)
                    {
                        return false;
                    }
                    if (resultConnection == null)
                    {
                        return true;
                    }
                    connection = resultConnection;
                }

                // A role that allows viewing the password grants access directly.
                if (Engine.Role.CanViewPassword(connection))
                {
                    return true;
                }

                // Without the role right, an active temporary-access grant for the Password right
                // still allows viewing. Any other TemporaryAccessResult refuses.
                return TemporaryAccessManager.ValidateTemporaryAccess(connection, SecurityRoleRight.Password, false, false, false, Engine) == TemporaryAccessResult.OK;
            }

            /// <summary>
            /// Determines if we can add in the passed connection.
            /// </summary>
            /// <param name="connection">null for root</param>
            /// <param name="isRoot"></param>
            /// <returns></returns>
            public bool EnableAdd(Connection connection, bool isRoot)
            {
                // A null entry forces the root case whatever isRoot says, so EnableAdd(null,
                // false) is judged as an add at the root.
                if (connection == null)
                {
                    isRoot = true;
                }

                // Both the connection manager's readiness and the engine's online or
                // writable-offline state must hold before any add is allowed.
                if (!ConnectionManager.IsReadyOrOffline(null))
                {
                    return false;
                }
                if (!Engine.IsOnlineOrWritableOffline)
                {
                    return false;
                }
                if (connection != null && connection.IsExternalRepository)
                {
                    return false;
                }
                if (isRoot)
                {
                    // Adding at the root depends only on the role's CanAddInRoot. For any other
                    // entry, the Result of CanAdd decides.
                    return Engine.Role.CanAddInRoot;
                }
                return CanAdd(connection).Result;
            }
            /// <summary>
            /// Determines if entry (or root) can be deleted.
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            public bool EnableDelete(Connection connection)
            {
                // Same gate order as EnableEditInformation: readiness, then external repository,
                // then the full CanDelete chain.
                if (!ConnectionManager.IsReadyOrOffline(null))
                {
                    return false;
                }
                if (connection != null && connection.IsExternalRepository)
                {
                    return false;
                }
                return CanDelete(connection).Result;
            }
            /// <summary>
            /// Determines if entry (or root) can be edited.
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            public bool EnableEdit(Connection connection)
            {
                // Gated on the engine's IsOnlineOrWritableOffline, not on ConnectionManager
                // readiness as in EnableDelete and EnableEditInformation.
                if (!Engine.IsOnlineOrWritableOffline)
                {
                    return false;
                }
                if (connection != null && connection.IsExternalRepository)
                {
                    return false;
                }
                return CanEdit(connection).Result;
            }
            /// <summary>
            /// Determines if entry (or root) information can be edited.
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            public bool EnableEditInformation(Connection connection)
            {
                if (!ConnectionManager.IsReadyOrOffline(null))
                {
                    return false;
                }
                if (connection != null && connection.IsExternalRepository)
                {
                    return false;
                }
                return CanEditInformation(connection).Result;
            }
            /// <summary>
            /// Analyzes the specified connections and extracts the protected groups missing from the connections tree, forcing their <see cref="IntelligentCacheAction"/>
            /// </summary>
            /// <param name="connectionsWithProtectedGroups">Connections matching <see cref="ConnectionType.FolderProtected"/></param>
            /// <param name="connections">Connections tree of the data source</param>
            public void ExtractProtectedGroups(Connection[] connectionsWithProtectedGroups, Connection[] connections)
            {
                // Cleared first so each call replaces any earlier list. For an administrator or
                // vault owner it stays null, and IsProtectedGroup then always answers false.
                protectedGroups = null;
                if (Engine.IsAdminOrVaultOwner)
                {
                    return;
                }

                if (connectionsWithProtectedGroups == null)
                {
                    connectionsWithProtectedGroups = Array.Empty<Connection>();
                }

                // With no loaded tree, every folder-protected entry counts as missing from it.
                if (ArrayUtils.IsNullOrEmpty(connections))
                {
                    protectedGroups = connectionsWithProtectedGroups.Where(c => c.ConnectionType == ConnectionType.FolderProtected).ToArray();
                    return;
                }

                // Not the best way since we recreate the whole hierarchy but currently there is not other way
                protectedGroups = (
                    from p in connectionsWithProtectedGroups
                    join c in connections on p.ID equals c.ID into ps
                    from r in ps.DefaultIfEmpty()
                    where r == null && p.ConnectionType == ConnectionType.FolderProtected
                    select p
                ).ToArray();

                // The query above is a left join on ID that keeps only protected folders with no
                // match in the tree (r == null). For protected folders A and B and a tree holding
                // B, the list is [A]. Each kept folder is then marked to force its cache action.
                protectedGroups.ForEach(g => g.IntelligentCacheAction = IntelligentCacheAction.Force);
            }
            /// <summary>
            /// Determines delete permissions
            /// </summary>       
            /// <param name="connection"></param>
            /// <returns></returns>
            public String GetDeletePermissions(Connection connection)
            {
                // Empty when the custom per-right override matches none of the known values; no
                // null check is made, so a null entry or security object throws.
                // The entry-wide override comes first; the per-right permission is read only when
                // the entry uses Custom.
                switch (connection.Security.RoleOverride)
                {
                    case SecurityRoleOverride.AdministratorOnly:
                        return LocalizationManager.GetEnumText(SecurityRoleOverride.AdministratorOnly);
                    case SecurityRoleOverride.OwnerOnly:
                        return LocalizationManager.GetEnumText(SecurityRoleOverride.OwnerOnly);
                    case SecurityRoleOverride.Inherited:
                        // For an inherited entry-wide override, the text comes from the role's
                        // inherited access info for the Delete right.
                        return Engine.Role.GetInheritedAccessInfo(connection, SecurityRoleRight.Delete).Text;
                    case SecurityRoleOverride.Custom:
                        var info = connection.Security.GetPermissions(SecurityRoleRight.Delete);
                        if (info.Override == SecurityRoleOverride.AdministratorOnly)
                        {
                            return LocalizationManager.GetEnumText(SecurityRoleOverride.AdministratorOnly);
                        }
                        if (info.Override == SecurityRoleOverride.OwnerOnly)
                        {
                            return LocalizationManager.GetEnumText(SecurityRoleOverride.OwnerOnly);
                        }
                        if (info.Override == SecurityRoleOverride.Inherited)
                        {
                            return Engine.Role.GetInheritedAccessInfo(connection, SecurityRoleRight.Delete).Text;
                        }
                        if (info.Override == SecurityRoleOverride.Custom)
                        {
                            // A custom per-right override lists its allowed roles, formatted by
                            // the context's role helper.
                            return Context.Role.FormatRoles(info.Roles);
                        }
                        break;
                }
                return String.Empty;
            }
            /// <summary>
            /// Determines edit permissions
            /// </summary>       
            /// <param name="connection"></param>
            /// <returns></returns>
            public String GetEditPermissions(Connection connection)
            {
                // Same shape as GetDeletePermissions for the Edit right. The entry-wide override
                // is read first, the per-right permission only for Custom, and an empty string is
                // returned when nothing matches. A null entry or security object throws here as
                // well.
                switch (connection.Security.RoleOverride)
                {
                    case SecurityRoleOverride.AdministratorOnly:
                        return LocalizationManager.GetEnumText(SecurityRoleOverride.AdministratorOnly);
                    case SecurityRoleOverride.OwnerOnly:
                        return LocalizationManager.GetEnumText(SecurityRoleOverride.OwnerOnly);
                    case SecurityRoleOverride.Inherited:
                        return Engine.Role.GetInheritedAccessInfo(connection, SecurityRoleRight.Edit).Text;
                    case SecurityRoleOverride.Custom:
                        var info = connection.Security.GetPermissions(SecurityRoleRight.Edit);
                        if (info.Override == SecurityRoleOverride.AdministratorOnly)
                        {
                            return LocalizationManager.GetEnumText(SecurityRoleOverride.AdministratorOnly);
                        }
                        if (info.Override == SecurityRoleOverride.OwnerOnly)
                        {
                            return LocalizationManager.GetEnumText(SecurityRoleOverride.OwnerOnly);
                        }
                        if (info.Override == SecurityRoleOverride.Inherited)
                        {
                            return Engine.Role.GetInheritedAccessInfo(connection, SecurityRoleRight.Edit).Text;
                        }
                        if (info.Override == SecurityRoleOverride.Custom)
                        {
                            return Context.Role.FormatRoles(info.Roles);
                        }
                        break;
                }
                return String.Empty;
            }
            /// <summary>
            /// Determines view permissions
            /// </summary>       
            /// <param name="connection"></param>
            /// <returns></returns>
            public String GetViewPermissions(Connection connection)
            {
                // Same shape again for the View right, with the same empty result when nothing
                // matches and no null check on the entry.
                switch (connection.Security.RoleOverride)
                {
                    case SecurityRoleOverride.AdministratorOnly:
                        return LocalizationManager.GetEnumText(SecurityRoleOverride.AdministratorOnly);
                    case SecurityRoleOverride.OwnerOnly:
                        return LocalizationManager.GetEnumText(SecurityRoleOverride.OwnerOnly);
                    case SecurityRoleOverride.Inherited:
                        return Engine.Role.GetInheritedAccessInfo(connection, SecurityRoleRight.View).Text;
                    case SecurityRoleOverride.Custom:
                        var info = connection.Security.GetPermissions(SecurityRoleRight.View);
                        if (info.Override == SecurityRoleOverride.AdministratorOnly)
                        {
                            return LocalizationManager.GetEnumText(SecurityRoleOverride.AdministratorOnly);
                        }
                        if (info.Override == SecurityRoleOverride.OwnerOnly)
                        {
                            return LocalizationManager.GetEnumText(SecurityRoleOverride.OwnerOnly);
                        }
                        if (info.Override == SecurityRoleOverride.Inherited)
                        {
                            return Engine.Role.GetInheritedAccessInfo(connection, SecurityRoleRight.View).Text;
                        }
                        if (info.Override == SecurityRoleOverride.Custom)
                        {
                            return Context.Role.FormatRoles(info.Roles);
                        }
                        break;
                }
                return String.Empty;
            }
            /// <summary>
            /// Injects the protected groups into a new array built from the engine's connection list
            /// </summary>
            /// <returns></returns>
            public Connection[] InjectProtectedGroups()
            {
                // The engine's list is copied to a new array, so injecting groups never changes
                // the engine's own list.
                var connections = Engine.InternalConnectionList.ToArray();
                if (ArrayUtils.IsNullOrEmpty(connections))
                {
                    return connections;
                }

                // Until ExtractProtectedGroups has stored some groups, the plain copy is returned.
                if (ArrayUtils.IsNullOrEmpty(protectedGroups))
                {
                    return connections;
                }

                var groups = connections.ToList();
                foreach (var group in protectedGroups)
                {
                    // A group is added only when no entry with the same ID is present, so repeated
                    // groups are not duplicated. The check scans the whole list once per group.
                    if (!groups.Any(t => t.ID == group.ID))
                    {
                        groups.Add(group);
                    }
                }
                return groups.ToArray();
            }
            /// <summary>
            /// Determines if the specified connection is a protected group
            /// </summary>
            /// <param name="connection"></param>
            /// <returns></returns>
            public bool IsProtectedGroup(Connection connection)
            {
                if (connection == null)
                {
                    return false;
                }
                if (ArrayUtils.IsNullOrEmpty(protectedGroups))
                {
                    return false;
                }
                // Matches on the Group value, not on ID. Every entry whose Group equals that of
                // any stored protected folder is reported, including the folder itself.
                return protectedGroups.Any(g => g.Group == connection.Group);
            }
            /// <summary>
            /// Resets the stored protected group
            /// </summary>
            public void ResetCache()
            {
                // Afterwards IsProtectedGroup returns false and InjectProtectedGroups returns a
                // plain copy until ExtractProtectedGroups runs again.
                protectedGroups = null;
            }
            /// <summary>
            /// True if data source support or force to true if add-on Entry Security Analyzer is enabled
            /// </summary>
            /// <returns></returns>
            public bool SupportEntrySecurityAnalyzer()
            {
                // Needs both conditions: the analyzer right or a private engine, and a non-null
                // data source that supports reports. A missing data source gives false.
                return ((Engine.Role.HasAccess(SecurityRoleDataSourceRight.EntrySecurityAnalyzer) || Engine.IsPrivate)
                    && Engine.DataSource != null && Engine.DataSource.SupportReports);
            }
            /// <summary>
            /// Builds a failing result for the given mode and validation error, passing null as the
            /// third argument. Success results come from CreateCanSaveOk instead.
            /// </summary>
            private static CanSaveResult CreateCanSave(SaveMode saveMode, CanSaveResult.ValidationError error)
            {
                return new CanSaveResult(saveMode, error, null);
            }
        }
    }
}
