using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using Daldevel.ModelGenerator;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Several members here take an optional ConnectionEngine that defaults to null. Others, such
    /// as CheckOut and CanEdit, require one.
    /// </summary>
    public partial interface IActionService : IService
    {
        /// <summary>
        /// Add a new root connection
        /// </summary>
        /// <param name="prompt">true to show a dialog to select a connection type</param>
        /// <returns>true if connection was added</returns>
        bool AddConnection(Connection connection, bool refresh, bool prompt);

        /// <summary>
        /// Add a new sub connection
        /// </summary>
        /// <returns>true if connection was added</returns>
        bool AddSubConnection(Connection parent, Connection connection, bool refresh, ConnectionEngine engine = null);

        Connection BrowseCredentials(Connection[] connections = null);

        void BrowseHelpTypingMacro();

        /// <summary>
        /// Unlike the other CanCopy checks, CanCopyHostName takes no engine, so its answer depends
        /// only on the entry.
        /// </summary>
        bool CanCopyDomain(Connection currentConnection, ConnectionEngine engine);

        bool CanCopyHostName(Connection currentConnection);

        bool CanCopyOTP(Connection currentConnection, ConnectionEngine engine);

        bool CanCopyPassword(Connection currentConnection, ConnectionEngine engine);

        bool CanCopySerial(Connection currentConnection, ConnectionEngine engine);

        bool CanCopyUserName(Connection currentConnection, ConnectionEngine engine);

        /// <summary>
        /// Can edit entry
        /// </summary>
        /// Examples :
        /// <![CDATA[
        /// if (RDM.Actions.CanEdit(connection) == true)
        /// {
        ///     RDM.Actions.EditConnection(newEntry);
        /// }
        /// ]]>
        bool CanEdit(Connection connection, ConnectionEngine engine);

        /// <summary>
        /// With the current UI engine's rights, as in the example above.
        /// </summary>
        bool CanEdit(Connection connection) => CanEdit(connection, EngineCurrencyManager.CurrentUIEngine);

        bool CanUseCustomSensitiveFields(Connection connection);

        /// <summary>
        /// checkSupportCopyCredentials defaults to true, so callers get that extra check unless
        /// they pass false.
        /// </summary>
        bool CanViewPassword(Connection currentConnection, ConnectionEngine engine, bool checkSupportCopyCredentials = true);

        bool ChangeMasterKey();

        /// <summary>
        /// isAutomaticCheckIn has no default and must always be stated. CheckInAutomatically is a
        /// separate member that takes only the entry and an optional engine.
        /// </summary>
        void CheckIn(Connection connection, bool isAutomaticCheckIn, ConnectionEngine engine = null);

        void CheckInAutomatically(Connection connection, ConnectionEngine engine = null);

        /// <summary>
        /// Unlike CheckIn, CheckOut has no default for engine, so callers must always pass one.
        /// </summary>
        void CheckOut(Connection connection, ConnectionEngine engine);

        void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource);

        void CollapseAllInCurrentTreeView();

        void CreateRDMOAccount();
        void DeleteOnlineDriveFile(BaseConnectionDataSource baseConnectionDataSource);

        Connection DoRefreshBeforeCopyFromEntry(IConnectionSource source, Connection connection);

        void DiagnoseOfflineCache(BaseConnectionDataSource baseConnectionDataSource);

        /// <summary>
        /// Edit an existing connection
        /// </summary>
        /// <param name="editParameter">usually null</param>
        /// <returns>true if the connection was modified</returns>
        bool EditConnection(Connection connection, object editParameter = null);

        /// <param name="engine">Data source to use to edit the connection</param>
        /// <param name="currentUIEngine">Current UI datasource. Use this one if you reload the data source other than the currently selected one.</param>
        bool EditConnection(Connection connection, ConnectionEngine engine, ConnectionEngine currentUIEngine);

        /// <summary>
        /// This overload takes an IConnectionSource instead of a Connection. The other two
        /// overloads differ in whether engines are passed.
        /// </summary>
        bool EditConnection(IConnectionSource source);

        void EditDataSourceMFA(BaseConnectionDataSource dataSource);

        /// <summary>
        /// Edit a datasource settings (database settings)
        /// </summary>
        void EditDataSourceSettings(ConnectionEngine engine, DataSourceSettingsSections dataSourceSettingsOpenedSection = DataSourceSettingsSections.Connections);

        void EditMyPersonalCredentials(ConnectionEngine engine);
        void EditMyPrivilegedCredentials(ConnectionEngine engine);

        void EditMyPersonalPrivateKey(ConnectionEngine engine);

        void ExecuteActions();

        void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null);

        /// <summary>
        /// waitForExit and disableAutomaticallyOpenTargetConnection both default to false.
        /// </summary>
        void ExecuteMacroScriptTool(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false);

        void ExecuteTypingMacro(Connection currentConnection, ExecuteMacroScriptMode mode, ConnectionEngine engine=null);

        OpenConnectionMode GetDefaultOpenConnectionMode(Connection currentConnection);

        void ManageLicenses(bool licensesOnly = false, string licenseID = null);

        ConnectionResult OpenConnection(Connection currentConnection, OpenConnectionParameter openConnectionParameter);

        /// <summary>
        /// With the default open parameters.
        /// </summary>
        ConnectionResult OpenConnection(Connection currentConnection) => OpenConnection(currentConnection, new OpenConnectionParameter());

        /// <summary>
        /// This returns a single ConnectionResult for the whole array. It takes an explicit mode
        /// and source, while OpenConnection takes one entry and an OpenConnectionParameter.
        /// </summary>
        ConnectionResult OpenConnections(Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source);

        void OpenDocumentation(Connection connection);

        /// <summary>
        /// Update the connections to use the same credentials or proxy.
        /// </summary>
        void ParentConnections(Connection parent, Connection[] connections, bool useParentCredentials, bool useInheritedVPN);

        void Push(Action action);

        void Reconnect(Connection connection);

        /// <summary>
        /// Every argument is optional. goonline defaults to true and the other flags default to
        /// false, so calling it with no arguments means an online refresh without resetting the
        /// cache or user info.
        /// </summary>
        void RefreshConnections(bool resetCache = false, bool resetUserInfo = false, bool goonline = true, bool changingRepository = false, ConnectionEngine engine = null, RefreshConnectionsMode mode = RefreshConnectionsMode.Normal);

        void RefreshDashboard();

        void RefreshTemplates();

        void RegisterVersion();

        string ResolvePassword(string value);
        string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory);

        /// <summary>
        /// The void overloads in this group return nothing. Any resolved value can only come back
        /// through the passed Connection or through other state.
        /// </summary>
        void ResolvePasswords(Connection connectionToResolve, OpenConnectionParameter openConnectionParameters = null);

        void ResolvePasswords(Connection connectionToResolve, AttachmentItem attachment);

        string ResolveSensitiveOrPassword(string value);

        string ResolveSensitiveOrPassword(string value, bool isSensitive);

        string ResolveSensitiveOrPasswordFromType(string value);

        string ResolveSensitive(string value);
        string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory);

        void ResolveSensitives(Connection connectionToResolve);

        /// <summary>
        /// This single-entry overload's parameter is named connections. The array overload below
        /// takes the plural form.
        /// </summary>
        void ResolveSensitivesAndPasswords(Connection connections);

        void ResolveSensitivesAndPasswords(Connection[] connections);

        /// <summary>
        /// Search the entries for the specified id and select the found connection in the treeview.
        /// </summary>
        /// <returns>true if found</returns>
        bool SelectConnection(string connectionId);

        /// <summary>
        /// SelectConnection looks up a string id and reports whether it was found. This one takes a
        /// Guid and returns nothing.
        /// </summary>
        void SelectDataSource(Guid dataSourceId);

        /// <summary>
        /// Show the connection editor for the specified connection
        /// </summary>
        DialogResult ShowConnectionEditor(Connection connection, bool isNew = false, bool showSidebar = true, ConnectionEditMode connectionEditmode= ConnectionEditMode.All);

        void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear);

        /// <summary>Opens the terminal playback player, on fileName when one is given.</summary>
        void ShowTrpPlayer(string fileName = null);

        /// <summary>
        /// Show unable to execute connection prompt
        /// </summary>
        /// <param name="connection">instance of connection</param>
        /// <returns>instance of connect result</returns>
        ConnectionResult ShowUnableToExecute(Connection connection);

        bool SupportEntrySecurityAnalyzer(ConnectionEngine engine);

        bool SwitchConnectionRepository(Connection currentConnection);

        void DoSyncAllVaults(ConnectionEngine engine, VaultSyncMode mode);

        /// <summary>
        /// A single sub-entry still yields an array of connections, just as the multi-entry variant
        /// below does.
        /// </summary>
        Connection[] UnParentConnection(ConnectionEngine engine, Connection subConnection);

        Connection[] UnParentSubConnections(ConnectionEngine engine, Connection[] connections);

        bool ViewBackupConfiguration();

        void ViewPassword(Connection currentConnection, ConnectionEngine engine);
    }
}
