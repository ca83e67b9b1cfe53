/*
 * Exposes the program's entry, vault, credential and data-source actions as one internal static
 * surface, passing nearly every call on unchanged to ActionService, which is reached through the
 * using static import of Kernel. The class keeps no state of its own, so call order and threading
 * follow whatever ActionService requires. Only a few members do more than forward:
 * ResolveSensitiveOrPassword picks between the two resolve paths, the enumerable overload of
 * ResolveSensitivesAndPasswords turns its input into an array, SupportEntrySecurityAnalyzer falls
 * back to the current data source engine, and CanViewPassword asks the connection's engine
 * directly instead of going through ActionService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using ExecuteParam = Daldevel.RemoteDesktopManager.Business.OpenConnectionParameter;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ActionManager
    {
        internal static bool ChangeMasterKey()
        {
            return ActionService.ChangeMasterKey();
        }

        internal static void CheckIn(Connection connection, bool isAutomaticCheckIn, ConnectionEngine engine = null)
        {
            ActionService.CheckIn(connection, isAutomaticCheckIn);
        }

        internal static void CheckOut(Connection connection, ConnectionEngine engine)
        {
            ActionService.CheckOut(connection, engine);
        }

        internal static void CollapseAllInCurrentTreeView()
        {
            ActionService.CollapseAllInCurrentTreeView();
        }

        internal static bool CanCopyPassword(Connection currentConnection, ConnectionEngine engine)
        {
            return ActionService.CanCopyPassword(currentConnection, engine);
        }

        internal static Connection DoRefreshBeforeCopyFromEntry(IConnectionSource source, Connection connection)
        {
            return ActionService.DoRefreshBeforeCopyFromEntry(source, connection);
        }

        internal static void DoSyncAllVaults(ConnectionEngine engine, VaultSyncMode mode)
        {
            ActionService.DoSyncAllVaults(engine, mode);
        }

        internal static bool EditConnection(Connection connection, object editParameter = null)
        {
            return ActionService.EditConnection(connection, editParameter);
        }

        /// <summary>
        /// A ConnectionEngine passed as the second argument binds here rather than to the object
        /// overload above, because ConnectionEngine is a more specific conversion than object; to
        /// reach the object overload with an engine, cast it to object first.
        /// </summary>
        internal static bool EditConnection(Connection connection, ConnectionEngine connectionEngine = null,
            ConnectionEngine currentUIEngine = null)
        {
            return ActionService.EditConnection(connection, connectionEngine, currentUIEngine);
        }

        internal static bool EditConnection(IConnectionSource source)
        {
            return ActionService.EditConnection(source);
        }

        internal static void EditDataSourceMFA(BaseConnectionDataSource dataSource)
        {
            ActionService.EditDataSourceMFA(dataSource);
        }

        internal static void EditDataSourceSettings(ConnectionEngine engine,
            DataSourceSettingsSections dataSourceSettingsOpenedSection = DataSourceSettingsSections.None)
        {
            ActionService.EditDataSourceSettings(engine, dataSourceSettingsOpenedSection);
        }

        internal static void ExecuteActions()
        {
            ActionService.ExecuteActions();
        }

        /// <summary>
        /// ExecuteParam is an alias of OpenConnectionParameter, so this parameter has the same type
        /// as the one OpenConnection takes below.
        /// </summary>
        internal static void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode,
            ExecuteParam parameter = null)
        {
            ActionService.ExecuteEntry(currentConnection, openConnectionMode, parameter);
        }

        internal static void ExecuteMacroScriptTool(Connection currentConnection, Connection sessionTool,
            ExecuteMacroScriptMode mode = ExecuteMacroScriptMode.Default, bool waitForExit = false)
        {
            ActionService.ExecuteMacroScriptTool(currentConnection, sessionTool, mode, waitForExit);
        }

        internal static OpenConnectionMode GetDefaultOpenConnectionMode(Connection currentConnection)
        {
            return ActionService.GetDefaultOpenConnectionMode(currentConnection);
        }

        internal static void ManageLicenses(bool licensesOnly = false, string licenseID = null,
            ConnectionEngine engine = null)
        {
            ActionService.ManageLicenses(licensesOnly, licenseID);
        }

        internal static void ParentConnections(Connection parent, Connection[] connections, bool useParentCredentials,
            bool useInheritedVPN)
        {
            ActionService.ParentConnections(parent, connections, useParentCredentials, useInheritedVPN);
        }

        internal static ConnectionResult OpenConnection(Connection currentConnection,
            OpenConnectionParameter openConnectionParameter)
        {
            return ActionService.OpenConnection(currentConnection, openConnectionParameter);
        }

        internal static void OpenDocumentation(Connection connection)
        {
            ActionService.OpenDocumentation(connection);
        }

        /// <summary>
        /// The delegate is only handed to ActionService; whether and when it runs is decided there,
        /// not here.
        /// </summary>
        internal static void Push(Action action)
        {
            ActionService.Push(action);
        }
        
        internal static void RefreshConnections(bool resetCache = false, bool resetUserInfo = false, bool goonline = true,
            bool changingRepository = false, ConnectionEngine engine = null,
            RefreshConnectionsMode mode = RefreshConnectionsMode.Normal)
        {
            ActionService.RefreshConnections(resetCache, resetUserInfo, goonline, changingRepository, engine, mode);
        }

        internal static void RefreshDashboard()
        {
            ActionService.RefreshDashboard();
        }

        internal static void RefreshTemplates()
        {
            ActionService.RefreshTemplates();
        }

        internal static void RegisterVersion(ConnectionEngine engine)
        {
            ActionService.RegisterVersion();
        }

        internal static string ResolvePassword(string value)
        {
            return ActionService.ResolvePassword(value);
        }

        internal static string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return ActionService.ResolvePasswordHistory(connection, passwordHistory);
        }

        /// <summary>
        /// A call with exactly one argument binds to this overload rather than the one further
        /// down, because C# prefers a candidate that needs no default values filled in.
        /// </summary>
        internal static void ResolvePasswords(Connection connectionToResolve)
        {
            // The cast gives null the type ExecuteParam, which selects ActionService's
            // OpenConnectionParameter overload; a bare null would match that overload and the
            // AttachmentItem one used below, and the call would not resolve to a single method.
            ActionService.ResolvePasswords(connectionToResolve, (ExecuteParam)null);
        }

        internal static void ResolvePasswords(Connection connectionToResolve, AttachmentItem attachment)
        {
            ActionService.ResolvePasswords(connectionToResolve, attachment);
        }

        internal static void ResolvePasswords(Connection connectionToResolve, ExecuteParam openConnectionParameters = null)
        {
            ActionService.ResolvePasswords(connectionToResolve, openConnectionParameters);
        }

        internal static string ResolveSensitive(string value)
        {
            return ActionService.ResolveSensitive(value);
        }

        internal static string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return ActionService.ResolveSensitiveHistory(connection, passwordHistory);
        }

        /// <summary>
        /// The caller's flag, not the value, decides the path, and both branches go through this
        /// class's own wrappers; for example ("x", true) ends in ActionService.ResolveSensitive and
        /// ("x", false) in ActionService.ResolvePassword, unlike ResolveSensitiveOrPasswordFromType
        /// below, which leaves the choice to ActionService.
        /// </summary>
        internal static string ResolveSensitiveOrPassword(string value, bool isSensitive)
        {
            if(isSensitive)
                return ResolveSensitive(value);
            else
                return ResolvePassword(value);
        }

        internal static string ResolveSensitiveOrPasswordFromType(string value)
        {
            return ActionService.ResolveSensitiveOrPasswordFromType(value);
        }

        internal static void ResolveSensitives(Connection connectionToResolve)
        {
            ActionService.ResolveSensitives(connectionToResolve);
        }

        /// <summary>
        /// A Connection[] argument binds here directly, since an identity conversion beats the
        /// conversion to IEnumerable, so no copy is made.
        /// </summary>
        internal static void ResolveSensitivesAndPasswords(Connection[] connections)
        {
            ActionService.ResolveSensitivesAndPasswords(connections);
        }

        internal static void ResolveSensitivesAndPasswords(IEnumerable<Connection> connections)
        {
            // ToArray enumerates the sequence once and copies it, so ActionService gets the same
            // array form as the overload above; a null sequence throws ArgumentNullException here
            // before ActionService is reached.
            ActionService.ResolveSensitivesAndPasswords(connections.ToArray());
        }

        internal static void ResolveSensitivesAndPasswords(Connection connectionToResolve)
        {
            ActionService.ResolveSensitivesAndPasswords(connectionToResolve);
        }

        internal static bool SelectConnection(string connectionId)
        {
            return ActionService.SelectConnection(connectionId);
        }

        internal static ConnectionResult ShowUnableToExecute(Connection connection)
        {
            return ActionService.ShowUnableToExecute(connection);
        }

        internal static bool SupportEntrySecurityAnalyzer(ConnectionEngine connectionEngine = null)
        {
            // A null engine is replaced by EngineCurrencyManager.DataSourceEngine, the engine of
            // the current data source, which that property creates and caches on first use; an
            // engine that is passed in is used as given.
            return ActionService.SupportEntrySecurityAnalyzer(connectionEngine ?? EngineCurrencyManager.DataSourceEngine);
        }

        internal static bool SwitchConnectionRepository(Connection currentConnection, ConnectionEngine engine)
        {
            return ActionService.SwitchConnectionRepository(currentConnection);
        }

        internal static Connection[] UnParentConnection(ConnectionEngine engine, Connection subConnection)
        {
            return ActionService.UnParentConnection(engine, subConnection);
        }

        internal static Connection[] UnParentSubConnections(ConnectionEngine engine, Connection[] connections)
        {
            return ActionService.UnParentSubConnections(engine, connections);
        }

        internal static bool ViewBackupConfiguration()
        {
            return ActionService.ViewBackupConfiguration();
        }

        internal static Connection BrowseCredentials(Connection[] connections = null)
        {
            return ActionService.BrowseCredentials(connections);
        }

        internal static bool CanCopyOTP(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionService.CanCopyOTP(currentConnection, engine);
        }

        internal static bool CanEdit(Connection connection, ConnectionEngine engine = null)
        {
            return ActionService.CanEdit(connection, engine);
        }

        /// <summary>
        /// Unlike the other members, this does not go through ActionService.
        /// </summary>
        internal static bool CanViewPassword(Connection currentConnection, bool checkSupportCopyCredentials = true)
        {
            // EngineOrDefault returns the private vault engine for private entries and the global
            // engine for the global repository. Otherwise it returns the data source engine, or an
            // engine for the connection's own repository when the data source supports
            // repositories. A null connection also yields the data source engine.
            var engine = EngineCurrencyManager.EngineOrDefault(currentConnection);

            // The third argument is always false here, while checkSupportCopyCredentials comes
            // from the caller and defaults to true.
            return engine.Security.CanViewPassword(currentConnection, checkSupportCopyCredentials, false);
        }

        internal static bool CanUseCustomSensitiveFields(Connection connection)
        {
            return ActionService.CanUseCustomSensitiveFields(connection);
        }

        internal static void AddConnection(Connection connection, bool refresh, bool prompt = true)
        {
            ActionService.AddConnection(connection, refresh, prompt);
        }
    }
}
