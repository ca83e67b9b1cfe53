/*
 * Works out the effective approval-confirmation mode and type for a connection, turning the stored
 * settings Default and Inherit into a concrete value. Both methods follow the same order. A legacy
 * child is first replaced by its parent. An explicit value is returned as it is. Default defers to
 * the engine's root connection. Inherit walks the groups returned by
 * GroupConnectionTypeManager.GetInheritedGroups. Anything left unresolved falls back to Never for
 * the mode and Grant for the type.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ConnectionApprovalConfirmationManager
    {
        /// <summary>
        /// Returns Always or Never when the stored setting, the root's setting or a group's setting
        /// gives one, and Never in every other case. When forceInherited is true, the connection's
        /// own setting is ignored and resolution goes straight to the group walk.
        /// </summary>
        public static ConnectionApprovalConfirmationMode ResolveConnectionApprovalConfirmationMode(Connection connection, ConnectionEngine engine, bool forceInherited = false)
        {
            if (connection == null)
                return ConnectionApprovalConfirmationMode.Never;

            // A legacy child has no settings of its own here, so the parent's Security values are
            // the ones read from this point on.
            if (connection.IsChildLegacy && connection.ParentLegacy != null)
                connection = connection.ParentLegacy;

            var automationConfirmationMode = forceInherited ? ConnectionApprovalConfirmationMode.Inherit : connection.Security.ConnectionApprovalConfirmationMode;

            switch (automationConfirmationMode)
            {
                case ConnectionApprovalConfirmationMode.Always:
                case ConnectionApprovalConfirmationMode.Never:
                    // Only reached when forceInherited is false, so the stored value equals the
                    // switch value.
                    return connection.Security.ConnectionApprovalConfirmationMode;

                case ConnectionApprovalConfirmationMode.Default:
                    // With no root connection, Default cannot be resolved and yields Never.
                    if (!engine.HasRootConnection)
                        return ConnectionApprovalConfirmationMode.Never;

                    var rootConnection = engine.RootConnection;
                    if (rootConnection.Security.ConnectionApprovalConfirmationMode != ConnectionApprovalConfirmationMode.Default
                        && rootConnection.Security.ConnectionApprovalConfirmationMode != ConnectionApprovalConfirmationMode.Inherit)
                        return rootConnection.Security.ConnectionApprovalConfirmationMode;

                    // Default or Inherit on the root does not resolve any further, so the result
                    // falls back to Never.
                    return ConnectionApprovalConfirmationMode.Never;

                // inherit
                case ConnectionApprovalConfirmationMode.Inherit:
                    // Groups are scanned from the last array element toward the first, skipping
                    // nulls and any Inherit or Default entry. For example, with [A: Always, B:
                    // Inherit], B at index 1 is skipped and A's Always is returned.
                    var parent = GroupConnectionTypeManager.GetInheritedGroups(connection, true, engine);
                    for (int i = parent.Length - 1; i > -1; i--)
                    {
                        var item = parent[i];
                        if (item == null)
                            continue;

                        var mode = item.Security.ConnectionApprovalConfirmationMode;
                        switch (mode)
                        {
                            case ConnectionApprovalConfirmationMode.Inherit:
                            case ConnectionApprovalConfirmationMode.Default:
                                continue;

                            case ConnectionApprovalConfirmationMode.Always:
                            case ConnectionApprovalConfirmationMode.Never:
                                return item.Security.ConnectionApprovalConfirmationMode;

                            // Any value outside the four named members ends the walk with Never
                            // instead of checking the remaining groups.
                            default:
                                return ConnectionApprovalConfirmationMode.Never;
                        }
                    }
                    break;
            }

            // Also reached after the group walk finds no Always or Never, including when the array
            // is empty.
            return ConnectionApprovalConfirmationMode.Never;
        }

        /// <summary>
        /// Mirrors the mode resolution but produces Grant or Deny, with Grant as the fallback for a
        /// null connection, a missing root or an unresolved walk.
        /// </summary>
        public static ConnectionApprovalConfirmationType ResolveConnectionApprovalConfirmationType(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
                return ConnectionApprovalConfirmationType.Grant;

            if (connection.IsChildLegacy && connection.ParentLegacy != null)
                connection = connection.ParentLegacy;

            switch (connection.Security.ConnectionApprovalConfirmationType)
            {
                case ConnectionApprovalConfirmationType.Deny:
                case ConnectionApprovalConfirmationType.Grant:
                    return connection.Security.ConnectionApprovalConfirmationType;

                case ConnectionApprovalConfirmationType.Default:
                    if (!engine.HasRootConnection)
                        return ConnectionApprovalConfirmationType.Grant;

                    var rootConnection = engine.RootConnection;
                    // Unlike the mode check, only Default on the root is excluded here, so any
                    // other root value is returned unchanged.
                    if (rootConnection.Security.ConnectionApprovalConfirmationType != ConnectionApprovalConfirmationType.Default)
                        return rootConnection.Security.ConnectionApprovalConfirmationType;

                    return ConnectionApprovalConfirmationType.Grant;

                // Inherit
                case ConnectionApprovalConfirmationType.Inherit:
                    // Same reverse walk as for the mode: null, Inherit and Default entries are
                    // skipped, and the first Grant or Deny wins.
                    var parent = GroupConnectionTypeManager.GetInheritedGroups(connection, true, engine);
                    for (int i = parent.Length - 1; i > -1; i--)
                    {
                        var item = parent[i];
                        if (item == null)
                            continue;

                        var type = item.Security.ConnectionApprovalConfirmationType;
                        switch (type)
                        {
                            case ConnectionApprovalConfirmationType.Inherit:
                            case ConnectionApprovalConfirmationType.Default:
                                continue;

                            case ConnectionApprovalConfirmationType.Grant:
                            case ConnectionApprovalConfirmationType.Deny:
                                return item.Security.ConnectionApprovalConfirmationType;

                            default:
                                return ConnectionApprovalConfirmationType.Grant;
                        }
                    }
                    break;
            }

            // Also reached when the walk finds no Grant or Deny, or when the stored type matches
            // none of the switch cases.
            return ConnectionApprovalConfirmationType.Grant;
        }
    }
}
