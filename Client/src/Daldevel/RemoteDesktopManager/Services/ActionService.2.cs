/*
 * Exposes the application's entry, credential, data-source and UI actions through IActionService
 * by forwarding calls to static manager classes, mostly ActionManager, with a few sent to
 * OfflineManager and TemplateManager. The class holds no state of its own. Apart from ServiceName
 * and CanEdit, each member is a pass-through. Some members add fixed arguments (null, true or
 * false), turn single values or sequences into arrays, or build a parameter object. Results and
 * side effects therefore come from the managers, and this class imposes no order of calls.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Client;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Managers;

    public class ActionService : IActionService
    {
        /// <summary>
        /// The name comes from nameof(ActionService), so it follows a rename of the class instead
        /// of being a fixed literal.
        /// </summary>
        public string ServiceName => nameof(ActionService);

        public bool SupportEntrySecurityAnalyzer(ConnectionEngine engine)
        {
            // Forwards the engine unchanged, with no substitution for a missing engine.
            return ActionManager.SupportEntrySecurityAnalyzer(engine);
        }

        public bool AddConnection(Connection connection, bool refresh, bool prompt)
        {
            // Forwards refresh and prompt unchanged and returns the Result member of what
            // ActionManager.AddConnection gives back, so callers of this service get a plain bool
            // instead of the wrapper value.
            return ActionManager.AddConnection(connection, refresh, prompt).Result;
        }

        public bool AddSubConnection(Connection parent, Connection connection, bool refresh, ConnectionEngine engine = null)
        {
            // engine defaults to null and reaches ActionManager unchanged, as do parent,
            // connection and refresh.
            return ActionManager.AddSubConnection(parent, connection, refresh, engine);
        }

        public Connection BrowseCredentials(Connection[] connections = null)
        {
            // A null connections array is the default and is forwarded untouched; the chosen
            // credential entry comes straight from ActionManager.
            return ActionManager.BrowseCredentials(connections);
        }

        public void BrowseHelpTypingMacro()
        {
            ActionManager.BrowseHelpTypingMacro();
        }

        /// <summary>
        /// Each CanCopy check below forwards the connection, plus the optional engine where there
        /// is one, to the matching ActionManager check; CanCopyHostName is the only one without an
        /// engine parameter.
        /// </summary>
        public bool CanCopyDomain(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopyDomain(currentConnection, engine);
        }

        public bool CanCopyHostName(Connection currentConnection)
        {
            return ActionManager.CanCopyHostName(currentConnection);
        }

        public bool CanCopyOTP(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopyOTP(currentConnection, engine);
        }

        public bool CanCopyPassword(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopyPassword(currentConnection, engine);
        }

        public bool CanCopySerial(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopySerial(currentConnection, engine);
        }

        public bool CanCopyUserName(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopyUserName(currentConnection, engine);
        }

        /// <summary>
        /// Returns false for every connection and engine without consulting ActionManager, so any
        /// caller that gates an edit on this method sees editing as unavailable.
        /// </summary>
        public bool CanEdit(Connection connection, ConnectionEngine engine = null)
        {
            return false;
        }

        public bool CanUseCustomSensitiveFields(Connection connection)
        {
            return ActionManager.CanUseCustomSensitiveFields(connection);
        }

        /// <summary>
        /// checkSupportCopyCredentials defaults to true and is passed on with the connection and
        /// engine; callers must pass false explicitly to turn that check off.
        /// </summary>
        public bool CanViewPassword(Connection currentConnection, ConnectionEngine engine = null, bool checkSupportCopyCredentials = true)
        {
            return ActionManager.CanViewPassword(currentConnection, engine, checkSupportCopyCredentials);
        }

        public bool ChangeMasterKey()
        {
            return ActionManager.ChangeMasterKey();
        }

        /// <summary>
        /// CheckIn forwards the caller's isAutomaticCheckIn flag, while CheckInAutomatically below
        /// calls a separate ActionManager entry point instead of CheckIn with the flag set.
        /// </summary>
        public void CheckIn(Connection connection, bool isAutomaticCheckIn, ConnectionEngine engine = null)
        {
            ActionManager.CheckIn(connection, isAutomaticCheckIn, engine);
        }

        public void CheckInAutomatically(Connection connection, ConnectionEngine engine = null)
        {
            ActionManager.CheckInAutomatically(connection, engine);
        }

        /// <summary>
        /// Unlike the check-in methods, engine has no default here, so every caller must name one.
        /// </summary>
        public void CheckOut(Connection connection, ConnectionEngine engine)
        {
            ActionManager.CheckOut(connection, engine);
        }

        public void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource)
        {
            // Supplies null as the second argument of ActionManager.ClearOfflineCache, so the
            // caller chooses only the data source.
            ActionManager.ClearOfflineCache(baseConnectionDataSource, null);
        }

        public void CollapseAllInCurrentTreeView()
        {
            ActionManager.CollapseAllInCurrentTreeView();
        }

        public void CreateRDMOAccount()
        {
            ActionManager.CreateRDMOAccount();
        }

        public void DeleteOnlineDriveFile(BaseConnectionDataSource baseConnectionDataSource)
        {
            ActionManager.DeleteOnlineDriveFile(baseConnectionDataSource);
        }

        public Connection DoRefreshBeforeCopyFromEntry(IConnectionSource source, Connection connection)
        {
            return ActionManager.DoRefreshBeforeCopyFromEntry(source, connection);
        }

        public void DiagnoseOfflineCache(BaseConnectionDataSource baseConnectionDataSource)
        {
            // Diagnosis goes to OfflineManager, whereas clearing the same cache above goes through
            // ActionManager.
            OfflineManager.DiagnoseOfflineCache(baseConnectionDataSource);
        }

        public System.Windows.Forms.DialogResult ShowConnectionEditor(Connection connection, bool isNew = false, bool showSidebar = true, ConnectionEditMode connectionEditmode = ConnectionEditMode.Normal)
        {
            // Bundles the four arguments into one ConnectionEditorParameters object. By default
            // that means an existing entry, a visible sidebar and Normal edit mode, and the
            // editor's dialog result is returned unchanged.
            return ActionManager.ShowConnectionEditor(
                new ConnectionEditorParameters()
                {
                    Connection = connection,
                    IsNew = isNew,
                    ShowSidebar = showSidebar,
                    ConnectionEditMode = connectionEditmode
                });
        }

        /// <summary>
        /// Each of the three EditConnection overloads maps to the ActionManager overload with the
        /// same parameters: one takes explicit data and UI engines, one takes an optional untyped
        /// edit parameter, and one takes its entry from an IConnectionSource.
        /// </summary>
        public bool EditConnection(Connection connection, ConnectionEngine engine, ConnectionEngine currentUIEngine)
        {
            return ActionManager.EditConnection(connection, engine, currentUIEngine);
        }

        public bool EditConnection(Connection connection, object editParameter = null)
        {
            return ActionManager.EditConnection(connection, editParameter);
        }

        public bool EditConnection(IConnectionSource source)
        {
            return ActionManager.EditConnection(source);
        }

        public void EditDataSourceMFA(BaseConnectionDataSource dataSource)
        {
            ActionManager.EditDataSourceMFA(dataSource);
        }

        public void EditDataSourceSettings(ConnectionEngine engine, DataSourceSettingsSections dataSourceSettingsOpenedSection = DataSourceSettingsSections.ConnectionStrings)
        {
            // Opens ActionManager.DataSourceSystemSettings for the engine, starting on the
            // ConnectionStrings section unless the caller asks for another.
            ActionManager.DataSourceSystemSettings(engine, dataSourceSettingsOpenedSection);
        }

        public void EditMyPersonalCredentials(ConnectionEngine engine)
        {
            // Personal credentials are edited through TemplateManager, whereas the personal
            // private key below goes through ActionManager.
            TemplateManager.EditMyPersonalCredentials(engine);
        }

        public void EditMyPersonalPrivateKey(ConnectionEngine engine)
        {
            ActionManager.EditMyPersonalPrivateKey(engine);
        }

        public void ExecuteActions()
        {
            ActionManager.ExecuteActions();
        }

        public void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null)
        {
            ActionManager.ExecuteEntry(currentConnection, openConnectionMode, parameter);
        }

        /// <summary>
        /// waitForExit and disableAutomaticallyOpenTargetConnection both default to false and are
        /// passed on in the same order.
        /// </summary>
        public void ExecuteMacroScriptTool(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false)
        {
            ActionManager.ExecuteMacroScriptTool(currentConnection, sessionTool, mode, waitForExit, disableAutomaticallyOpenTargetConnection);
        }

        public void ExecuteTypingMacro(Connection currentConnection, ExecuteMacroScriptMode mode, ConnectionEngine engine = null)
        {
            ActionManager.ExecuteTypingMacro(currentConnection, mode, engine);
        }

        public void ForgotRDMOPassword()
        {
            ActionManager.ForgotRDMOPassword();
        }

        public OpenConnectionMode GetDefaultOpenConnectionMode(Connection currentConnection)
        {
            return ActionManager.GetDefaultOpenConnectionMode(currentConnection);
        }

        public void ManageLicenses(bool licensesOnly = false, string licenseID = null)
        {
            ActionManager.ManageLicenses(licensesOnly, licenseID);
        }

        public ConnectionResult OpenConnection(Connection currentConnection, OpenConnectionParameter openConnectionParameter)
        {
            return ActionManager.OpenConnection(currentConnection, openConnectionParameter);
        }

        public ConnectionResult OpenConnections(Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source)
        {
            // Passes false as the fourth argument of ActionManager.OpenConnections; this method
            // has no parameter for it, so callers cannot set it through the service.
            return ActionManager.OpenConnections(currentConnections, openConnectionMode, source, false);
        }

        public void OpenDocumentation(Connection connection)
        {
            ActionManager.OpenDocumentation(connection);
        }

        public void ParentConnections(Connection parent, Connection[] connections, bool useParentCredentials, bool useInheritedVPN)
        {
            ActionManager.ParentConnections(parent, connections, useParentCredentials, useInheritedVPN);
        }

        /// <summary>
        /// Hands the delegate to ActionManager.Push without invoking it here.
        /// </summary>
        public void Push(Action action)
        {
            ActionManager.Push(action);
        }

        public void Reconnect(Connection connection)
        {
            ActionManager.Reconnect(connection);
        }

        /// <summary>
        /// All six options keep their defaults unless set and are forwarded in declaration order:
        /// by default goonline is true, the flags are false, engine is null and mode is Default.
        /// </summary>
        public void RefreshConnections(bool resetCache = false, bool resetUserInfo = false, bool goonline = true, bool changingRepository = false, ConnectionEngine engine = null, RefreshConnectionsMode mode = RefreshConnectionsMode.Default)
        {
            ActionManager.RefreshConnections(resetCache, resetUserInfo, goonline, changingRepository, engine, mode);
        }

        public void RefreshDashboard()
        {
            ActionManager.RefreshDashboard();
        }

        public void RefreshTemplates()
        {
            ActionManager.RefreshTemplates();
        }

        public void RegisterVersion()
        {
            ActionManager.RegisterVersion();
        }

        public void RenameGroup(ITreeList treeList, string oldValue, string newValue, Guid ignoreID)
        {
            // Only oldValue, newValue and ignoreID reach ActionManager.RenameGroup; the treeList
            // argument is accepted but not forwarded.
            ActionManager.RenameGroup(oldValue, newValue, ignoreID);
        }

        public string ResolvePassword(string value)
        {
            // Each Resolve method forwards to the ActionManager member of the same name: the
            // string forms return ActionManager's resolved string, and the forms taking a
            // Connection or connections return nothing.
            return ActionManager.ResolvePassword(value);
        }

        public string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return ActionManager.ResolvePasswordHistory(connection, passwordHistory);
        }

        public void ResolvePasswords(Connection connectionToResolve, OpenConnectionParameter openConnectionParameters = null)
        {
            ActionManager.ResolvePasswords(connectionToResolve, openConnectionParameters);
        }

        public void ResolvePasswords(Connection connectionToResolve, AttachmentItem attachment)
        {
            ActionManager.ResolvePasswords(connectionToResolve, attachment);
        }

        public string ResolveSensitive(string value)
        {
            return ActionManager.ResolveSensitive(value);
        }

        public string ResolveSensitiveOrPasswordFromType(string value)
        {
            return ActionManager.ResolveSensitiveOrPasswordFromType(value);
        }

        public string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return ActionManager.ResolveSensitiveHistory(connection, passwordHistory);
        }

        public string ResolveSensitiveOrPassword(string value, bool isSensitive)
        {
            return ActionManager.ResolveSensitiveOrPassword(value, isSensitive);
        }

        public void ResolveSensitives(Connection connectionToResolve)
        {
            ActionManager.ResolveSensitives(connectionToResolve);
        }

        public void ResolveSensitivesAndPasswords(Connection[] connections)
        {
            // The cast gives the null argument a type, so overload resolution binds to the
            // ActionManager overload whose second parameter is a ConnectionEngine, with no engine
            // supplied.
            ActionManager.ResolveSensitivesAndPasswords(connections, (ConnectionEngine)null);
        }

        public void ResolveSensitivesAndPasswords(IEnumerable<Connection> connections)
        {
            // ToArray enumerates the sequence once here to make the array; a null sequence makes
            // ToArray throw ArgumentNullException before ActionManager is reached.
            ActionManager.ResolveSensitivesAndPasswords(connections.ToArray(), (ConnectionEngine)null);
        }

        public void ResolveSensitivesAndPasswords(Connection connectionToResolve)
        {
            ActionManager.ResolveSensitivesAndPasswords(connectionToResolve);
        }

        public bool SelectConnection(string connectionId)
        {
            return ActionManager.SelectConnection(connectionId);
        }

        public void SelectDataSource(Guid dataSourceId)
        {
            ActionManager.SelectDataSource(dataSourceId);
        }

        public ConnectionResult ShowUnableToExecute(Connection connection)
        {
            // Wraps the single connection in a one-element array for the array-taking
            // ActionManager.ShowUnableToExecute and returns its ConnectionResult.
            return ActionManager.ShowUnableToExecute(new Connection[] { connection });
        }

        public bool SwitchConnectionRepository(Connection currentConnection)
        {
            // Always passes true as the second argument of
            // ActionManager.SwitchConnectionRepository; callers of this method cannot change it.
            return ActionManager.SwitchConnectionRepository(currentConnection, true);
        }

        public void DoSyncAllVaults(ConnectionEngine engine, VaultSyncMode mode)
        {
            ActionManager.DoSyncAllVaults(engine, mode);
        }

        public Connection[] UnParentConnection(ConnectionEngine engine, Connection subConnection)
        {
            // UnParentConnection handles one sub-connection and UnParentSubConnections below
            // handles a batch; both return the Connection array that ActionManager produces.
            return ActionManager.UnParentConnection(engine, subConnection);
        }

        public Connection[] UnParentSubConnections(ConnectionEngine engine, Connection[] connections)
        {
            return ActionManager.UnParentSubConnections(engine, connections);
        }

        public void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            ActionManager.ShowLogFile(text, fileName, scrollToEnd, canClear);
        }

        public bool ViewBackupConfiguration()
        {
            // Reads ConnectionManager.DataSource at call time instead of taking a data source as
            // an argument, so the result depends on which data source is current.
            return ActionManager.ViewBackupConfiguration(ConnectionManager.DataSource);
        }

        public void ViewPassword(Connection currentConnection, ConnectionEngine engine)
        {
            // Always passes true as the third argument of ActionManager.ViewPassword, which
            // callers of this method cannot override.
            ActionManager.ViewPassword(currentConnection, engine, true);
        }
    }
}
