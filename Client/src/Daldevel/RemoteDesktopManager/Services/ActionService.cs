/*
 * Implements IActionService as a stateless layer over the static ActionManager, with a few calls
 * going to OfflineManager or TemplateManager instead. Most members pass their arguments straight
 * through, often reordered so the engine sits where the manager method expects it. Several members
 * read EngineCurrencyManager.CurrentUIEngine at call time and hand it to the ActionManager call
 * when that call takes an engine. The block at the end gives the interface's engine-less forms,
 * which delegate to the engine-first members above, so defaults can differ between the two forms
 * of one action. The class has no fields, so its members can be called in any order.
 */
using System;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ActionService : IActionService
    {
        /// <summary>
        /// Fixed identifier the service reports through the interface; it is the same literal for
        /// every instance.
        /// </summary>
        public string ServiceName => "ActionService";
        public bool SupportEntrySecurityAnalyzer(ConnectionEngine engine)
        {
            // Support is decided entirely by ActionManager for the given engine; the service adds
            // no check of its own.
            return ActionManager.SupportEntrySecurityAnalyzer(engine);
        }

        public bool AddConnection(Connection connection, bool refresh, bool prompt)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            // Returns the Result member of what ActionManager.AddConnection gives back, so callers
            // get a plain bool; refresh and prompt go through unchanged and no engine is passed.
            return ActionManager.AddConnection(connection, refresh, prompt).Result;
        }

        public bool AddSubConnection(Connection parent, Connection connection, bool refresh, ConnectionEngine engine = null)
        {
            // engine may be null and is forwarded as is, with no fallback to the current UI
            // engine.
            return ActionManager.AddSubConnection(parent, connection, refresh, engine);
        }

        public Connection BrowseCredentials(ConnectionEngine engine, Connection[] connections = null, bool includeSealedCredentials = false)
        {
            // includeSealedCredentials defaults to false, so sealed credentials stay out unless a
            // caller asks for them; the engine-less BrowseCredentials at the end relies on that
            // default.
            return ActionManager.BrowseCredentials(engine, connections, includeSealedCredentials);
        }

        public void BrowseHelpTypingMacro()
        {
            ActionManager.BrowseHelpTypingMacro();
        }

        /// <summary>
        /// Like the other CanCopy checks that take an engine, a null engine is forwarded unchanged;
        /// CanCopyHostName is the only one in this group without an engine parameter.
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

        public bool CanEdit(Connection connection, ConnectionEngine engine)
        {
            // ActionManager.CanEdit takes the engine before the connection, the reverse of this
            // method's parameter order.
            return ActionManager.CanEdit(engine, connection);
        }

        public bool CanUseCustomSensitiveFields(Connection connection)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            return ActionManager.CanUseCustomSensitiveFields(connection);
        }

        public bool CanViewPassword(Connection currentConnection, ConnectionEngine engine, bool checkSupportCopyCredentials = true)
        {
            return ActionManager.CanViewPassword(currentConnection, engine, checkSupportCopyCredentials);
        }

        public bool ChangeMasterKey()
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            return ActionManager.ChangeMasterKey();
        }

        /// <summary>
        /// This version's CheckIn takes no user list: userIDs is not handed on.
        /// </summary>
        public void CheckIn(ConnectionEngine engine, Connection connection, bool isAutomaticCheckIn, Guid[] userIDs = null)
        {
            // ActionManager takes the engine last, after the connection and the automatic flag.
            ActionManager.CheckIn(connection, isAutomaticCheckIn, engine);
        }

        public void CheckInAutomatically(ConnectionEngine engine, Connection connection, ConnectionWatcher connectionWatcherClosed = null)
        {
            // Only the connection and the engine are handed on, with the engine moved to the last
            // position.
            ActionManager.CheckInAutomatically(connection, engine);
        }

        public void CheckOut(Connection connection, ConnectionEngine engine)
        {
            ActionManager.CheckOut(connection, engine);
        }

        public void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource)
        {
            ActionManager.ClearOfflineCache(baseConnectionDataSource);
        }

        public void CollapseAllInCurrentTreeView()
        {
            ActionManager.CollapseAllInCurrentTreeView();
        }

        public void CreateRDMOAccount(string campaign = null, string trackingCode = null, string utmId = null, string memberStatus = null)
        {
            ActionManager.CreateRDMOAccount();
        }

        public void DeleteOnlineDriveFile(BaseConnectionDataSource baseConnectionDataSource)
        {
            ActionManager.DeleteOnlineDriveFile(baseConnectionDataSource);
        }

        public Connection DoRefreshBeforeCopyFromEntry(IConnectionSource source, Connection connection)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            return ActionManager.DoRefreshBeforeCopyFromEntry(source, connection);
        }

        public void DiagnoseOfflineCache(BaseConnectionDataSource baseConnectionDataSource)
        {
            // Diagnosis goes to OfflineManager, whereas ClearOfflineCache above goes through
            // ActionManager.
            OfflineManager.DiagnoseOfflineCache(baseConnectionDataSource);
        }

        /// <summary>
        /// connectionEditmode defaults to ConnectionEditMode.None here, while the engine-less
        /// overload at the end defaults to ConnectionEditMode.Default and passes its value in
        /// explicitly.
        /// </summary>
        public DialogResult ShowConnectionEditor(ConnectionEngine engine, Connection connection, bool isNew = false, bool showSidebar = true,
            ConnectionEditMode connectionEditmode = ConnectionEditMode.None)
        {
            // ActionManager.ShowConnectionEditor takes one parameters object, so the connection
            // and the three flags are packed into it; the DialogResult comes back unchanged.
            var parameters = new ConnectionEditorParameters()
            {
                Connection = connection,
                IsNew = isNew,
                ShowSidebar = showSidebar,
                ConnectionEditMode = connectionEditmode
            };

            return ActionManager.ShowConnectionEditor(parameters);
        }

        public bool EditConnection(Connection connection, object editParameter = null)
        {
            return false;
        }

        public bool EditConnection(ConnectionEngine engine, Connection connection, object editParameter = null)
        {
            // editParameter is an untyped object passed straight through, and what it means is
            // left to ActionManager.EditConnection.
            return ActionManager.EditConnection(engine, connection, editParameter);
        }

        public bool EditConnection(IConnectionSource source)
        {
            return false;
        }

        public bool EditConnection(ConnectionEngine engine, IConnectionSource source)
        {
            return ActionManager.EditConnection(engine, source);
        }

        public void EditDataSourceMFA(BaseConnectionDataSource dataSource)
        {
            ActionManager.EditDataSourceMFA(dataSource);
        }

        public void EditDataSourceSettings(ConnectionEngine engine, DataSourceSettingsSections dataSourceSettingsOpenedSection = default(DataSourceSettingsSections))
        {
            // Calls ActionManager.DataSourceSystemSettings; when no section is given, the default
            // is the enum's zero value.
            ActionManager.DataSourceSystemSettings(engine, dataSourceSettingsOpenedSection);
        }

        public void EditMyPersonalCredentials(ConnectionEngine engine)
        {
            // Goes to TemplateManager rather than ActionManager.
            TemplateManager.EditMyPersonalCredentials();
        }

        public void EditMyPrivilegedAccount(ConnectionEngine engine)
        {
        }

        public void EditMyPrivilegedCredentials(ConnectionEngine engine)
        {
        }

        public void EditMyPersonalPrivateKey(ConnectionEngine engine)
        {
            ActionManager.EditMyPersonalPrivateKey(engine);
        }

        public void ExecuteActions()
        {
            ActionManager.ExecuteActions();
        }

        public void ExecuteEntry(ConnectionEngine engine, Connection currentConnection, OpenConnectionMode openConnectionMode,
            OpenConnectionParameter parameter = null)
        {
            // Reordered to ActionManager's form, with the engine last; parameter may be null and
            // is passed on as null.
            ActionManager.ExecuteEntry(currentConnection, openConnectionMode, parameter, engine);
        }

        public void ExecuteMacroScriptTool(ConnectionEngine engine, Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode,
            bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false)
        {
            // The flags keep their order, and the engine moves from first to last to match
            // ActionManager.
            ActionManager.ExecuteMacroScriptTool(currentConnection, sessionTool, mode, waitForExit, disableAutomaticallyOpenTargetConnection, engine);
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
            var engine = EngineCurrencyManager.CurrentUIEngine;
            ActionManager.ManageLicenses(licensesOnly, licenseID);
        }

        public ConnectionResult OpenConnection(Connection currentConnection, OpenConnectionParameter openConnectionParameter)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            // The current UI engine is passed first, so the entry opens in whichever engine the UI
            // has current at the moment of the call.
            return ActionManager.OpenConnection(engine, currentConnection, openConnectionParameter);
        }

        public ConnectionResult OpenConnections(Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            // Same engine lookup as OpenConnection; the array, the mode and the source go through
            // as given.
            return ActionManager.OpenConnections(engine, currentConnections, openConnectionMode, source);
        }

        public void OpenDocumentation(Connection connection)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            ActionManager.OpenDocumentation(connection);
        }

        public void ParentConnections(Connection parent, Connection[] connections, bool useParentCredentials, bool useInheritedVPN)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            ActionManager.ParentConnections(parent, connections, useParentCredentials, useInheritedVPN);
        }

        public void Push(Action action)
        {
            // System.Action, a parameterless delegate, handed to ActionManager as is.
            ActionManager.Push(action);
        }

        public void Reconnect(Connection connection)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            ActionManager.Reconnect(connection);
        }

        /// <summary>
        /// mode defaults to RefreshConnectionsMode.None here, but the engine-less overload at the
        /// end defaults to Normal and passes that value, so the two forms differ when a caller
        /// leaves mode out.
        /// </summary>
        public void RefreshConnections(ConnectionEngine engine, bool resetCache = false, bool resetUserInfo = false, bool goonline = true, bool changingRepository = false,
            RefreshConnectionsMode mode = RefreshConnectionsMode.None)
        {
            // The engine moves from first to fifth place, after the four flags, and mode stays
            // last, matching ActionManager's parameter order.
            ActionManager.RefreshConnections(resetCache, resetUserInfo, goonline, changingRepository, engine, mode);
        }

        public void DiagnosticAnalyseDataSource(BaseConnectionDataSource dataSource, Connection[] connections)
        {
            ActionManager.DiagnosticAnalyseDataSource(dataSource, connections);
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
            var engine = EngineCurrencyManager.CurrentUIEngine;
            ActionManager.RegisterVersion();
        }

        public void RenameGroup(ConnectionEngine engine, ITreeList treeList, string oldValue, string newValue, Guid ignoreID)
        {
            ActionManager.RenameGroup(oldValue, newValue, ignoreID);
        }

        public string ResolvePassword(ConnectionEngine engine, string value)
        {
            return ActionManager.ResolvePassword(value);
        }

        public string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            return ActionManager.ResolvePasswordHistory(connection, passwordHistory);
        }

        public void ResolvePasswords(Connection connectionToResolve, OpenConnectionParameter openConnectionParameters = null)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            ActionManager.ResolvePasswords(connectionToResolve, openConnectionParameters);
        }

        public void ResolvePasswords(Connection connectionToResolve, AttachmentItem attachment)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            // Unlike the other ResolvePasswords overload, this one hands the current UI engine to
            // ActionManager along with the attachment.
            ActionManager.ResolvePasswords(engine, connectionToResolve, attachment);
        }

        public string ResolveSensitive(ConnectionEngine engine, string value)
        {
            return ActionManager.ResolveSensitive(value);
        }

        public string ResolveSensitiveOrPasswordFromType(string value)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            return ActionManager.ResolveSensitiveOrPasswordFromType(value);
        }

        public string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            return ActionManager.ResolveSensitiveHistory(connection, passwordHistory);
        }

        public string ResolveSensitiveOrPassword(ConnectionEngine engine, string value)
        {
            // Uses the same ActionManager.ResolveSensitiveOrPasswordFromType as
            // ResolveSensitiveOrPasswordFromType above, so both members return the same string for
            // the same value.
            return ActionManager.ResolveSensitiveOrPasswordFromType(value);
        }

        public void ResolveSensitives(Connection connectionToResolve)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            ActionManager.ResolveSensitives(connectionToResolve);
        }

        public void ResolveSensitivesAndPasswords(Connection[] connections)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            // The array form hands ActionManager the current UI engine together with the
            // connections.
            ActionManager.ResolveSensitivesAndPasswords(engine, connections);
        }

        public void ResolveSensitivesAndPasswords(ConnectionEngine engine, Connection connectionToResolve)
        {
            ActionManager.ResolveSensitivesAndPasswords(connectionToResolve);
        }

        public bool SelectConnection(string connectionId)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            // The id is a string rather than a Guid and is resolved against the current UI engine.
            return ActionManager.SelectConnection(engine, connectionId);
        }
        public void SelectDataSource(Guid dataSourceId)
        {
            ActionManager.SelectDataSource(dataSourceId);
        }

        public ConnectionResult ShowUnableToExecute(Connection connection)
        {
            // Wraps the single connection in a one-element array, the form
            // ActionManager.ShowUnableToExecute takes.
            return ActionManager.ShowUnableToExecute(new[] { connection });
        }

        /// <summary>
        /// The vault picker over the data source's vaults, starting on entity; null when cancelled.
        /// </summary>
        public Business.Entities.RepositoryEntity SelectRepository(Business.Entities.RepositoryEntity entity)
        {
            // RepositoryManager.Repositories is read at call time, so the picker works from the
            // list as it stands then.
            return ActionManager.SelectRepository(entity, RepositoryManager.Repositories);
        }

        public void ShowTrpPlayer(string fileName = null)
        {
            ActionManager.ShowTrpPlayer(fileName);
        }

        public bool SwitchConnectionRepository(Connection currentConnection)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            return ActionManager.SwitchConnectionRepository(engine, currentConnection);
        }

        public void DoSyncAllVaults(ConnectionEngine engine, VaultSyncMode mode)
        {
            ActionManager.DoSyncAllVaults(engine, mode);
        }

        public Connection[] UnParentConnection(ConnectionEngine engine, Connection subConnection)
        {
            return ActionManager.UnParentConnection(engine, subConnection);
        }

        public Connection[] UnParentSubConnections(ConnectionEngine engine, Connection[] connections)
        {
            return ActionManager.UnParentSubConnections(engine, connections);
        }

        public bool ViewBackupConfiguration()
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            // Uses the data source of the current UI engine; the overload below takes a data
            // source directly for callers that already hold one.
            return ActionManager.ViewBackupConfiguration(engine.DataSource);
        }

        public void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            ActionManager.ShowLogFile(text, fileName, scrollToEnd, canClear);
        }

        public bool ViewBackupConfiguration(BaseConnectionDataSource dataSource)
        {
            return ActionManager.ViewBackupConfiguration(dataSource);
        }

        public void ViewPassword(Connection currentConnection, ConnectionEngine engine)
        {
            ActionManager.ViewPassword(currentConnection, engine);
        }

        public void ShowProfiler()
        {
            ActionManager.ShowProfiler();
        }

        public void ExportDataEntry(ConnectionEngine engine, ConnectionExportType type, Connection[] connections)
        {
            // ActionManager takes the export type and connections first and the engine last.
            ActionManager.ExportDataEntry(type, connections, engine);
        }

        // IActionService's forms of the members above that take the engine first: the interface's engine where it
        // names one, otherwise the current UI engine.

        public Connection BrowseCredentials(Connection[] connections = null)
        {
            // Calls the engine-first form with the current UI engine; includeSealedCredentials
            // keeps its false default.
            return BrowseCredentials(EngineCurrencyManager.CurrentUIEngine, connections);
        }

        public void CheckIn(Connection connection, bool isAutomaticCheckIn, ConnectionEngine engine = null)
        {
            // Resolves to the four-parameter CheckIn above with userIDs left null.
            CheckIn(engine, connection, isAutomaticCheckIn);
        }

        public void CheckInAutomatically(Connection connection, ConnectionEngine engine = null)
        {
            // Resolves to the engine-first CheckInAutomatically with connectionWatcherClosed left
            // null.
            CheckInAutomatically(engine, connection);
        }

        public void CreateRDMOAccount()
        {
            // Passing null for campaign selects the four-parameter overload, and the other three
            // strings take their null defaults; that overload then calls
            // ActionManager.CreateRDMOAccount with no arguments.
            CreateRDMOAccount(null);
        }

        public bool EditConnection(Connection connection, ConnectionEngine engine, ConnectionEngine currentUIEngine)
        {
            // Forwards engine and connection to the engine-first EditConnection, with
            // editParameter left null.
            return EditConnection(engine, connection);
        }

        public void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null)
        {
            ExecuteEntry(EngineCurrencyManager.CurrentUIEngine, currentConnection, openConnectionMode, parameter);
        }

        public void ExecuteMacroScriptTool(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false)
        {
            ExecuteMacroScriptTool(EngineCurrencyManager.CurrentUIEngine, currentConnection, sessionTool, mode, waitForExit, disableAutomaticallyOpenTargetConnection);
        }

        public void RefreshConnections(bool resetCache = false, bool resetUserInfo = false, bool goonline = true, bool changingRepository = false, ConnectionEngine engine = null, RefreshConnectionsMode mode = RefreshConnectionsMode.Normal)
        {
            // Reorders the arguments to the engine-first form; mode defaults to Normal here, and
            // that value is passed on explicitly.
            RefreshConnections(engine, resetCache, resetUserInfo, goonline, changingRepository, mode);
        }

        public void RenameGroup(ITreeList treeList, string oldValue, string newValue, Guid ignoreID)
        {
            RenameGroup(EngineCurrencyManager.CurrentUIEngine, treeList, oldValue, newValue, ignoreID);
        }

        public string ResolvePassword(string value)
        {
            return ResolvePassword(EngineCurrencyManager.CurrentUIEngine, value);
        }

        public string ResolveSensitive(string value)
        {
            return ResolveSensitive(EngineCurrencyManager.CurrentUIEngine, value);
        }

        public string ResolveSensitiveOrPassword(string value)
        {
            return ResolveSensitiveOrPassword(EngineCurrencyManager.CurrentUIEngine, value);
        }

        public string ResolveSensitiveOrPassword(string value, bool isSensitive)
        {
            // The only resolve member with an explicit isSensitive flag; it calls
            // ActionManager.ResolveSensitiveOrPassword, not the FromType form that the
            // one-argument version reaches.
            return ActionManager.ResolveSensitiveOrPassword(EngineCurrencyManager.CurrentUIEngine, value, isSensitive);
        }

        public void ResolveSensitivesAndPasswords(Connection connections)
        {
            // Takes one Connection, so overload resolution picks the engine-first
            // single-connection ResolveSensitivesAndPasswords, not the array form.
            ResolveSensitivesAndPasswords(EngineCurrencyManager.CurrentUIEngine, connections);
        }

        public DialogResult ShowConnectionEditor(Connection connection, bool isNew = false, bool showSidebar = true, ConnectionEditMode connectionEditmode = ConnectionEditMode.Default)
        {
            // connectionEditmode is passed on explicitly, so Default replaces the None default of
            // the engine-first form.
            return ShowConnectionEditor(EngineCurrencyManager.CurrentUIEngine, connection, isNew, showSidebar, connectionEditmode);
        }
    }
}
