/*
 * Keeps an in-memory cache of connection states (check-outs, edit locks and running sessions) read
 * from the data source, and answers check-out policy questions for connections.
 * RefreshConnectionStates fetches every state, compares it with the cache and replaces the array
 * through the ConnectionStateInformations setter. That setter rebuilds a dictionary grouped by
 * connection ID, which the Find and Is methods read. Both static fields are shared across the
 * process, and the code assigns them only through that property so the two stay in step. Policy
 * methods read a connection's Security modes; for Inherit modes they consult the root connection
 * or walk the inherited groups from the last element back. Legacy child connections are mostly
 * replaced by their parent before any lookup.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ConnectionStateManager
    {
        /// <summary>
        /// Per-connection view of connectionStateInformations, built only by the property setter.
        /// It stays null until the setter first runs, and the lookup methods treat null as "no
        /// state known".
        /// </summary>
        private static Dictionary<Guid, ConnectionStateInformation[]> connectionStateInformationDictionary;
        /// <summary>
        /// Flat list of every cached state for all users. CheckoutCount and PersonalCheckoutCount
        /// scan it directly rather than using the dictionary.
        /// </summary>
        private static ConnectionStateInformation[] connectionStateInformations;

        #region Properties

        /// <summary>
        /// Counts CheckOut entries held by any user. It returns 0 when states are unsupported for
        /// the current UI engine or nothing is cached. For example, cached states CheckOut,
        /// LockEdit, CheckOut give 2.
        /// </summary>
        public static int CheckoutCount
        {
            get
            {
                if (!IsSupported())
                    return 0;

                if (ArrayUtils.IsNullOrEmpty(connectionStateInformations))
                    return 0;

                int checkOutCount = 0;
                foreach (var csi in connectionStateInformations)
                {
                    if (csi.State == ConnectionStateType.CheckOut)
                        checkOutCount++;
                }

                return checkOutCount;
            }
        }

        public static ConnectionStateInformation[] ConnectionStateInformations
        {
            get => connectionStateInformations;
            // Every assignment rebuilds the dictionary. A null array produces an empty dictionary
            // rather than null, so later lookups report "not found" instead of failing. GroupBy
            // keeps the source order inside each group, so FirstOrDefault in the Find methods
            // picks the earliest matching entry for a connection.
            set
            {
                connectionStateInformations = value;
                if (connectionStateInformations == null)
                {
                    connectionStateInformationDictionary = new Dictionary<Guid, ConnectionStateInformation[]>();
                }
                else
                {
                    connectionStateInformationDictionary = connectionStateInformations.GroupBy(c => c.ConnectionID)
                        .ToDictionary(k => k.Key, g => g.ToArray());
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Whether entries can be checked out (connection states) in the current UI engine.
        /// </summary>
        public static bool IsCheckoutSupported => IsSupported();

        /// <summary>
        /// A null engine falls back to the current UI engine. A missing engine data source falls
        /// back to ConnectionManager.DataSource. All conditions must hold, and a private engine
        /// never supports connection states.
        /// </summary>
        public static bool IsSupported(ConnectionEngine engine = null)
        {
            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            BaseConnectionDataSource dataSource = engine?.DataSource;
            if (dataSource == null)
                dataSource = ConnectionManager.DataSource;

            return engine != null
                && dataSource != null
                && dataSource.State.IsSupported
                && dataSource.Context.DataSourceSettings.AllowConnectionStates
                && !engine.IsPrivate;
        }

        /// <summary>
        /// Releases an edit lock only when it is a LockEdit held by the given data source's user on
        /// this machine. Null input and every other state return false. The release request goes to
        /// ConnectionManager.DataSource; the dataSource argument only supplies the user ID being
        /// compared.
        /// </summary>
        public static bool ClearCurrentUserLockEdit(ConnectionStateInformationDetail connectionStateInformation, BaseConnectionDataSource dataSource)
        {
            if (connectionStateInformation == null)
                return false;

            if (connectionStateInformation.State == ConnectionStateType.LockEdit &&
                connectionStateInformation.UserID == dataSource.Context.User.UserID &&
                connectionStateInformation.MachineName == Environment.MachineName)
            {
                return ConnectionManager.DataSource.State.ReleaseLockEdit(connectionStateInformation.ConnectionID);
            }

            return false;
        }

        /// <summary>
        /// Uses the cached states only, because the overload with checkLocally true never queries
        /// the database. It stops at the first selected connection held by another user, and
        /// returns false when the cache array is null.
        /// </summary>
        public static bool ContainsCheckedOutByOtherUser(Connection[] currentConnections, ConnectionEngine engine)
        {
            if (!engine.IsConnectionStateManagerSupported)
                return false;

            if (currentConnections == null)
                return false;

            if (ConnectionStateInformations == null)
                return false;

            foreach (var c in currentConnections)
            {
                if (IsCheckedOutByOtherUser(c, true, engine ?? EngineCurrencyManager.CurrentUIEngine))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first CheckOut entry cached for the connection, or for its parent if it is a
        /// legacy child. Without a dictionary entry the result is null.
        /// </summary>
        public static ConnectionStateInformation FindCheckOutState(Connection connection, DebugStopwatch stopwatch = null, bool checkOnlyForCurrentUserIfNotAdmin = false,
            ConnectionEngine engine = null)
        {
            if (connection == null)
                return null;

            if (connectionStateInformationDictionary == null)
                return null;

            if (connection.IsChildLegacy)
                connection = connection.ParentLegacy;

            if (!connectionStateInformationDictionary.ContainsKey(connection.ID))
                return null;

            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }

            // The whole entry list is searched for any user unless the flag is set and the engine
            // user is neither admin nor vault owner. For example, flag true and a regular user
            // falls through to the per-user search below.
            if (!(checkOnlyForCurrentUserIfNotAdmin && !engine.IsAdminOrVaultOwner))
                return connectionStateInformationDictionary[connection.ID].FirstOrDefault(c =>
                    c.State == ConnectionStateType.CheckOut);

            // In the restricted case only the current user's own check-out counts, and a null user
            // ID always yields null.
            Guid? userId = engine.DataSource.Context.User.UserID;
            return userId == null
                ? null
                : connectionStateInformationDictionary[connection.ID]
                    .FirstOrDefault(c => c.State == ConnectionStateType.CheckOut && c.UserID == userId);
        }

        /// <summary>
        /// Returns a LockEdit held elsewhere, meaning by another user or by the same user on a
        /// different machine. The caller's own lock on this machine is ignored. The engine is
        /// resolved from the connection, not passed in.
        /// </summary>
        public static ConnectionStateInformation FindLockEditState(Connection connection)
        {
            if (connection == null)
                return null;

            if (connectionStateInformationDictionary == null)
                return null;

            if (connection.IsChildLegacy)
                connection = connection.ParentLegacy;

            var engine = EngineCurrencyManager.EngineOrDefault(connection);
            if (connectionStateInformationDictionary.ContainsKey(connection.ID))
                return connectionStateInformationDictionary[connection.ID]
                    .FirstOrDefault(c => c.State == ConnectionStateType.LockEdit && (c.UserID != engine.Context.User.UserID || c.MachineName != Environment.MachineName));
            return null;
        }

        /// <summary>
        /// Same "held elsewhere" rule as FindLockEditState, but for Running entries. Unlike the
        /// other Find methods it does not replace a legacy child with its parent, so the child's
        /// own ID is looked up.
        /// </summary>
        public static ConnectionStateInformation FindRunningState(Connection connection)
        {
            if (connection == null)
                return null;

            if (connectionStateInformationDictionary == null)
                return null;

            if (!connectionStateInformationDictionary.ContainsKey(connection.ID))
                return null;

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            return connectionStateInformationDictionary[connection.ID]
                .FirstOrDefault(c => c.State == ConnectionStateType.Running && (c.UserID != engine.Context.User.UserID || c.MachineName != Environment.MachineName));
        }

        /// <summary>
        /// Passes checkOnlyForCurrentUserIfNotAdmin as false, so the tooltip names whoever holds
        /// the check-out, whatever the viewer's role. When nothing is checked out it returns an
        /// empty string.
        /// </summary>
        public static string GetCheckOutToolTip(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return string.Empty;

            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            ConnectionStateInformation state = FindCheckOutState(connection, checkOnlyForCurrentUserIfNotAdmin: false, engine: engine);
            if (state != null)
            {
                return string.Format(MsgResources.CheckOutByToolTip, engine.Context.User.GetUserName(state.UserID), state.MachineName);
            }

            return string.Empty;
        }

        /// <summary>
        /// The engine is used only to turn the lock holder's user ID into a name; FindLockEditState
        /// resolves its own engine. The text uses the same RunningOnToolTip resource as
        /// GetRunningToolTip.
        /// </summary>
        public static string GetLockEditToolTip(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return string.Empty;

            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            ConnectionStateInformation state = FindLockEditState(connection);
            if (state != null)
            {
                return string.Format(MsgResources.RunningOnToolTip, engine.Context.User.GetUserName(state.UserID), state.MachineName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Names the user and machine of a session running elsewhere, or returns an empty string. A
        /// null engine falls back to the current UI engine.
        /// </summary>
        public static string GetRunningToolTip(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
                return string.Empty;

            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            ConnectionStateInformation state = FindRunningState(connection);
            if (state != null)
            {
                return string.Format(MsgResources.RunningOnToolTip, engine.Context.User.GetUserName(state.UserID), state.MachineName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Scans the whole cached array rather than the dictionary, and considers only CheckOut
        /// entries.
        /// </summary>
        public static bool HasCheckedOutEntriesByUser(Guid? userId)
        {
            if (ConnectionStateInformations == null)
                return false;

            return ConnectionStateInformations
                .Where(csi => csi.State == ConnectionStateType.CheckOut)
                .Any(csi => csi.UserID == userId);
        }

        /// <summary>
        /// Selecting the root always allows the action. Otherwise two things must hold: either no
        /// selected connection is checked out by another user or a group is selected, and every
        /// required check-out must be fulfilled. The non-short-circuit | still evaluates
        /// ContainsCheckedOutByOtherUser when a group is selected.
        /// </summary>
        public static bool IsActionAllowedByCheckOut(Connection[] currentConnections, Connection currentConnection, bool isGroupSelected, bool isRootSelected, ConnectionEngine engine)
        {
            if(isRootSelected)
                return true;

            return (!ContainsCheckedOutByOtherUser(currentConnections, engine) | 
                   isGroupSelected) && IsRequiredCheckOutFulfilled(currentConnections, currentConnection, isGroupSelected, engine);
        }

        /// <summary>
        /// Returns false for a null connection or an engine without a root connection. Otherwise
        /// the default is to allow. Yes and No decide directly. Inherit denies only when the root
        /// says No.
        /// </summary>
        public static bool IsAllowedOffline(Connection connection, ConnectionEngine engine)
        {
            if (connection == null || !engine.HasRootConnection)
                return false;

            AllowOffline allowOffline = connection.Security.AllowOffline;
            switch (allowOffline)
            {
                case AllowOffline.Yes:
                    return true;
                case AllowOffline.No:
                    return false;
                case AllowOffline.Inherit:
                    if (engine.RootConnection.Security.AllowOffline == AllowOffline.No)
                        return false;
                    break;
                case AllowOffline.LookInParents:
                    // The walk runs from the last inherited group back to the first, skipping null
                    // and undecided groups. The first Yes or No decides. For example, groups
                    // [A=Yes, B=Inherit] skip B and return true from A. If no group decides,
                    // offline use is allowed.
                    var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, includeMe: true, engine);
                    for (int i = inheritedGroups.Length - 1; i > -1; --i)
                    {
                        var group = inheritedGroups[i];
                        if (group == null)
                            continue;

                        switch (group.Security.AllowOffline)
                        {
                            case AllowOffline.Inherit:
                            case AllowOffline.LookInParents:
                                break;
                            case AllowOffline.Yes:
                                return true;
                            case AllowOffline.No:
                                return false;
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Decides whether check-out happens automatically. InheritCheckIn is always automatic;
        /// InheritCheckInWithException is automatic only while online. Manual and other modes
        /// return false, as does an engine without a root connection.
        /// </summary>
        public static bool IsAutomaticCheckOut(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return false;

            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(connection);

            if (!engine.HasRootConnection)
                return false;

            if (connection.IsChildLegacy)
            {
                connection = connection.ParentLegacy;
            }

            CheckOutMode checkOutMode = connection.Security.CheckOutMode;
            switch (checkOutMode)
            {
                case CheckOutMode.InheritCheckIn:
                    return true;
                case CheckOutMode.InheritNone:
                    // Because && binds tighter than ||, this reads as: root is InheritCheckIn, or
                    // root is InheritCheckInWithException and the engine is online.
                    return engine.RootConnection.Security.CheckOutMode == CheckOutMode.InheritCheckIn ||
                           engine.RootConnection.Security.CheckOutMode == CheckOutMode.InheritCheckInWithException &&
                           !engine.IsOffline;
                case CheckOutMode.InheritCustom:
                    // Groups are walked from the last back; the first group whose mode is not
                    // InheritNone or InheritCustom decides. Any other mode returns false.
                    var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, includeMe: true, engine);
                    for (int i = inheritedGroups.Length - 1; i > -1; --i)
                    {
                        var group = inheritedGroups[i];
                        if (group == null)
                            continue;

                        switch (group.Security.CheckOutMode)
                        {
                            case CheckOutMode.InheritNone:
                            case CheckOutMode.InheritCustom:
                                break;
                            case CheckOutMode.InheritCheckIn:
                                return true;
                            case CheckOutMode.InheritCheckInWithException:
                                return !engine.IsOffline;
                            default:
                                return false;
                        }
                    }
                    break;
                case CheckOutMode.InheritCheckInWithException:
                    return !engine.IsOffline;
            }
            return false;
        }

        /// <summary>
        /// When checkExpired is true, DeleteIfExpired runs first. It can check in expired
        /// check-outs and release expired locks at the data source, so this query can change server
        /// state before FindCheckOutState reads the pruned cache. A null engine is passed on and
        /// resolved to the current UI engine by both calls.
        /// </summary>
        public static bool IsCheckedOut(Connection connection, bool checkExpired = true, bool checkOnlyForCurrentUserIfNotAdmin = false,
            ConnectionEngine engine = null)
        {
            if (connection == null)
                return false;

            if (connection.IsChildLegacy)
                connection = connection.ParentLegacy;

            if (checkExpired)
                DeleteIfExpired(engine);

            return FindCheckOutState(connection, checkOnlyForCurrentUserIfNotAdmin: checkOnlyForCurrentUserIfNotAdmin, engine: engine) != null;
        }

        /// <summary>
        /// Reads the cached states only.
        /// </summary>
        public static bool IsCheckedOutByOtherUser(Connection connection, ConnectionEngine engine)
        {
            return IsCheckedOutByOtherUser(connection, true, engine);
        }

        /// <summary>
        /// checkLocally false asks the data source directly through GetCheckOut; true reads only
        /// the cached dictionary. A null engine is resolved from the connection.
        /// </summary>
        public static bool IsCheckedOutByOtherUser(Connection connection, bool checkLocally, ConnectionEngine engine = null)
        {
            if (connection == null)
                return false;

            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(connection);

            if (!checkLocally)
                return IsCheckedOutByOtherUserInDatabase(connection, engine);

            return IsCheckedOutByOtherUserInLocalStates(connection, engine);
        }

        /// <summary>
        /// An entry counts as held by another user when its user differs from the data source user
        /// and it either has no expiration or expires after the current UTC time. An entry that
        /// expired a minute ago returns false even while it is still cached.
        /// </summary>
        public static bool IsCheckedOutByOtherUser(ConnectionStateInformation connectionStateInformationDetail, ConnectionEngine engine)
        {
            if (connectionStateInformationDetail != null)
            {
                if (connectionStateInformationDetail.UserID != engine.DataSource.Context.User.UserID)
                {
                    return connectionStateInformationDetail.ExpirationDate > DateTime.UtcNow ||
                           connectionStateInformationDetail.ExpirationDate == null;
                }
            }

            return false;
        }

        /// <summary>
        /// Defaults to requiring a comment. Required returns true and Optional returns false.
        /// InheritNone requires a comment unless the root is Optional. Any mode not listed,
        /// including VariableRequired on the connection itself, reaches the final true.
        /// </summary>
        public static bool IsCheckOutCommentRequired(Connection connection, ConnectionEngine engine)
        {
            if (connection == null || !engine.HasRootConnection)
                return false;

            if (connection.IsChildLegacy)
            {
                connection = connection.ParentLegacy;
            }

            CheckOutCommentMode checkOutCommentMode = connection.Security.CheckOutCommentMode;
            switch (checkOutCommentMode)
            {
                case CheckOutCommentMode.Required:
                    return true;
                case CheckOutCommentMode.Optional:
                    return false;
                case CheckOutCommentMode.InheritNone:
                    return engine.RootConnection.Security.CheckOutCommentMode != CheckOutCommentMode.Optional;
                case CheckOutCommentMode.InheritCustom:
                    // Walking back through the groups, Required or VariableRequired returns true
                    // and any other concrete mode returns false. If no group decides, the result
                    // falls through to true.
                    var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, includeMe: true, engine);
                    for (int i = inheritedGroups.Length - 1; i > -1; --i)
                    {
                        var group = inheritedGroups[i];
                        if (group == null)
                            continue;

                        switch (group.Security.CheckOutCommentMode)
                        {
                            case CheckOutCommentMode.InheritNone:
                            case CheckOutCommentMode.InheritCustom:
                                break;
                            case CheckOutCommentMode.Required:
                            case CheckOutCommentMode.VariableRequired:
                                return true;
                            default:
                                return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns false when either the cached array or the dictionary is null. Otherwise true
        /// when any cached CheckOut entry for the connection belongs to the engine's user.
        /// </summary>
        public static bool IsCheckOutFromCurrentUser(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return false;

            if (ConnectionStateInformations == null)
                return false;

            if (connectionStateInformationDictionary == null)
                return false;

            if (connection.IsChildLegacy)
                connection = connection.ParentLegacy;

            if (engine == null)
            {
                engine = EngineCurrencyManager.EngineOrDefault(connection);
            }

            return connectionStateInformationDictionary.ContainsKey(connection.ID)
                   && connectionStateInformationDictionary[connection.ID]
                       .Any(c => c.State == ConnectionStateType.CheckOut && c.UserID == engine.Context.User.UserID);
        }

        /// <summary>
        /// Support is checked against the current UI engine, not the engine argument. Any exception
        /// is logged and treated as "not required".
        /// </summary>
        public static bool IsCheckOutRequired(Connection connection, ConnectionEngine engine)
        {
            try
            {
                if (!IsSupported())
                    return false;

                if (connection == null || !engine.HasRootConnection)
                    return false;

                if (connection.IsChildLegacy)
                {
                    connection = connection.ParentLegacy;
                }

                if (connection?.Security == null)
                    return false;

                // NotSupported and ManualCheckIn set on the connection itself never require
                // check-out. Every other mode is decided by IsManualOrAutomaticCheckOut.
                switch (connection.Security.CheckOutMode)
                {
                    case CheckOutMode.NotSupported:
                    case CheckOutMode.ManualCheckIn:
                        return false;
                }

                return IsManualOrAutomaticCheckOut(connection, engine);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, isSensible: false, forceUseException: true);
            }

            return false;
        }

        /// <summary>
        /// Sync-type connections and macro script tools are excluded from check-out; every other
        /// non-null connection is allowed.
        /// </summary>
        public static bool IsConnetionTypeAllowedForCheckOut(Connection connection)
        {
            if (connection == null)
                return false;

            if (connection.IsChildLegacy)
            {
                connection = connection.ParentLegacy;
            }

            if (ConnectionDefinitionManager.IsSyncType(connection, true))
                return false;

            //Macros can't be check out
            if (SessionToolManager.IsMacroScriptTool(connection))
                return false;

            return true;
        }

        /// <summary>
        /// True when another user, or this user on another machine, holds an edit lock, according
        /// to the cache only.
        /// </summary>
        public static bool IsLockEditElsewhere(Connection connection)
        {
            if (connection == null)
                return false;

            return FindLockEditState(connection) != null;
        }

        /// <summary>
        /// Returns true for either manual mode. With InheritNone the result is manual when the root
        /// is manual, or when the root is itself InheritNone.
        /// </summary>
        public static bool IsManualCheckOut(Connection connection, ConnectionEngine engine)
        {
            if (connection == null || !engine.HasRootConnection)
                return false;

            if (connection.IsChildLegacy)
            {
                connection = connection.ParentLegacy;
            }

            CheckOutMode checkOutMode = connection.Security.CheckOutMode;
            switch (checkOutMode)
            {
                case CheckOutMode.ManualCheckInWithException:
                case CheckOutMode.ManualCheckIn:
                    return true;
                case CheckOutMode.InheritNone:
                    return engine.RootConnection.Security.CheckOutMode == CheckOutMode.ManualCheckInWithException ||
                           engine.RootConnection.Security.CheckOutMode == CheckOutMode.ManualCheckIn ||
                           engine.RootConnection.Security.CheckOutMode == CheckOutMode.InheritNone;
                case CheckOutMode.InheritCustom:
                    // Walking back through the groups, the first concrete mode decides: the manual
                    // modes give true and everything else gives false.
                    var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, includeMe: true, null);
                    for (int i = inheritedGroups.Length - 1; i > -1; --i)
                    {
                        var group = inheritedGroups[i];
                        if (group == null)
                            continue;

                        switch (group.Security.CheckOutMode)
                        {
                            case CheckOutMode.InheritNone:
                            case CheckOutMode.InheritCustom:
                                break;
                            case CheckOutMode.ManualCheckInWithException:
                            case CheckOutMode.ManualCheckIn:
                                return true;
                            default:
                                return false;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Reports whether check-out is switched off for the connection, through its own mode, the
        /// root for InheritNone, or the first deciding group for InheritCustom.
        /// </summary>
        public static bool IsNotSupportedCheckOut(Connection connection, ConnectionEngine engine)
        {
            if (connection == null || !engine.HasRootConnection)
                return false;

            if (connection.IsChildLegacy)
            {
                connection = connection.ParentLegacy;
            }

            CheckOutMode checkOutMode = connection.Security.CheckOutMode;
            switch (checkOutMode)
            {
                case CheckOutMode.NotSupported:
                    return true;
                case CheckOutMode.InheritNone:
                    return engine.RootConnection.Security.CheckOutMode == CheckOutMode.NotSupported;
                case CheckOutMode.InheritCustom:
                    var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, includeMe: true, engine);
                    for (int i = inheritedGroups.Length - 1; i > -1; --i)
                    {
                        var group = inheritedGroups[i];
                        if (group == null)
                            continue;

                        switch (group.Security.CheckOutMode)
                        {
                            case CheckOutMode.InheritNone:
                            case CheckOutMode.InheritCustom:
                                break;
                            case CheckOutMode.NotSupported:
                                return true;
                            default:
                                return false;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Passes trivially when the engine has no connection state support, when there is no
        /// selection, or when check-out is not supported for the current connection. With a group
        /// selected, a fulfilled current connection is enough. Otherwise every selected connection
        /// must pass, and the first failure returns false.
        /// </summary>
        public static bool IsRequiredCheckOutFulfilled(Connection[] currentConnections, Connection currentConnection, bool isGroupSelected, ConnectionEngine engine)
        {
            if (!engine.IsConnectionStateManagerSupported)
                return true;

            if (currentConnections == null)
                return true;

            if (IsNotSupportedCheckOut(currentConnection, engine))
                return true;

            if (isGroupSelected && IsRequiredCheckOutFulfilled(currentConnection, engine))
            {
                return true;
            }

            foreach (var c in currentConnections)
            {
                if (!IsRequiredCheckOutFulfilled(c, engine))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// SSH shells, data macros and macro script tools always pass, as do connections that don't
        /// require check-out. The rest pass if check-out is automatic or the connection is already
        /// checked out. That check uses the cache, has no expiry sweep, and accepts a check-out by
        /// any user.
        /// </summary>
        public static bool IsRequiredCheckOutFulfilled(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return true;

            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(connection);

            if (connection.IsChildLegacy)
                connection = connection.ParentLegacy;

            if (connection.ConnectionType == ConnectionType.SSHShell || connection.ConnectionType == ConnectionType.DataMacro || SessionToolManager.IsMacroScriptTool(connection))
                return true;

            if (!IsCheckOutRequired(connection, engine))
                return true;

            return IsAutomaticCheckOut(connection, engine) || IsCheckedOut(connection, false, false, engine);
        }

        public static bool IsRunningElsewhere(Connection connection)
        {
            if (connection == null)
                return false;

            return FindRunningState(connection) != null;
        }

        /// <summary>
        /// Does nothing offline, without connection state support, or for private connections. All
        /// other checks happen before the data source is asked to lock.
        /// </summary>
        public static void LockEdit(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
                return;

            if (engine.IsOffline)
                return;

            if (!engine.IsConnectionStateManagerSupported)
                return;

            if (connection.IsChildLegacy)
                connection = connection.ParentLegacy;

            if (connection.IsPrivate)
                return;

            //Can't lock edit a new connection not saved in the db
            if(engine.InternalConnectionList.ToArray().All(c => c.ID != connection.ID))
                return;

            engine.DataSource.State.LockEdit(connection);
        }

        /// <summary>
        /// Admins and vault owners get the global CheckoutCount, which is gated by support for the
        /// current UI engine rather than this engine. Other users count only their own check-outs,
        /// and a null user ID gives 0.
        /// </summary>
        public static int PersonalCheckoutCount(ConnectionEngine engine)
        {
            if (!engine.IsConnectionStateManagerSupported)
                return 0;

            if (engine.IsAdminOrVaultOwner)
                return CheckoutCount;

            if (ArrayUtils.IsNullOrEmpty(connectionStateInformations))
                return 0;

            Guid? userId = engine.Context.User.UserID;
            if (userId == null)
                return 0;

            return connectionStateInformations
                .Where(c => c.UserID == userId)
                .Count(connectionStateInformation => connectionStateInformation.State == ConnectionStateType.CheckOut);
        }

        /// <summary>
        /// The order of steps matters. A null engine becomes the data source engine. If the state
        /// manager is unusable, the cache is emptied and the method returns. Otherwise the user's
        /// own closed running entries are cleared before all states are fetched, compared and
        /// pruned for expiry, and the UI refresh comes last.
        /// </summary>
        public static void RefreshConnectionStates(ConnectionEngine engine = null)
        {
            using (DebugStopwatchManager.Create("Connection States: Refresh", writeStartMessage: true, level: ProfilerLevel.Development))
            {
                if (engine == null)
                    engine = EngineCurrencyManager.DataSourceEngine;

                using (DebugStopwatch stopwatch = DebugStopwatchManager.Create("IsSupported", level: ProfilerLevel.Verbose))
                {
                    if (
                        !engine.IsConnectionStateManagerSupported || 
                        !ConnectionManager.IsReady || 
                        !engine.DefaultEngine.DataSource.IsLogged || 
                        engine.IsOffline)
                    {
                        // Assigning an empty array through the property also replaces the
                        // dictionary with an empty one, so every lookup reports "no state" while
                        // offline or logged out.
                        ConnectionStateInformations = Array.Empty<ConnectionStateInformation>();
                        return;
                    }
                }

                // Runs before the fetch so that running entries this machine has already closed
                // are marked closed at the data source before the new list is read.
                ClearClosedRunning(engine);

                using (DebugStopwatch stopwatch = DebugStopwatchManager.Create("ResetTickCounter", level: ProfilerLevel.Verbose))
                {
                    TickManager.ResetTickCounter(nameof(ConnectionStateManager));
                }

                ConnectionStateInformation[] csi;
                using (DebugStopwatch stopwatch = DebugStopwatchManager.Create("GetAllConnectionStates", level: ProfilerLevel.Verbose))
                {
                    csi = engine.DataSource.State.GetAllConnectionStates();
                    stopwatch.Count = csi?.Length ?? 0;
                }

                bool hasChange;
                using (DebugStopwatch stopwatch = DebugStopwatchManager.Create("HasChanges", level: ProfilerLevel.Verbose))
                {
                    // A change means one side is null and the other isn't, the lengths differ, or
                    // some index differs in ConnectionID or State. Only those two fields are
                    // compared, so a difference in user, machine or expiration alone keeps the old
                    // cache.
                    hasChange =
                        (ConnectionStateInformations == null && csi != null) ||
                        (ConnectionStateInformations != null && csi == null);

                    if (!hasChange && (ConnectionStateInformations != null && csi != null))
                    {
                        hasChange = ConnectionStateInformations.Length != csi.Length;

                        // If the lengths differ, hasChange is already true and the loop breaks on
                        // its first pass, so csi is never indexed past its end. Example: old [A
                        // CheckOut, B LockEdit] and new [A CheckOut, B Running] differ at index 1.
                        for (int i = 0; i < ConnectionStateInformations.Length; i++)
                        {
                            if (hasChange)
                                break;

                            if (csi[i].ConnectionID != ConnectionStateInformations[i].ConnectionID || csi[i].State != ConnectionStateInformations[i].State)
                            {
                                hasChange = true;
                            }
                        }
                    }

                    if (hasChange)
                        ConnectionStateInformations = csi;
                }

                // DeleteIfExpired sits on the left of || so the expiry sweep runs on every
                // refresh, even when a change was already found.
                if (DeleteIfExpired(engine) || hasChange)
                {
                    using (DebugStopwatch stopwatch = DebugStopwatchManager.Create("Invoke Refresh", level: ProfilerLevel.Verbose))
                    {
                        // The UI update is marshalled through ThreadManager.Invoke, and skipped
                        // when the main form or current tree view is not available.
                        ThreadManager.Invoke(() =>
                        {
                            if (UIService.FrmMain != null && UIService.CurrentTreeView != null)
                            {
                                UIService.FrmMain.SetControlStates();
                                UIService.CurrentTreeView.Refresh(true);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Periodic entry point. It skips hub data sources and a sleeping application, then
        /// refreshes with the default data source engine.
        /// </summary>
        public static void TickAutoRefresh()
        {
            if (DataSourceManager.IsHub || ApplicationService.IsSleeping)
            {
                return;
            }

            RefreshConnectionStates();
        }

        public static bool VerifyCheckOutBeforeAction(Connection connection, ConnectionEngine engine)
        {
            // The check-out check always queries the data source, not the cache. Only admins or
            // vault owners are asked whether to proceed past another user's check-out, and
            // declining returns false. For other users this first check does not block.
            if (IsCheckedOutByOtherUser(connection, checkLocally: false) && engine.IsAdminOrVaultOwner &&
                UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.TheSessionXIsCheckedOutByAnotherUseDoYouStillWantToProceed,
                    VariableManager.ReplaceVariables(connection.Name, connection, 0, true, engine))) != DialogResult.Yes)
            {
                return false;
            }

            // If the connection needs a check-out it does not yet have, the user is offered one.
            // Declining returns false. Accepting calls ActionService.CheckOut, and the method
            // returns true without checking the result.
            if (!IsRequiredCheckOutFulfilled(connection, engine))
            {
                if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.TheSessionXRequiresACheckOutDoYouWantToProceedByCheckingItOut,
                        VariableManager.ReplaceVariables(connection.Name, connection, 0, true, engine))) != DialogResult.Yes)
                    return false;

                ActionService.CheckOut(connection, engine);
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Used only by the expiry sweep. It logs the check-in only when the data source reports
        /// success, and returns silently for a null connection, such as an ID not found in the
        /// engine.
        /// </summary>
        private static void CheckIn(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
                return;

            if (connection.IsChildLegacy)
                connection = connection.ParentLegacy;

            if (!engine.IsConnectionStateManagerSupported)
                return;

            if (engine.DataSource.State.CheckIn(connection.ID))
            {
                LogManager.LogConnectionCheckedIn(connection, engine);
            }
        }

        /// <summary>
        /// Returns whether anything was removed. The list is walked from the end so RemoveAt does
        /// not shift entries still to be visited. Expired check-outs are checked in and expired
        /// edit locks released at the data source; expired Running entries stay. Any change is
        /// written back through the property so the dictionary is rebuilt.
        /// </summary>
        private static bool DeleteIfExpired(ConnectionEngine engine)
        {
            using (DebugStopwatchManager.Create("Delete if expired", level: ProfilerLevel.Verbose))
            {
                if (ConnectionStateInformations == null || ConnectionStateInformations.Length == 0)
                    return false;

                List<ConnectionStateInformation> stateInformations = ConnectionStateInformations.ToList();
                bool hasChanges = false;

                if (engine == null)
                {
                    engine = EngineCurrencyManager.CurrentUIEngine;
                }

                for (int i = stateInformations.Count - 1; i >= 0; --i)
                {
                    if (stateInformations.Count < 1)
                        continue;

                    // Entries with no expiration date never expire. The comparison uses UTC,
                    // matching IsCheckedOutByOtherUser.
                    if (stateInformations[i].ExpirationDate != null &&
                        stateInformations[i].ExpirationDate.Value < DateTime.UtcNow)
                    {
                        switch (stateInformations[i].State)
                        {
                            case ConnectionStateType.CheckOut:
                                Connection connection = engine.FindConnection(stateInformations[i].ConnectionID);
                                CheckIn(connection, engine);
                                stateInformations.RemoveAt(i);
                                hasChanges = true;
                                break;
                            case ConnectionStateType.LockEdit:
                                engine.DataSource.State.ReleaseLockEdit(stateInformations[i].ConnectionID);
                                stateInformations.RemoveAt(i);
                                hasChanges = true;
                                break;
                        }
                    }
                }

                if (hasChanges)
                    ConnectionStateInformations = stateInformations.ToArray();

                return hasChanges;
            }
        }

        private static bool IsCheckedOutByOtherUserInDatabase(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
                return false;

            // Asks the data source for the connection's check-out by its string ID and applies the
            // same other-user and expiry rule as the cached path. It does not replace a legacy
            // child with its parent.
            return IsCheckedOutByOtherUser(engine.DataSource.State.GetCheckOut(connection.IDString, true), engine);
        }

        private static bool IsCheckedOutByOtherUserInLocalStates(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
                return false;

            if (connectionStateInformationDictionary == null)
                return false;

            if (connection.IsChildLegacy)
                connection = connection.ParentLegacy;

            if (!connectionStateInformationDictionary.ContainsKey(connection.ID))
                return false;

            // Only the first cached CheckOut entry for the connection is judged.
            return IsCheckedOutByOtherUser(connectionStateInformationDictionary[connection.ID].FirstOrDefault(c => c.State == ConnectionStateType.CheckOut),
                engine);
        }

        /// <summary>
        /// Here ManualCheckInWithException counts as requiring check-out in every case, while
        /// InheritCheckInWithException requires it only online. A legacy child is replaced by its
        /// parent only when that parent is not null.
        /// </summary>
        private static bool IsManualOrAutomaticCheckOut(Connection connection, ConnectionEngine engine)
        {
            if (connection == null || !engine.HasRootConnection)
                return false;

            if (connection.IsChildLegacy && connection.ParentLegacy != null)
            {
                connection = connection.ParentLegacy;
            }

            switch (connection.Security.CheckOutMode)
            {
                case CheckOutMode.InheritCheckIn:
                case CheckOutMode.ManualCheckInWithException:
                    return true;
                case CheckOutMode.InheritNone:
                    // With InheritNone the root decides: InheritCheckIn and
                    // ManualCheckInWithException return true, InheritCheckInWithException returns
                    // true only online, and anything else returns false.
                    switch (engine.RootConnection.Security.CheckOutMode)
                    {
                        case CheckOutMode.InheritCheckIn:
                        case CheckOutMode.ManualCheckInWithException:
                            return true;
                    }
                    return engine.RootConnection.Security.CheckOutMode == CheckOutMode.InheritCheckInWithException && !engine.IsOffline;
                case CheckOutMode.InheritCustom:
                    // Walking back through the groups, the first concrete mode decides, using the
                    // same rules as the top-level switch. A walk where no group decides ends in
                    // false.
                    var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, includeMe: true, engine);
                    for (int i = inheritedGroups.Length - 1; i > -1; --i)
                    {
                        var group = inheritedGroups[i];
                        if (group == null)
                            continue;

                        switch (group.Security.CheckOutMode)
                        {
                            case CheckOutMode.InheritNone:
                            case CheckOutMode.InheritCustom:
                                break;
                            case CheckOutMode.InheritCheckIn:
                            case CheckOutMode.ManualCheckInWithException:
                                return true;
                            case CheckOutMode.InheritCheckInWithException:
                                return !engine.IsOffline;
                            default:
                                return false;
                        }
                    }
                    break;
                case CheckOutMode.InheritCheckInWithException:
                    return !engine.IsOffline;
            }
            return false;
        }

        /// <summary>
        /// Removes Running entries that belong to the current user on this machine whose connection
        /// is no longer in the opened-connections list. Each one is marked closed at the data
        /// source before it leaves the cache.
        /// </summary>
        private static void ClearClosedRunning( ConnectionEngine engine)
        {
            using (DebugStopwatchManager.Create("ClearClosedRunning", level: ProfilerLevel.Development))
            {
                try
                {
                    if (ConnectionStateInformations == null || ConnectionStateInformations.Length == 0)
                        return;

                    List<ConnectionStateInformation> stateInformations = ConnectionStateInformations.ToList();
                    // Groups the open sessions by connection ID, so a connection with several open
                    // sessions still appears once as a key.
                    var dictoc = OpenedConnectionService.OpenedConnections.GroupBy(t => t.ConnectionID).ToDictionary(r => r.Key, r => r.ToArray());

                    bool hasChanges = false;

                    // Walks backward so that RemoveAt leaves earlier indices valid.
                    for (int i = stateInformations.Count - 1; i >= 0; --i)
                    {
                        if (!dictoc.ContainsKey(stateInformations[i].ConnectionID))
                        {
                            if (
                                stateInformations[i].UserID == engine.Context.User.UserID &&
                                stateInformations[i].State == ConnectionStateType.Running &&
                                stateInformations[i].MachineName == Environment.MachineName)
                            {
                                ConnectionManager.DataSource.State.MarkAsClosed(stateInformations[i].ConnectionID);
                                stateInformations.RemoveAt(i);
                                hasChanges = true;
                            }
                        }
                    }

                    // Written back through the property so the dictionary matches. If an exception
                    // is thrown partway, it is logged and swallowed, and the cache is not
                    // reassigned even when some entries were already marked closed.
                    if (hasChanges)
                        ConnectionStateInformations = stateInformations.ToArray();
                    return;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex, isSensible: false, forceUseException: true);
                }
            }
        }
        #endregion
    }
}
