/*
 * Implements IActionService for the Mac client by forwarding nearly every call to the static
 * ActionManager. Callers that hold only the interface can reach entry editing, opening
 * connections, check-in and check-out, password and sensitive-value resolution, repository
 * switching and dialogs. Most methods pass their arguments straight through. Many drop the
 * ConnectionEngine, tree list or option arguments the interface supplies and send only the
 * connection or value. The service keeps no state, so the order of calls depends only on what
 * ActionManager needs. ExecuteTypingMacro is the one method with logic of its own: it checks its
 * input and then calls EventManager instead.
 */
using System;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager.Services
{
    #region ActionService

    /// <summary>
    /// Holds no fields; every result comes from ActionManager, ConnectionStatusUIManager,
    /// EventManager or ConnectionManager at the moment of the call.
    /// </summary>
    public class ActionService : IActionService
    {
        #region Constructors

        public ActionService()
        {

        }
        #endregion

        #region Properties
        /// <summary>
        /// A fixed display name; it does not depend on any state.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return "Action Service";
            }
        }
        #endregion

        #region Methods
        public bool AddConnection(Connection connection, bool refresh, bool prompt)
        {
            return ActionManager.AddConnection(connection, refresh, prompt);
        }

        /// <summary>
        /// Only the parent, the connection and the refresh flag are passed on; engine is not
        /// forwarded.
        /// </summary>
        public bool AddSubConnection(Connection parent, Connection connection, bool refresh, ConnectionEngine engine = null)
        {
            return ActionManager.AddSubConnection(parent, connection, refresh);
        }

        public Connection BrowseCredentials(Connection[] connections = null)
        {
            return ActionManager.BrowseCredentials(connections);
        }

        public void BrowseHelpTypingMacro()
        {
            ActionManager.BrowseHelpTypingMacro();
        }

        /// <summary>
        /// Only the connection is passed on, as in the other CanCopy checks below, except
        /// CanCopyOTP.
        /// </summary>
        public bool CanCopyDomain(Connection currentConnection, ConnectionEngine engine)
        {
            return ActionManager.CanCopyDomain(currentConnection);
        }

        public bool CanCopyHostName(Connection currentConnection)
        {
            return ActionManager.CanCopyHostName(currentConnection);
        }

        public bool CanCopyPassword(Connection currentConnection, ConnectionEngine engine)
        {
            return ActionManager.CanCopyPassword(currentConnection);
        }

        public bool CanCopySerial(Connection currentConnection, ConnectionEngine engine)
        {
            return ActionManager.CanCopySerial(currentConnection);
        }

        public bool CanCopyUserName(Connection currentConnection, ConnectionEngine engine)
        {
            return ActionManager.CanCopyUserName(currentConnection);
        }

        public bool CanEdit(Connection connection, ConnectionEngine engine)
        {
            return ActionManager.CanEdit(connection);
        }

        /// <summary>
        /// Only the connection reaches ActionManager; engine and checkSupportCopyCredentials are
        /// not passed on.
        /// </summary>
        public bool CanViewPassword(Connection currentConnection, ConnectionEngine engine, bool checkSupportCopyCredentials = true)
        {
            return ActionManager.CanViewPassword(currentConnection);
        }

        public bool ChangeMasterKey()
        {
            return ActionManager.ChangeMasterKey();
        }

        /// <summary>
        /// Forwards the connection and the isAutomaticCheckIn flag, without engine.
        /// </summary>
        public void CheckIn(Connection connection, bool isAutomaticCheckIn, ConnectionEngine engine = null)
        {
            ActionManager.CheckIn(connection, isAutomaticCheckIn);
        }

        public void CheckInAutomaticallyOnClose(Connection connection)
        {
            ActionManager.CheckInAutomaticallyOnClose(connection);
        }

        public void CheckOut(Connection connection, ConnectionEngine engine)
        {
            ActionManager.CheckOut(connection);
        }

        public void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource)
        {
            ActionManager.ClearOfflineCache(baseConnectionDataSource);
        }

        public void CreateRDMOAccount()
        {
            ActionManager.CreateRDMOAccount();
        }

        public void DeleteOnlineDriveFile(BaseConnectionDataSource baseConnectionDataSource)
        {
            ActionManager.DeleteOnlineDriveFile(baseConnectionDataSource);
        }

        public void DiagnoseOfflineCache(BaseConnectionDataSource baseConnectionDataSource)
        {
            ActionManager.DiagnoseOfflineCache(baseConnectionDataSource);
        }

        public System.Windows.Forms.DialogResult ShowConnectionEditor(Connection connection, bool isNew = false, bool showSidebar = true, ConnectionEditMode connectionEditmode = ConnectionEditMode.Normal)
        {
            // Packs the four arguments into a new ConnectionEditorParameters object and returns
            // the dialog result ActionManager gives back.
            return ActionManager.ShowConnectionEditor(new ConnectionEditorParameters() { Connection = connection, IsNew = isNew, ShowSidebar = showSidebar, ConnectionEditMode = connectionEditmode });
        }

        /// <summary>
        /// With editParameter left at null, null is what ActionManager receives.
        /// </summary>
        public bool EditConnection(Connection connection, object editParameter = null)
        {
            return ActionManager.EditConnection(connection, editParameter);
        }

        /// <summary>
        /// Neither the personal credential nor the private key editor passes on engine; each calls
        /// a method with no arguments.
        /// </summary>
        public void EditMyPersonalCredentials(ConnectionEngine engine)
        {
            ActionManager.EditMyPersonalCredentials();
        }

        public void EditMyPersonalPrivateKey(ConnectionEngine engine)
        {
            ActionManager.EditMyPersonalPrivateKey();
        }

        public void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null)
        {
            ActionManager.ExecuteEntry(currentConnection, openConnectionMode, parameter);
        }

        public void ExecuteMacroScript(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode)
        {
            ActionManager.ExecuteMacroScript(currentConnection, sessionTool, mode);
        }

        /// <summary>
        /// Three checks run in order before the macro is sent: a null connection, a failed status
        /// check, and an empty macro. Any one of them makes the call return with nothing done.
        /// </summary>
        public void ExecuteTypingMacro(Connection currentConnection, ExecuteMacroScriptMode mode, ConnectionEngine engine = null)
        {
            if (currentConnection == null)
            {
                return;
            }

            // The status check comes before the macro text is read, so a connection with no macro
            // still goes through ProcessStatus and may show its UI.
            if (!ConnectionStatusUIManager.ProcessStatus(currentConnection, true))
            {
                return;
            }

            // Don't execute if empty
            if (String.IsNullOrEmpty(currentConnection.Events.AfterConnectionTypingMacro))
            {
                return;
            }

            // Reached only for a non-null macro with at least one character; a macro of only
            // spaces passes IsNullOrEmpty and is executed.
            EventManager.ExecuteTypingMacro(currentConnection);
        }

        public void ForgotRDMOPassword()
        {
            ActionManager.ForgotRDMOPassword();
        }

        public void ManageLicenses(bool licensesOnly = false, string licenseID = null)
        {
            ActionManager.ManageLicenses(licensesOnly, licenseID);
        }

        /// <summary>
        /// Wraps the mode in a new OpenConnectionParameter, so it ends in the same ActionManager
        /// call as the overload that takes a parameter object.
        /// </summary>
        public ConnectionResult OpenConnection(Connection currentConnection, OpenConnectionMode openConnectionMode)
        {
            return ActionManager.OpenConnection(currentConnection, new OpenConnectionParameter(openConnectionMode));
        }

        /// <summary>
        /// Forwards the whole array with one mode and the source.
        /// </summary>
        public ConnectionResult OpenConnections(Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source)
        {
            return ActionManager.OpenConnections(currentConnections, openConnectionMode, source);
        }

        public void ParentConnections(Connection parent, Connection[] connections, bool useParentCredentials, bool useInheritedVPN)
        {
            ActionManager.ParentConnections(parent, connections, useParentCredentials, useInheritedVPN);
        }

        public void Reconnect(Connection connection)
        {
            ActionManager.Reconnect(connection);
        }

        public void RefreshAzureToken()
        {
            ActionManager.RefreshAzureToken();
        }

        /// <summary>
        /// Unlike most methods here, all six arguments are forwarded, including engine and mode.
        /// </summary>
        public void RefreshConnections(bool resetCache = false, bool resetUserInfo = false, bool goonline = true, bool changingRepository = false, ConnectionEngine engine = null, RefreshConnectionsMode mode = RefreshConnectionsMode.None)
        {
            ActionManager.RefreshConnections(resetCache, resetUserInfo, goonline, changingRepository, engine, mode);
        }

        public void RefreshDashboard()
        {
            ActionManager.RefreshDashboard();
        }

        public void RegisterVersion()
        {
            ActionManager.RegisterVersion();
        }

        /// <summary>
        /// The treeList argument is not forwarded; the rename is passed to ActionManager by old
        /// name, new name and ignoreID.
        /// </summary>
        public void RenameGroup(ITreeList treeList, string oldValue, string newValue, Guid ignoreID)
        {
            ActionManager.RenameGroup(oldValue, newValue, ignoreID);
        }

        /// <summary>
        /// Only the connection is forwarded; openConnectionParameters is not passed on.
        /// </summary>
        public void ResolvePasswords(Connection connectionToResolve, OpenConnectionParameter openConnectionParameters = null)
        {
            ActionManager.ResolvePasswords(connectionToResolve);
        }

        public string ResolveSensitiveOrPassword(string value)
        {
            return ActionManager.ResolveSensitiveOrPassword(value);
        }

        public void ResolveSensitivesAndPasswords(Connection connectionToResolve)
        {
            ActionManager.ResolveSensitivesAndPasswords(connectionToResolve);
        }

        public void ResolveSensitivesAndPasswords(Connection[] connections)
        {
            ActionManager.ResolveSensitivesAndPasswords(connections);
        }

        /// <summary>
        /// This overload resolves the value in the context of connectionToResolve, while the
        /// one-argument overload above takes only the value.
        /// </summary>
        public string ResolveSensitiveOrPassword(Connection connectionToResolve, string value)
        {
            return ActionManager.ResolveSensitiveOrPassword(connectionToResolve, value);
        }

        public bool SelectConnection(string connectionId)
        {
            return ActionManager.SelectConnection(connectionId);
        }

        public void SelectDataSource(Guid dataSourceId)
        {
            ActionManager.SelectDataSource(dataSourceId);
        }

        public void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            ActionManager.ShowLogFile(text, fileName, scrollToEnd, canClear);
        }

        public void ShowTrpPlayer(string fileName = null)
        {
            ActionManager.ShowTrpPlayer(fileName);
        }

        public Connection[] UnParentSubConnections(Connection[] connections)
        {
            return ActionManager.UnParentSubConnections(connections);
        }

        public bool ViewBackupSubscription()
        {
            return ActionManager.ViewBackupSubscription();
        }

        public void ViewPassword(Connection currentConnection, ConnectionEngine engine)
        {
            ActionManager.ViewPassword(currentConnection);
        }
        /// <summary>
        /// Returns whatever repository ActionManager hands back for the entity passed in.
        /// </summary>
        public RepositoryEntity SelectRepository(RepositoryEntity entity)
        {
            return ActionManager.SelectRepository(entity);
        }

        public bool SwitchConnectionRepository(Connection currentConnection)
        {
            return ActionManager.SwitchConnectionRepository(currentConnection);
        }

        /// <summary>
        /// One of the few checks that passes engine through to ActionManager.
        /// </summary>
        public bool CanCopyOTP(Connection currentConnection, ConnectionEngine engine)
        {
            return ActionManager.CanCopyOTP(currentConnection, engine);
        }

        public bool CanUseCustomSensitiveFields(Connection connection)
        {
            return ActionManager.CanUseCustomSensitiveFields(connection);
        }

        /// <summary>
        /// Forwards both the connection and engine, unlike CheckIn above.
        /// </summary>
        public void CheckInAutomatically(Connection connection, ConnectionEngine engine = null)
        {
            ActionManager.CheckInAutomatically(connection, engine);
        }

        public void CollapseAllInCurrentTreeView()
        {
            ActionManager.CollapseAllInCurrentTreeView();
        }

        public Connection DoRefreshBeforeCopyFromEntry(IConnectionSource source, Connection connection)
        {
            return ActionManager.DoRefreshBeforeCopyFromEntry(source, connection);
        }

        public void DoSyncAllVaults(ConnectionEngine engine, VaultSyncMode mode)
        {
            ActionManager.DoSyncAllVaults(engine, mode);
        }

        /// <summary>
        /// Both engine arguments are not forwarded; the result is the same as EditConnection with
        /// just the connection.
        /// </summary>
        public bool EditConnection(Connection connection, ConnectionEngine engine, ConnectionEngine currentUIEngine)
        {
            return ActionManager.EditConnection(connection);
        }

        public bool EditConnection(IConnectionSource source)
        {
            // With a null source the null-conditional gives null, and ActionManager.EditConnection
            // receives a null connection.
            return ActionManager.EditConnection(source?.CurrentConnection);
        }

        public void EditDataSourceMFA(BaseConnectionDataSource dataSource)
        {
            ActionManager.EditDataSourceMFA(dataSource);
        }

        /// <summary>
        /// Neither engine nor dataSourceSettingsOpenedSection is forwarded, so the section argument
        /// has no effect on what opens.
        /// </summary>
        public void EditDataSourceSettings(ConnectionEngine engine, DataSourceSettingsSections dataSourceSettingsOpenedSection = DataSourceSettingsSections.None)
        {
            ActionManager.EditDataSourceSettings();
        }

        public void EditMyPrivilegedCredentials(ConnectionEngine engine)
        {
            // Calls ActionManager.EditMyPrivilegedAccount, a method with a different name from
            // this interface member.
            ActionManager.EditMyPrivilegedAccount();
        }

        public void ExecuteActions()
        {
            ActionManager.ExecuteActions();
        }

        /// <summary>
        /// All five arguments are forwarded, including both optional flags.
        /// </summary>
        public void ExecuteMacroScriptTool(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false)
        {
            ActionManager.ExecuteMacroScriptTool(currentConnection, sessionTool, mode, waitForExit, disableAutomaticallyOpenTargetConnection);
        }

        public OpenConnectionMode GetDefaultOpenConnectionMode(Connection currentConnection)
        {
            return ActionManager.GetDefaultOpenConnectionMode(currentConnection);
        }

        public ConnectionResult OpenConnection(Connection currentConnection, OpenConnectionParameter openConnectionParameter)
        {
            return ActionManager.OpenConnection(currentConnection, openConnectionParameter);
        }

        public void OpenDocumentation(Connection connection)
        {
            ActionManager.OpenDocumentation(connection);
        }

        /// <summary>
        /// Hands the delegate to ActionManager; this service does not run it itself.
        /// </summary>
        public void Push(Action action)
        {
            ActionManager.Push(action);
        }

        public void RefreshTemplates()
        {
            ActionManager.RefreshTemplates();
        }

        /// <summary>
        /// A call such as ResolvePassword("x") binds to the one-parameter overload below, because
        /// C# prefers the candidate with no omitted optional arguments. Both overloads end in the
        /// same ActionManager call.
        /// </summary>
        public string ResolvePassword(string value, ConnectionEngine engine = null)
        {
            return ActionManager.ResolvePassword(value);
        }

        public string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return ActionManager.ResolvePasswordHistory(connection, passwordHistory);
        }

        public void ResolvePasswords(Connection connectionToResolve, AttachmentItem attachment)
        {
            ActionManager.ResolvePasswords(connectionToResolve, attachment);
        }

        public string ResolvePassword(string value)
        {
            return ActionManager.ResolvePassword(value);
        }

        public string ResolveSensitive(string value)
        {
            return ActionManager.ResolveSensitive(value);
        }

        public string ResolveSensitiveOrPassword(string value, bool isSensitive)
        {
            return ActionManager.ResolveSensitiveOrPassword(value, isSensitive);
        }

        /// <summary>
        /// Like ResolvePassword, ResolveSensitive("x") picks the overload without engine; both
        /// forward only the value.
        /// </summary>
        public string ResolveSensitive(string value, ConnectionEngine engine = null)
        {
            return ActionManager.ResolveSensitive(value);
        }

        public string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory)
        {
            return ActionManager.ResolveSensitiveHistory(connection, passwordHistory);
        }

        /// <summary>
        /// ResolveSensitiveOrPassword(value, true) binds to the two-parameter overload above; this
        /// one adds an unused engine slot and forwards the same two values.
        /// </summary>
        public string ResolveSensitiveOrPassword(string value, bool isSensitive, ConnectionEngine engine = null)
        {
            return ActionManager.ResolveSensitiveOrPassword(value, isSensitive);
        }

        public string ResolveSensitiveOrPasswordFromType(string value)
        {
            return ActionManager.ResolveSensitiveOrPasswordFromType(value);
        }

        public void ResolveSensitives(Connection connectionToResolve)
        {
            ActionManager.ResolveSensitives(connectionToResolve);
        }

        public ConnectionResult ShowUnableToExecute(Connection connection)
        {
            // Wraps the single connection in a one-element array, because
            // ActionManager.ShowUnableToExecute takes an array.
            return ActionManager.ShowUnableToExecute(new[] { connection });
        }

        public bool SupportEntrySecurityAnalyzer(ConnectionEngine engine)
        {
            return ActionManager.SupportEntrySecurityAnalyzer(engine);
        }

        /// <summary>
        /// Only the sub-connection is forwarded, and the array ActionManager returns is passed
        /// back.
        /// </summary>
        public Connection[] UnParentConnection(ConnectionEngine engine, Connection subConnection)
        {
            return ActionManager.UnParentConnection(subConnection);
        }

        public Connection[] UnParentSubConnections(ConnectionEngine engine, Connection[] connections)
        {
            // Same forwarding as the overload without engine.
            return ActionManager.UnParentSubConnections(connections);
        }

        public bool ViewBackupConfiguration()
        {
            // Passes whatever data source ConnectionManager holds at the time of the call.
            return ActionManager.ViewBackupConfiguration(ConnectionManager.DataSource);
        }
        #endregion
    }

    #endregion
}
