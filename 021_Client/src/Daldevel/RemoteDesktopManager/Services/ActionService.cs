using System;
using System.Windows.Forms;
using Client;
using Client.RPC;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data.Sensitives;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Repository;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Stateless facade: each member hands its arguments to a static manager, mostly ActionManager,
    /// and returns its answer unchanged. Nothing here catches exceptions, so a manager's exception
    /// reaches the caller as thrown. The class holds no fields, so one instance can serve any
    /// number of engines.
    /// </summary>
    public class ActionService : IActionService
    {
        /// <summary>
        /// A fixed literal, not taken from the type name, so renaming the class leaves this value
        /// as it is.
        /// </summary>
        public string ServiceName => "ActionService";
        public bool SupportEntrySecurityAnalyzer(ConnectionEngine engine)
        {
            return ActionManager.SupportEntrySecurityAnalyzer(engine);
        }

        /// <summary>
        /// Unlike the other wrappers, this one reads .Result from what ActionManager.AddConnection
        /// returns, and the caller only sees that bool.
        /// </summary>
        public bool AddConnection(ConnectionEngine engine, Connection connection, bool refresh, bool prompt)
        {
            return ActionManager.AddConnection(engine, connection, refresh, prompt).Result;
        }

        public bool AddSubConnection(ConnectionEngine engine, Connection parent, Connection connection, bool refresh)
        {
            return ActionManager.AddSubConnection(engine, parent, connection, refresh);
        }

        public Connection BrowseCredentials(ConnectionEngine engine, Connection[] connections = null, bool includeSealedCredentials = false)
        {
            return ActionManager.BrowseCredentials(engine, connections, includeSealedCredentials);
        }

        public void BrowseHelpTypingMacro()
        {
            ActionManager.BrowseHelpTypingMacro();
        }

        /// <summary>
        /// The public order is (connection, engine) with engine optional, but ActionManager takes
        /// (engine, connection). Keep this swap in every CanCopy wrapper. An omitted engine is
        /// forwarded as null.
        /// </summary>
        public bool CanCopyDomain(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopyDomain(engine, currentConnection);
        }

        /// <summary>
        /// This check takes no engine, so only the connection reaches the manager.
        /// </summary>
        public bool CanCopyHostName(Connection currentConnection)
        {
            return ActionManager.CanCopyHostName(currentConnection);
        }

        public bool CanCopyOTP(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopyOTP(engine, currentConnection);
        }

        public bool CanCopyPassword(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopyPassword(engine, currentConnection);
        }

        public bool CanCopySerial(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopySerial(engine, currentConnection);
        }

        public bool CanCopyUserName(Connection currentConnection, ConnectionEngine engine = null)
        {
            return ActionManager.CanCopyUserName(engine, currentConnection);
        }

        public bool CanEdit(ConnectionEngine engine, Connection connection)
        {
            return ActionManager.CanEdit(engine, connection);
        }

        public bool CanUseCustomSensitiveFields(ConnectionEngine engine, Connection connection)
        {
            return ActionManager.CanUseCustomSensitiveFields(engine, connection);
        }

        public bool CanViewPassword(ConnectionEngine engine, Connection currentConnection, bool checkSupportCopyCredentials = true)
        {
            return ActionManager.CanViewPassword(engine, currentConnection, checkSupportCopyCredentials);
        }

        public bool ChangeMasterKey(ConnectionEngine engine)
        {
            return ActionManager.ChangeMasterKey(engine);
        }

        /// <summary>
        /// An omitted userIDs is forwarded as null, not as an empty array.
        /// </summary>
        public void CheckIn(ConnectionEngine engine, Connection connection, bool isAutomaticCheckIn, Guid[] userIDs = null)
        {
            ActionManager.CheckIn(engine, connection, isAutomaticCheckIn, userIDs);
        }

        public void CheckInAutomatically(ConnectionEngine engine, Connection connection, ConnectionWatcher connectionWatcherClosed = null)
        {
            ActionManager.CheckInAutomatically(engine, connection, connectionWatcherClosed);
        }

        public void CheckOut(ConnectionEngine engine, Connection connection)
        {
            ActionManager.CheckOut(engine, connection);
        }

        public void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource)
        {
            ActionManager.ClearOfflineCache(baseConnectionDataSource);
        }

        public void CollapseAllInCurrentTreeView()
        {
            ActionManager.CollapseAllInCurrentTreeView();
        }

        /// <summary>
        /// Every tracking value is optional and goes on as null when left out.
        /// </summary>
        public void CreateRDMOAccount(string campaign = null, string trackingCode = null, string utmId = null, string memberStatus = null)
        {
            ActionManager.CreateRDMOAccount(campaign, trackingCode, utmId, memberStatus);
        }

        public void DeleteOnlineDriveFile(BaseConnectionDataSource baseConnectionDataSource)
        {
            ActionManager.DeleteOnlineDriveFile(baseConnectionDataSource);
        }

        public Connection DoRefreshBeforeCopyFromEntry(ConnectionEngine engine, IConnectionSource source, Connection connection)
        {
            return ActionManager.DoRefreshBeforeCopyFromEntry(engine, source, connection);
        }

        /// <summary>
        /// This goes to OfflineManager, while ClearOfflineCache above uses ActionManager. Both
        /// receive the same data source.
        /// </summary>
        public void DiagnoseOfflineCache(BaseConnectionDataSource baseConnectionDataSource)
        {
            OfflineManager.DiagnoseOfflineCache(baseConnectionDataSource);
        }

        /// <summary>
        /// Packs the editor options into one ConnectionEditorParameters, because
        /// ActionManager.ShowConnectionEditor takes the engine plus that object rather than
        /// separate flags. With the defaults it opens an existing entry with the sidebar shown and
        /// ConnectionEditMode.None.
        /// </summary>
        public DialogResult ShowConnectionEditor(ConnectionEngine engine, Connection connection, bool isNew = false, bool showSidebar = true,
            ConnectionEditMode connectionEditmode = ConnectionEditMode.None)
        {
            var parameters = new ConnectionEditorParameters()
            {
                Connection = connection,
                IsNew = isNew,
                ShowSidebar = showSidebar,
                ConnectionEditMode = connectionEditmode
            };

            return ActionManager.ShowConnectionEditor(engine, parameters);
        }

        public bool EditConnection(Connection connection, object editParameter = null)
        {
            return false;
        }

        public bool EditConnection(ConnectionEngine engine, Connection connection, object editParameter = null)
        {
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

        /// <summary>
        /// The default is the enum's zero value. The call goes to
        /// ActionManager.DataSourceSystemSettings, whose name differs from this member's.
        /// </summary>
        public void EditDataSourceSettings(ConnectionEngine engine, DataSourceSettingsSections dataSourceSettingsOpenedSection = default(DataSourceSettingsSections))
        {
            ActionManager.DataSourceSystemSettings(engine, dataSourceSettingsOpenedSection);
        }

        /// <summary>
        /// This goes through TemplateManager instead of ActionManager, unlike
        /// EditMyPersonalPrivateKey below.
        /// </summary>
        public void EditMyPersonalCredentials(ConnectionEngine engine)
        {
            TemplateManager.EditMyPersonalCredentials(engine);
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
            ActionManager.ExecuteEntry(engine, currentConnection, openConnectionMode, parameter);
        }

        public void ExecuteMacroScriptTool(ConnectionEngine engine, Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode,
            bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false)
        {
            ActionManager.ExecuteMacroScriptTool(engine, currentConnection, sessionTool, mode, waitForExit, disableAutomaticallyOpenTargetConnection);
        }

        public void ExecuteTypingMacro(ConnectionEngine engine, Connection currentConnection, ExecuteMacroScriptMode mode)
        {
            ActionManager.ExecuteTypingMacro(engine, currentConnection, mode);
        }

        public void ForgotRDMOPassword()
        {
            ActionManager.ForgotRDMOPassword();
        }

        public OpenConnectionMode GetDefaultOpenConnectionMode(Connection currentConnection)
        {
            return ActionManager.GetDefaultOpenConnectionMode(currentConnection);
        }

        public void ManageLicenses(ConnectionEngine engine, bool licensesOnly = false, string licenseID = null)
        {
            ActionManager.ManageLicenses(engine, licensesOnly, licenseID);
        }

        public ConnectionResult OpenConnection(ConnectionEngine engine, Connection currentConnection, OpenConnectionParameter openConnectionParameter)
        {
            return ActionManager.OpenConnection(engine, currentConnection, openConnectionParameter);
        }

        public ConnectionResult OpenConnections(ConnectionEngine engine, Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source)
        {
            return ActionManager.OpenConnections(engine, currentConnections, openConnectionMode, source);
        }

        public void OpenDocumentation(ConnectionEngine engine, Connection connection)
        {
            ActionManager.OpenDocumentation(engine, connection);
        }

        public void ParentConnections(ConnectionEngine engine, Connection parent, Connection[] connections, bool useParentCredentials, bool useInheritedVPN)
        {
            ActionManager.ParentConnections(engine, parent, connections, useParentCredentials, useInheritedVPN);
        }

        /// <summary>
        /// The delegate is passed on as is. When and on which thread it runs is decided by
        /// ActionManager.
        /// </summary>
        public void Push(Action action)
        {
            ActionManager.Push(action);
        }

        public void Reconnect(ConnectionEngine engine, Connection connection)
        {
            ActionManager.Reconnect(engine, connection);
        }

        /// <summary>
        /// Flags are forwarded in the order the manager declares them. goonline is the only one
        /// that defaults to true.
        /// </summary>
        public void RefreshConnections(ConnectionEngine engine, bool resetCache = false, bool resetUserInfo = false, bool goonline = true, bool changingRepository = false,
            RefreshConnectionsMode mode = RefreshConnectionsMode.None)
        {
            ActionManager.RefreshConnections(engine, resetCache, resetUserInfo, goonline, changingRepository, mode);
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

        public void RegisterVersion(ConnectionEngine engine)
        {
            ActionManager.RegisterVersion(engine);
        }

        public void RenameGroup(ConnectionEngine engine, ITreeList treeList, string oldValue, string newValue, Guid ignoreID)
        {
            ActionManager.RenameGroup(engine, oldValue, newValue, ignoreID);
        }

        public string ResolvePassword(ConnectionEngine engine, string value)
        {
            return ActionManager.ResolvePassword(engine, value);
        }

        public string ResolvePasswordHistory(ConnectionEngine engine, Connection connection, PasswordHistory passwordHistory)
        {
            return ActionManager.ResolvePasswordHistory(engine, connection, passwordHistory);
        }

        /// <summary>
        /// This overload forwards the open parameters, which may be null. The next one forwards an
        /// attachment instead.
        /// </summary>
        public void ResolvePasswords(ConnectionEngine engine, Connection connectionToResolve, OpenConnectionParameter openConnectionParameters = null)
        {
            ActionManager.ResolvePasswords(engine, connectionToResolve, openConnectionParameters);
        }

        public void ResolvePasswords(ConnectionEngine engine, Connection connectionToResolve, AttachmentItem attachment)
        {
            ActionManager.ResolvePasswords(engine, connectionToResolve, attachment);
        }

        public string ResolveSensitive(ConnectionEngine engine, string value)
        {
            return ActionManager.ResolveSensitive(engine, value);
        }

        public string ResolveSensitiveOrPasswordFromType(ConnectionEngine engine, string value)
        {
            return ActionManager.ResolveSensitiveOrPasswordFromType(engine, value);
        }

        public string ResolveSensitiveHistory(ConnectionEngine engine, Connection connection, PasswordHistory passwordHistory)
        {
            return ActionManager.ResolveSensitiveHistory(engine, connection, passwordHistory);
        }

        public string ResolveSensitiveOrPassword(ConnectionEngine engine, string value)
        {
            return ActionManager.ResolveSensitiveOrPassword(engine, value);
        }

        public void ResolveSensitives(ConnectionEngine engine, Connection connectionToResolve)
        {
            ActionManager.ResolveSensitives(engine, connectionToResolve);
        }

        /// <summary>
        /// The array form and the single-entry form below go to separate ActionManager overloads.
        /// </summary>
        public void ResolveSensitivesAndPasswords(ConnectionEngine engine, Connection[] connections)
        {
            ActionManager.ResolveSensitivesAndPasswords(engine, connections);
        }

        public void ResolveSensitivesAndPasswords(ConnectionEngine engine, Connection connectionToResolve)
        {
            ActionManager.ResolveSensitivesAndPasswords(engine, connectionToResolve);
        }

        public bool SelectConnection(ConnectionEngine engine, string connectionId)
        {
            return ActionManager.SelectConnection(engine, connectionId);
        }
        public void SelectDataSource(Guid dataSourceId)
        {
            ActionManager.SelectDataSource(dataSourceId);
        }

        /// <summary>
        /// Wraps the single entry in a one-element array, because ActionManager.ShowUnableToExecute
        /// takes an array. A null connection still gives an array of length 1 that holds null.
        /// </summary>
        public ConnectionResult ShowUnableToExecute(Connection connection)
        {
            return ActionManager.ShowUnableToExecute(new[] { connection });
        }

        public bool SwitchConnectionRepository(ConnectionEngine engine, Connection currentConnection)
        {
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

        /// <summary>
        /// Reads engine.DataSource before the call, so a null engine throws NullReferenceException
        /// here. The overload below takes the data source directly.
        /// </summary>
        public bool ViewBackupConfiguration(ConnectionEngine engine)
        {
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

        public void ViewPassword(ConnectionEngine engine, Connection currentConnection)
        {
            ActionManager.ViewPassword(engine, currentConnection);
        }

        public void ShowProfiler()
        {
            ActionManager.ShowProfiler();
        }

        public void ExportDataEntry(ConnectionEngine engine, ConnectionExportType type, Connection[] connections)
        {
            ActionManager.ExportDataEntry(engine, type, connections);
        }
    }
}
