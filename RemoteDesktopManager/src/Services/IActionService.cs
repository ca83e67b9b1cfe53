/*
 * Declares the contract for the program's connection actions without implementing any of them. It
 * covers adding, editing, opening and executing Connection entries, re-parenting them, checking
 * them in and out, resolving their stored passwords and sensitive values, and refreshing or
 * switching data sources. Many members take a ConnectionEngine that defaults to null, so callers
 * may leave it out; what null selects is left to the implementation. Paired Can* predicates sit
 * beside the actions they seem to gate, but nothing here forces a caller to check one before
 * acting.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Converters;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Helpers.Credentials;
using Daldevel.RemoteDesktopManager.Business.UI;
using Daldevel.RemoteDesktopManager.Common.Services;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Services;

/// <summary>
/// Extends IService, so any implementation must also meet that base contract.
/// </summary>
public interface IActionService : IService
{
    /// <summary>
    /// Unlike AddSubConnection, both flags are required here, and there is no engine parameter.
    /// </summary>
    bool AddConnection(Connection connection, bool refresh, bool prompt);
    bool AddSubConnection(Connection parent, Connection connection, bool refresh, ConnectionEngine engine = null);
    Connection BrowseCredentials(Connection[] connections = null);
    void BrowseHelpTypingMacro();

    /// <summary>
    /// Each predicate takes only the connection, or the connection and an engine, and returns a
    /// bool; CanCopyHostName alone takes no engine.
    /// </summary>
    bool CanCopyDomain(Connection currentConnection, ConnectionEngine engine);
    bool CanCopyHostName(Connection currentConnection);
    bool CanCopyOTP(Connection currentConnection, ConnectionEngine engine);
    bool CanCopyPassword(Connection currentConnection, ConnectionEngine engine);
    bool CanCopySerial(Connection currentConnection, ConnectionEngine engine);
    bool CanCopyUserName(Connection currentConnection, ConnectionEngine engine);
    bool CanEdit(Connection connection, ConnectionEngine engine);
    bool CanUseCustomSensitiveFields(Connection connection);
    /// <summary>
    /// The check flag defaults to true, so a caller must pass false explicitly to turn it off.
    /// </summary>
    bool CanViewPassword(Connection currentConnection, ConnectionEngine engine, bool checkSupportCopyCredentials = true);
        
    bool ChangeMasterKey();
    /// <summary>
    /// CheckInAutomatically has the same shape minus the isAutomaticCheckIn flag, which a caller of
    /// this overload must always supply.
    /// </summary>
    void CheckIn(Connection connection, bool isAutomaticCheckIn, ConnectionEngine engine = null);
    void CheckInAutomatically(Connection connection, ConnectionEngine engine = null);
    void CheckOut(Connection connection, ConnectionEngine engine);
    void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource);
    void CollapseAllInCurrentTreeView();
    void CreateRDMOAccount();
    void DeleteOnlineDriveFile(BaseConnectionDataSource baseConnectionDataSource);
    Connection DoRefreshBeforeCopyFromEntry(IConnectionSource source, Connection connection);
    void DiagnoseOfflineCache(BaseConnectionDataSource baseConnectionDataSource);

    /// <summary>
    /// A call with only a Connection-typed argument binds here, with editParameter null; the engine
    /// overload needs three arguments, and the third overload needs an IConnectionSource.
    /// </summary>
    bool EditConnection(Connection connection, object editParameter = null);
    bool EditConnection(Connection connection, ConnectionEngine engine, ConnectionEngine currentUIEngine);
    bool EditConnection(IConnectionSource source);

    void EditDataSourceMFA(BaseConnectionDataSource dataSource);
    void EditDataSourceSettings(ConnectionEngine engine, DataSourceSettingsSections dataSourceSettingsOpenedSection = DataSourceSettingsSections.None);

    void EditMyPersonalCredentials(ConnectionEngine engine);
    void EditMyPrivilegedCredentials(ConnectionEngine engine);
    void EditMyPersonalPrivateKey(ConnectionEngine engine);
    void ExecuteActions();
    /// <summary>
    /// When parameter is omitted, only the mode is given, so it is the one required option.
    /// </summary>
    void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null);
    void ExecuteMacroScriptTool(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false);
    void ExecuteTypingMacro(Connection currentConnection, ExecuteMacroScriptMode mode, ConnectionEngine engine = null);
    OpenConnectionMode GetDefaultOpenConnectionMode(Connection currentConnection);

    void ManageLicenses(bool licensesOnly = false, string licenseID = null);
    ConnectionResult OpenConnection(Connection currentConnection, OpenConnectionParameter openConnectionParameter);
    /// <summary>
    /// The whole array yields one ConnectionResult rather than one result per connection.
    /// </summary>
    ConnectionResult OpenConnections(Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source);
    void OpenDocumentation(Connection connection);

    void ParentConnections(Connection parent, Connection[] connections, bool useParentCredentials, bool useInheritedVPN);

    void Push(Action action);
    void Reconnect(Connection connection);
    /// <summary>
    /// All six parameters are optional, so callers can set just one by name; for example
    /// RefreshConnections(resetCache: true) keeps goonline true, the engine null and the mode
    /// Normal.
    /// </summary>
    void RefreshConnections(bool resetCache = false, bool resetUserInfo = false, bool goonline = true, bool changingRepository = false, ConnectionEngine engine = null, RefreshConnectionsMode mode = RefreshConnectionsMode.Normal);
    void RefreshDashboard();
    void RefreshTemplates();
    void RegisterVersion();

    string ResolvePassword(string value, ConnectionEngine engine = null);
    string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory);
    /// <summary>
    /// A call with only a connection binds to this overload, because the attachment overload has no
    /// default for its second parameter.
    /// </summary>
    void ResolvePasswords(Connection connectionToResolve, OpenConnectionParameter openConnectionParameters = null);
    void ResolvePasswords(Connection connectionToResolve, AttachmentItem attachment);

    /// <summary>
    /// Takes a caller-supplied isSensitive flag, while the FromType variant below takes only the
    /// value.
    /// </summary>
    string ResolveSensitiveOrPassword(string value, bool isSensitive, ConnectionEngine engine = null);
    string ResolveSensitiveOrPasswordFromType(string value);
    string ResolveSensitive(string value, ConnectionEngine engine = null);
    string ResolveSensitiveHistory(Connection connection, PasswordHistory passwordHistory);
    void ResolveSensitives(Connection connectionToResolve);

    /// <summary>
    /// Overloaded for a single connection and for an array, so callers holding several entries can
    /// pass them in one call.
    /// </summary>
    void ResolveSensitivesAndPasswords(Connection connections);
    void ResolveSensitivesAndPasswords(Connection[] connections);

    bool SelectConnection(string connectionId);
    void SelectDataSource(Guid dataSourceId);

    /// <summary>
    /// Returns the Windows Forms DialogResult, so callers see how the editor was closed.
    /// </summary>
    DialogResult ShowConnectionEditor(Connection connection, bool isNew = false, bool showSidebar = true, ConnectionEditMode connectionEditmode = ConnectionEditMode.Default);
    void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear);
    ConnectionResult ShowUnableToExecute(Connection connection);
    bool SupportEntrySecurityAnalyzer(ConnectionEngine engine);

    bool SwitchConnectionRepository(Connection currentConnection);

    void DoSyncAllVaults(ConnectionEngine engine, VaultSyncMode mode);
    /// <summary>
    /// Both unparent methods return a Connection array, even though this one takes a single
    /// sub-connection.
    /// </summary>
    Connection[] UnParentConnection(ConnectionEngine engine, Connection subConnection);
    Connection[] UnParentSubConnections(ConnectionEngine engine, Connection[] connections);

    bool ViewBackupConfiguration();
    void ViewPassword(Connection currentConnection, ConnectionEngine engine);
}
