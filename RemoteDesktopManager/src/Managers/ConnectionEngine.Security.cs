/*
 * Applies role-based security to connection entries: it filters lists of entries, decides whether
 * the current user holds a right, and builds display info that names where an effective permission
 * comes from. RoleSubEngine resolves a right in a fixed order. It checks the entry's own override
 * first, then the groups returned by Engine.GetInheritedGroups from the end of that array
 * backwards, then the vault-level system settings permissions, and finally the built-in default
 * from SecurityRoleManager.GetDefaultValue. Administrators, vault owners and data sources where
 * IsSupported is false skip this walk through shared pre-checks. SecuritySubEngine uses these
 * results and the data source context to answer UI questions about drag and drop, revealing
 * passwords and adding entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine
    {
        public partial class RoleSubEngine : BaseSubEngine
        {
            #region FilterSecurity

            /// <summary>
            /// Filter an array of connections based on the current user role.
            /// </summary>
            /// <returns>An array of connections.</returns>
            public Connection[] FilterSecurity(Connection[] connectionList)
            {
                // A null or empty input returns a new empty array, so callers never get null back.
                if (connectionList.IsNullOrEmpty())
                {
                    return [];
                }

                // The count is captured before filtering so the profiler log below can report it
                // beside the count after filtering.
                Int32 connectionListCountBefore = connectionList.Length;


                Connection[] connections;

                // Administrators, vault owners and data sources without role support skip every
                // view check, but their list still passes through ToFilteredArray like the
                // filtered path.
                if (!IsSupported || Engine.IsAdminOrVaultOwner)
                {
                    connections = ToFilteredArray(connectionList);
                }
                else
                {
                    // Null entries are dropped here, so later steps that read members of each item
                    // never see null.
                    List<Connection> filteredConnectionList = connectionList.Where(c => c != null).ToList();
                    // The root default is read once and passed to every CanView call, so it is not
                    // recomputed for each entry.
                    Boolean canViewRootDefault = CanViewRootDefault;

                    // This loop walks the original array, not the working copy, so a group still
                    // drives removal of its children even after an earlier group's removal took it
                    // out of the copy.
                    foreach (Connection connection in connectionList)
                    {
                        // Only real groups that carry an explicit view override count here;
                        // templates and groups whose override is None leave their children alone.
                        if (connection != null && connection.ConnectionType == ConnectionType.Group && !connection.IsTemplate && connection.Security.ViewOverride != SecurityRoleOverride.None)
                        {
                            // Removes any previously created connection children of this group
                            if (!CanView(connection, canViewRootDefault))
                            {
                                // The group itself stays in the list; only its children are
                                // removed from the working copy.
                                ConnectionManager.RemoveConnectionsInGroup(connection, filteredConnectionList);
                            }
                        }
                    }

                    // we need to keep a group without user access so we can display it only as path to children
                    List<Connection> toRemove = [];
                    // Groups and SystemData entries are never removed in this pass, which keeps an
                    // unviewable group as a path to children the user may still see.
                    foreach (Connection connection in filteredConnectionList)
                    {
                        if (connection.ConnectionType != ConnectionType.Group && connection.ConnectionType != ConnectionType.SystemData && !CanView(connection, canViewRootDefault))
                        {
                            // Removal is collected into a separate list because the list being
                            // enumerated cannot be changed inside the foreach.
                            toRemove.Add(connection);
                        }
                    }

                    // Sub-connections go with their removed parent. The match compares ParentID to
                    // IDString without case, so a parent "ABC" also removes a sub-connection whose
                    // ParentID is "abc".
                    Connection[] connectionsToRemove = filteredConnectionList
                        .Where(c => c.IsSubConnection && toRemove.Any(p => string.Equals(p.IDString, c.ParentID, StringComparison.OrdinalIgnoreCase)))
                        .ToArray();

                    // Except has set semantics, so besides dropping the removed items it also
                    // collapses duplicate references in the working list into one.
                    connections = filteredConnectionList.Except(toRemove).Except(connectionsToRemove).ToArray();

                    connections = ToFilteredArray(connections);
                }


                // The profiler check comes first so the log message is only formatted when
                // security-filtering profiling is on.
                if (ProfileManager.IsProfilerLevel(ProfilerLevel.SecurityFiltering))
                {
                    Int32 connectionListCountAfter = connections.Length;

                    // A call that takes one entry and keeps it (1 in, 1 out) is not logged, which
                    // keeps single-item checks quiet. A call of 1 in and 0 out, or 5 in and 3 out,
                    // is logged.
                    if (connectionListCountBefore != 1 || connectionListCountAfter != 1)
                    {
                        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"SecurityRoleManager.FilterSecurity([{connectionListCountBefore}]) => [{connectionListCountAfter}]"), ProfilerLevel.SecurityFiltering);
                    }
                }

                return connections;
            }

            #endregion


            /// <summary>
            /// Get the inherited role information of a data source access right.
            /// </summary>
            /// <param name="right">The data source access right.</param>
            /// <returns>The inherited role information.</returns>
            public InheritedRoleInfo GetDataSourcePermissionAccessInfo(SecurityRoleDataSourceRight right)
            {
                // Without role support there is no permission source to describe, so the empty
                // info is returned.
                if (IsSupported == false)
                {
                    return InheritedRoleInfo.Empty;
                }

                // Data source rights are read only from the data source settings. Unlike HasAccess
                // for a data source right, this method never falls back to the root connection.
                PermissionDataSourceSecurityRoleInfo permissions = GetPermissions(Context.DataSourceSettings, right);

                switch (permissions.Override)
                {
                    case SecurityRoleOverride.Role:
                        // The source label is always the data source label; only the value
                        // differs: formatted role names, or the Allowed or Disallowed override.
                        return new InheritedRoleInfo(Context.Role.FormatRoles(permissions.Roles), BusinessResources.SecurityRoleOverride_DataSource);
                    case SecurityRoleOverride.Allowed:
                        return new InheritedRoleInfo(SecurityRoleOverride.Allowed, BusinessResources.SecurityRoleOverride_DataSource);
                    case SecurityRoleOverride.Disallowed:
                        return new InheritedRoleInfo(SecurityRoleOverride.Disallowed, BusinessResources.SecurityRoleOverride_DataSource);
                    default:
                    {
                        // None, Default or any other override falls back to the built-in default,
                        // shown as localized Allowed or Disallowed text instead of an override
                        // value.
                        Boolean defaultValue = SecurityRoleManager.GetDefaultValue(right);

                        return !defaultValue ? new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Disallowed, BusinessResources.SecurityRoleOverride_DataSource) : new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Allowed, BusinessResources.SecurityRoleOverride_DataSource);
                    }
                }
            }

            /// <summary>
            /// Describes which level decides a connection right and what it decides, for display.
            /// An empty source name means the entry's own override decides.
            /// </summary>
            public InheritedRoleInfo GetInheritedAccessInfo(Connection connection, SecurityRoleRight right, Boolean isNewEntry = false)
            {
                if (IsSupported == false)
                {
                    return InheritedRoleInfo.Empty;
                }

                // A null entry yields the empty info rather than an exception.
                if (connection == null)
                {
                    return InheritedRoleInfo.Empty;
                }

                PermissionSecurityRoleInfo permissions = this.GetPermissions(connection, right);

                switch (permissions.Override)
                {
                    case SecurityRoleOverride.Default:
                    case SecurityRoleOverride.None:
                    {
                        // Default or None on the entry defers to its groups, checked from the end
                        // of the inherited array towards the start; the first group that decides
                        // wins.
                        Connection[] inheritedGroups = Engine.GetInheritedGroups(connection);

                        Int32 count = inheritedGroups.Length;

                        // For an existing group the last element of the inherited array is left
                        // out of the walk. A new entry keeps every element. For example, 3
                        // inherited groups on an existing group give count 2, so indices 1 and 0
                        // are checked.
                        if (connection.ConnectionType == ConnectionType.Group && !isNewEntry)
                        {
                            count--;
                        }

                        for (Int32 i = count - 1; i > -1; i--)
                        {
                            Connection inheritedGroup = inheritedGroups[i];

                            if (inheritedGroup == null)
                            {
                                continue;
                            }

                            PermissionSecurityRoleInfo inheritedPermissions = this.GetPermissions(inheritedGroup, right);

                            switch (inheritedPermissions.Override)
                            {
                                // A group with no override is skipped, unless it is the SystemData
                                // entry and the data source supports system settings permissions;
                                // in that case the vault permissions decide.
                                case SecurityRoleOverride.None when inheritedGroup.ConnectionType != ConnectionType.SystemData || !DataSource.IsSystemSettingsPermissionsSupported:
                                    continue;
                                case SecurityRoleOverride.None:
                                {
                                    if (inheritedGroup.ConnectionType == ConnectionType.SystemData)
                                    {
                                        // Returns immediately, so groups earlier in the array are
                                        // never examined once the SystemData level is reached.
                                        return GetSystemSettingsInheritedRoleInfo(right);
                                    }

                                    break;
                                }
                                // Default is handled the same way as None: skipped on ordinary
                                // groups, and deferred to system settings on a supported
                                // SystemData entry.
                                case SecurityRoleOverride.Default when inheritedGroup.ConnectionType != ConnectionType.SystemData || !DataSource.IsSystemSettingsPermissionsSupported:
                                    continue;
                                case SecurityRoleOverride.Default:
                                {
                                    if (inheritedGroup.ConnectionType == ConnectionType.SystemData)
                                    {
                                        return GetSystemSettingsInheritedRoleInfo(right);
                                    }

                                    break;
                                }
                                case SecurityRoleOverride.Allowed:
                                    // An explicit override on a group ends the walk and names that
                                    // group as the source.
                                    return new InheritedRoleInfo(SecurityRoleOverride.Allowed, inheritedGroup.Name);
                                case SecurityRoleOverride.Role:
                                    return new InheritedRoleInfo(Context.Role.FormatRoles(inheritedPermissions.Roles), inheritedGroup.Name);
                                case SecurityRoleOverride.Disallowed:
                                    return new InheritedRoleInfo(SecurityRoleOverride.Disallowed, inheritedGroup.Name);
                                default:
                                    continue;
                            }
                        }

                        // No group decided, so the built-in default applies. It is labelled System
                        // Settings when the data source supports those permissions and Root
                        // otherwise.
                        Boolean defaultValue = SecurityRoleManager.GetDefaultValue(right);

                        return defaultValue ? new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Allowed, DataSource.IsSystemSettingsPermissionsSupported ? UIResources.lblSystemSettings : BusinessResources.ConnectionType_Root) : new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Disallowed, DataSource.IsSystemSettingsPermissionsSupported ? UIResources.lblSystemSettings : BusinessResources.ConnectionType_Root);
                    }
                    // An override set on the entry itself wins over any group and gets an empty
                    // source name.
                    case SecurityRoleOverride.Role:
                        return new InheritedRoleInfo(Context.Role.FormatRoles(permissions.Roles), string.Empty);
                    case SecurityRoleOverride.Allowed:
                        return new InheritedRoleInfo(SecurityRoleOverride.Allowed, string.Empty);
                    case SecurityRoleOverride.Disallowed:
                        return new InheritedRoleInfo(SecurityRoleOverride.Disallowed, string.Empty);
                    // Any other override, such as WarnRole, produces no info here.
                    default:
                        return InheritedRoleInfo.Empty;
                }
            }

            /// <summary>
            /// Get the permissions of a connection for the specified access right.
            /// </summary>
            /// <param name="connection">The connection.</param>
            /// <param name="right">The access right.</param>
            /// <returns>The permissions of the connection, or null when no connection is given.</returns>
            public PermissionSecurityRoleInfo GetPermissions(Connection connection, SecurityRoleRight right)
            {
                // Callers such as GetInheritedAccessInfo rely on this null result only for groups
                // they have already filtered. Reading Override from it without a check would
                // throw.
                if (connection == null)
                {
                    return null;
                }

                // Only the Role override carries per-right role lists. Any other entry-level
                // override (Allowed, Disallowed, Default, None, WarnRole) is wrapped as is, so it
                // applies to every right.
                if (connection.Security.RoleOverride == SecurityRoleOverride.Role)
                {
                    return connection.Security.GetPermissions(right);
                }

                return new PermissionSecurityRoleInfo(right) { Override = connection.Security.RoleOverride };
            }

            /// <summary>
            /// Determine if a user has the specified data source access right.
            /// </summary>
            /// <returns>True if user has the access right, False otherwise.</returns>
            public Boolean HasAccess(SecurityRoleDataSourceRight right)
            {
                // In user vault mode import, export and custom list updates are always granted.
                // The Security right is granted only for a USERLOCAL data source; otherwise it
                // falls through to the checks below.
                if (Engine.UserVaultMode)
                {
                    switch (right)
                    {
                        case SecurityRoleDataSourceRight.ImportData:
                        case SecurityRoleDataSourceRight.ExportData:
                        case SecurityRoleDataSourceRight.UpdateCustomList:
                            return true;
                        case SecurityRoleDataSourceRight.Security when DataSource.DataSourceType == DataSourceType.USERLOCAL:
                            return true;
                    }
                }


                // Administrators hold every data source right. This check comes after the vault
                // mode block, which can only grant.
                if (Context.IsAdministrator)
                {
                    return true;
                }

                // Vault owners get the listed rights outright; any right not listed goes on to the
                // normal permission lookup.
                if (Engine.IsVaultOwner)
                {
                    switch (right)
                    {
                        case SecurityRoleDataSourceRight.StatusView:
                        case SecurityRoleDataSourceRight.ServerLocalLog:
                        case SecurityRoleDataSourceRight.ExportData:
                        case SecurityRoleDataSourceRight.ImportData:
                        case SecurityRoleDataSourceRight.UpdateCustomList:
                        case SecurityRoleDataSourceRight.References:
                        case SecurityRoleDataSourceRight.PreferredHostSelector:
                        case SecurityRoleDataSourceRight.FavoritesListWithHostSelector:
                        case SecurityRoleDataSourceRight.UpdateTemplate:
                        case SecurityRoleDataSourceRight.UpdateZohoDesk:
                        case SecurityRoleDataSourceRight.UpdatePSpecTemplate:
                        case SecurityRoleDataSourceRight.Security:
                        case SecurityRoleDataSourceRight.Vault:
                        case SecurityRoleDataSourceRight.AccessRequest:
                        case SecurityRoleDataSourceRight.ReSharePlus:
                        case SecurityRoleDataSourceRight.UpdatePowerPanel:
                        case SecurityRoleDataSourceRight.Documentation:
                            return true;
                    }
                }

                Boolean defaultValue = SecurityRoleManager.GetDefaultValue(right);

                // Without role support or a root connection there are no stored permissions to
                // read, so the built-in default is the answer.
                if (!IsSupported || !Engine.HasRootConnection)
                {
                    return defaultValue;
                }

                PermissionDataSourceSecurityRoleInfo permissions = GetPermissions(Context.DataSourceSettings, right);

                // A Default override on the data source settings defers to the permissions stored
                // on the root connection for the same right.
                if (permissions.Override == SecurityRoleOverride.Default)
                {
                    permissions = GetPermissions(Engine.RootConnection.Root, right);
                }

                switch (permissions.Override)
                {
                    case SecurityRoleOverride.Role:
                        {
                            // Role access depends on membership of the current user, identified by
                            // both the user info ID and the logged-in user name.
                            return Context.Role.UserHasRole(permissions.Roles, Context.UserInfoID, Context.User.CurrentLoggedUserName);
                        }
                    case SecurityRoleOverride.Allowed:
                        return true;
                    case SecurityRoleOverride.Disallowed:
                        return false;
                    // Default can still appear here when the root connection also says Default; it
                    // resolves to the built-in default, as None and any other value do.
                    case SecurityRoleOverride.Default:
                        return defaultValue;
                    default:
                        return defaultValue;
                }
            }

            /// <summary>
            /// Determine if a user has at least the specified access right of a connection, can inherit from parent group.
            /// </summary>
            /// <param name="connection">The connection.</param>
            /// <param name="right">The access right.</param>
            /// <returns>True if user has at least the right restriction, False otherwise.</returns>
            public Boolean HasAccess(Connection connection, SecurityRoleRight right)
            {
                // The default is computed first because the pre-check needs it for the cases it
                // answers directly, such as no role support or a null connection.
                Boolean defaultValue = SecurityRoleManager.GetDefaultValue(right);

                (Boolean shouldReturn, Boolean returnValue) = PreHasAccessCheck([connection], defaultValue);

                if (!shouldReturn)
                {
                    // Temporary access is only consulted when the normal permissions deny. For
                    // example, a Disallowed group still passes if temporary access for this right
                    // is approved.
                    return this.HasAccessRaw(connection, right, defaultValue) || PostHasAccessCheck(connection, right);
                }

                return returnValue;
            }

            /// <summary>
            /// Thin wrappers so data source rights can be read from the settings or from the root
            /// connection through overloads of the same name.
            /// </summary>
            private static PermissionDataSourceSecurityRoleInfo GetPermissions(DataSourceSettings dataSourceSettings, SecurityRoleDataSourceRight right)
            {
                return dataSourceSettings.GetPermissions(right);
            }

            private static PermissionDataSourceSecurityRoleInfo GetPermissions(RootConnection connection, SecurityRoleDataSourceRight right)
            {
                return connection.GetPermissions(right);
            }

            /// <summary>
            /// Last step of the group walk in HasAccessRaw: when no entry or group decided, the
            /// vault-level system settings permissions decide.
            /// </summary>
            private Boolean GetRootParentAccess(SecurityRoleRight right, Boolean defaultValue)
            {
                // If the datasource does not support system settings permissions, we need to return the default value.
                if (DataSource.IsSystemSettingsPermissionsSupported == false)
                {
                    return defaultValue;
                }

                PermissionSecurityRoleInfo vaultPermissions = Context.DataSourceSettings.GetVaultPermissions(right);

                // Only Role, Allowed and Disallowed decide; Default, None and any other value fall
                // through to the built-in default.
                switch (vaultPermissions.Override)
                {
                    case SecurityRoleOverride.Default:
                        {
                            break;
                        }
                    case SecurityRoleOverride.Role:
                        return Context.Role.UserHasRole(vaultPermissions.Roles, Context.UserInfoID, Context.User.CurrentLoggedUserName);
                    case SecurityRoleOverride.Allowed:
                        return true;
                    case SecurityRoleOverride.Disallowed:
                        return false;
                    case SecurityRoleOverride.None:
                        break;
                    default:
                        break;
                }

                return defaultValue;
            }

            /// <summary>
            /// Display counterpart of GetRootParentAccess. It reads the same vault permissions but
            /// returns info labelled System Settings instead of a Boolean.
            /// </summary>
            private InheritedRoleInfo GetSystemSettingsInheritedRoleInfo(SecurityRoleRight right)
            {
                PermissionSecurityRoleInfo vaultPermissions = Context.DataSourceSettings.GetVaultPermissions(right);

                switch (vaultPermissions.Override)
                {
                    case SecurityRoleOverride.Default:
                        {
                            break;
                        }
                    case SecurityRoleOverride.Role:
                        return new InheritedRoleInfo(Context.Role.FormatRoles(vaultPermissions.Roles), UIResources.lblSystemSettings);
                    case SecurityRoleOverride.Allowed:
                        return new InheritedRoleInfo(SecurityRoleOverride.Allowed, UIResources.lblSystemSettings);
                    case SecurityRoleOverride.Disallowed:
                        return new InheritedRoleInfo(SecurityRoleOverride.Disallowed, UIResources.lblSystemSettings);
                    case SecurityRoleOverride.None:
                        break;
                    default:
                        break;
                }

                // Unlike GetRootParentAccess, this method does not check
                // IsSystemSettingsPermissionsSupported itself; GetInheritedAccessInfo only calls
                // it when that support is present.
                Boolean defaultValue = SecurityRoleManager.GetDefaultValue(right);

                return defaultValue ? new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Allowed, UIResources.lblSystemSettings) : new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Disallowed, UIResources.lblSystemSettings);
            }

            /// <summary>
            /// Access over a set of entries holds only if every entry passes. A null entry counts
            /// as the built-in default, and the pre-check returns the default outright when the
            /// first entry is null.
            /// </summary>
            private Boolean HasAccess(Connection[] connections, SecurityRoleRight right)
            {
                Boolean defaultValue = SecurityRoleManager.GetDefaultValue(right);

                (Boolean shouldReturn, Boolean returnValue) = PreHasAccessCheck(connections, defaultValue);

                if (!shouldReturn)
                {
                    // All stops at the first entry that fails, so temporary access is not
                    // validated for entries after it.
                    return connections.All(c => c == null ? defaultValue : this.HasAccessRaw(c, right, defaultValue) || PostHasAccessCheck(c, right));
                }

                return returnValue;
            }

            /// <summary>
            /// Resolves a connection right without the pre-checks or temporary access; callers must
            /// run PreHasAccessCheck first so that connection is not null.
            /// </summary>
            private Boolean HasAccessRaw(Connection connection, SecurityRoleRight right, Boolean defaultValue)
            {
                PermissionSecurityRoleInfo permissions = GetPermissions(connection, right);

                switch (permissions.Override)
                {
                    // WarnRole for a user outside its roles gives no answer at the entry level, so
                    // it is treated like Default and None and resolved through the groups.
                    case SecurityRoleOverride.WarnRole when !Context.Role.UserHasRole(permissions.Roles, Context.UserInfoID, Context.User.CurrentLoggedUserName):
                    case SecurityRoleOverride.Default:
                    case SecurityRoleOverride.None:
                    {
                        // Unlike GetInheritedAccessInfo, every element of the inherited array is
                        // checked here, and a None or SystemData group does not stop the walk
                        // early.
                        Connection[] inheritedGroups = Engine.GetInheritedGroups(connection);
                        for (Int32 i = inheritedGroups.Length - 1; i > -1; i--)
                        {
                            Connection inheritedGroup = inheritedGroups[i];

                            if (inheritedGroup == null)
                            {
                                continue;
                            }

                            PermissionSecurityRoleInfo inheritedPermissions = GetPermissions(inheritedGroup, right);

                            switch (inheritedPermissions.Override)
                            {
                                // break leaves only the inner switch, so a group with no override
                                // just moves the loop on to the next element.
                                case SecurityRoleOverride.None:
                                    break;
                                case SecurityRoleOverride.WarnRole:
                                {
                                    // A WarnRole group grants access to its role members; for
                                    // anyone else the walk continues instead of denying.
                                    if (Context.Role.UserHasRole(inheritedPermissions.Roles, Context.UserInfoID, Context.User.CurrentLoggedUserName))
                                    {
                                        return true;
                                    }

                                    break;
                                }
                                case SecurityRoleOverride.Allowed:
                                    return true;
                                case SecurityRoleOverride.Role:
                                    return Context.Role.UserHasRole(inheritedPermissions.Roles, Context.UserInfoID, Context.User.CurrentLoggedUserName);
                                case SecurityRoleOverride.Disallowed:
                                    return false;
                                default:
                                    continue;
                            }
                        }

                        // No group decided, so the vault-level permissions, or the built-in
                        // default, give the answer.
                        return GetRootParentAccess(right, defaultValue);
                    }
                    // This case is reached only when the user holds one of the WarnRole roles,
                    // because the guarded case above took every other user.
                    case SecurityRoleOverride.WarnRole:
                        return true;
                    case SecurityRoleOverride.Role:
                        return Context.Role.UserHasRole(permissions.Roles, Context.UserInfoID, Context.User.CurrentLoggedUserName);
                    case SecurityRoleOverride.Allowed:
                        return true;
                    case SecurityRoleOverride.Disallowed:
                        return false;
                    default:
                        return defaultValue;
                }
            }

            /// <summary>
            /// Grants access only when the temporary access manager returns Approved for this entry
            /// and right; any other result, or a null entry, counts as no extra access.
            /// </summary>
            private Boolean PostHasAccessCheck(Connection connection, SecurityRoleRight right)
            {
                if (connection == null)
                {
                    return false;
                }

                return TemporaryAccessManager.ValidateTemporaryAccess(connection, right, engine: Engine) == TemporaryAccessResult.Approved;
            }

            /// <summary>
            /// Returns (shouldReturn, value). shouldReturn true means value is the final answer;
            /// false means the caller must resolve the right itself, and the second item is then
            /// ignored.
            /// </summary>
            private (Boolean, Boolean) PreHasAccessCheck(Connection[] connections, Boolean defaultValue)
            {
                // The administrator and vault owner check comes before the support check, so these
                // users are granted access even when the data source has no role support.
                if (Engine.IsAdminOrVaultOwner)
                {
                    return (true, true);
                }

                if (!IsSupported)
                {
                    return (true, defaultValue);
                }

                if (Engine.UserVaultMode)
                {
                    return (true, true);
                }

                if (connections.IsNullOrEmpty())
                {
                    return (true, defaultValue);
                }

                // Only the first element is checked for null. The array overload handles null
                // elements after the first by giving them the default value.
                if (connections.FirstOrDefault() == null)
                {
                    return (true, defaultValue);
                }

                return (false, false);
            }
        }

        public partial class SecuritySubEngine : BaseSubEngine
        {
            public SecuritySubEngine(ConnectionEngine engine) : base(engine)
            {
            }

            Connection[] protectedGroups = null;

            /// <summary>
            /// Without a data source, drag and drop is never allowed. Administrators and vault
            /// owners always get it; everyone else depends on the custom security setting.
            /// </summary>
            public Boolean AllowDragAndDrop
            {
                get
                {
                    if (Engine.DataSource == null)
                    {
                        return false;
                    }

                    return Engine.IsAdminOrVaultOwner || Context.CustomSecurity.AllowDragAndDrop;
                }
            }

            private Dictionary<Guid, List<SecurityRoleRight>> temporaryAccessPermissionCache;

            /// <summary>
            /// The cache dictionary is created on first read. Setting it to null makes the next
            /// read create a fresh empty dictionary, so the getter never returns null.
            /// </summary>
            public Dictionary<Guid, List<SecurityRoleRight>> TemporaryAccessPermissionCache
            {
                get => temporaryAccessPermissionCache ??= new Dictionary<Guid, List<SecurityRoleRight>>();
                set => temporaryAccessPermissionCache = value;
            }

            /// <summary>
            /// Determine if the current user is allowed to use the "Reveal Password" feature.
            /// </summary>
            /// <param name="connection">The connection to use to determine if the current user is allowed to use the "Reveal Password" feature.</param>
            /// <param name="dontCheckConnection">If true the <paramref name="connection"/> parameter will be ignore and the validation will not be based on it.</param>
            public bool AllowRevealPassword(Connection connection, bool dontCheckConnection = false)
            {
                // The data source is read once into a local so every check below uses the same
                // instance.
                BaseConnectionDataSource dataSource = Engine.DataSource;

                if (dataSource == null)
                {
                    return false;
                }

                // The policy and the data source switch each veto revealing for everyone,
                // administrators included, before any role is considered.
                if (PolicyManager.Policy.ForceHidePasswordForAdministrators)
                {
                    return false;
                }

                if (dataSource.DisableRevealPassword)
                {
                    return false;
                }

                // A data source that is not advanced allows revealing once the vetoes pass. An
                // advanced one also requires that its context has not disabled revealing, and then
                // either skipping the entry check, an administrator or vault owner, or the
                // CanViewPassword right on the entry.
                return !dataSource.IsAdvancedDataSource || (!dataSource.Context.RevealPasswordDisabled && (dontCheckConnection || Engine.IsAdminOrVaultOwner || CanViewPassword(connection)));
            }

            public CanSaveResult CanAdd(Connection connection)
            {
                SaveMode saveMode = SaveMode.Add;

                // With no entry given, only the context-wide add permission decides.
                if (connection == null)
                {
                    if (Context.AllowAdd)
                    {
                        return CreateCanSaveOk(saveMode);
                    }

                    return CreateCanSave(saveMode, CanSaveResult.ValidationError.Restricted);
                }

                // A non-null private or global result is final and is returned before the
                // context-wide add flag is even checked.
                CanSaveResult privateOrGlobal = PrivateOrGlobalCanSaveResult(connection, saveMode);
                if (privateOrGlobal != null)
                {
                    return privateOrGlobal;
                }

                // Restricted means adding is off in the context as a whole; AccessDenied below
                // means the role denies this particular entry.
                if (!Context.AllowAdd)
                {
                    return CreateCanSave(saveMode, CanSaveResult.ValidationError.Restricted);
                }

                if (!Engine.Role.CanAdd(connection))
                {
                    return CreateCanSave(saveMode, CanSaveResult.ValidationError.AccessDenied);
                }

                return CreateCanSaveOk(saveMode);
            }

            public CanSaveResult CanAddInGroup(string group)
            {
                // A private data source that is not read-only allows adding in any group, without
                // checking the context flag or roles.
                if (Engine.IsPrivate && !Engine.IsReadOnly)
                {
                    return CreateCanSaveOk(SaveMode.Add);
                }

                if (!Context.AllowAdd)
                {
                    return CreateCanSave(SaveMode.Add, CanSaveResult.ValidationError.Restricted);
                }

                if (!Engine.Role.CanAddInGroup(group))
                {
                    // IsDeniedInGroup marks that the role denied this group specifically, which
                    // separates it from a denial caused by the context-wide flag.
                    CanSaveResult canSaveResult = CreateCanSave(SaveMode.Add, CanSaveResult.ValidationError.AccessDenied);
                    canSaveResult.IsDeniedInGroup = true;
                    return canSaveResult;
                }

                return CreateCanSaveOk(SaveMode.Add);
            }
        }
    }
}
