/*
 * Provides the UI-side actions for choosing a repository, browsing backup history and restoring
 * from it, editing and transferring entries, detaching sub-connections from their parents, and
 * showing passwords or one-time codes. Most methods open a modal Gtk window, compare its Run
 * result with a ResponseType value, and then refresh the main form or a connection source.
 * Password viewing runs in a fixed order: an optional refresh, the permission and comment prompts,
 * status processing, credential resolution, the display window, and then an automatic check-in.
 * Batch editing wraps all saves in one BeginBatch/EndBatch pair on the active data source and
 * relinks legacy children under their parents before saving clones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.PlatformHandlers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Connectors.MicrosoftRemoteDesktop.Utils;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Handlers;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.HostAgent.ModuleProxies;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Manager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Proxies;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Source;
using Daldevel.RemoteDesktopManager.Source.Filters;
using Daldevel.RemoteDesktopManager.Utilities;
using Daldevel.RemoteDesktopManager.Visitor;
using Daldevel.RemoteDesktopManager.Web.Licensing;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Client.Windows;
using Client.Windows.Select;
using Client.Windows.Search;
using Client.Windows.ConnectionSettings;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Daldevel.RemoteDesktopManager.Managers;

public static partial class ActionManager
{
    /// <summary>
    /// Returns the repository picked in the modal window, or null when the window closes with any
    /// response other than Ok; the using declaration disposes the window on both paths.
    /// </summary>
    public static Business.Entities.RepositoryEntity SelectRepository(Business.Entities.RepositoryEntity current, Business.Entities.RepositoryEntity[] vaultData, bool showVaultAccessRequest = false, bool showFavorite = false, ConnectionEngine engine = null)
    {
        using var window = new SelectRepositoryWindow(engine, vaultData, current, showVaultAccessRequest, showFavorite);
        return window.Run() == (int)ResponseType.Ok ? window.Repository : null;
    }

    public static void ShowAdvancedSearch()
    {
        // UIManager holds at most one advanced search window, so a second request refocuses the
        // existing window instead of opening another.
        if (UIManager.AdvancedSearchWindow != null)
        {
            UIManager.AdvancedSearchWindow.GrabFocus();
        }
        else
        {
            UIManager.AdvancedSearchWindow = new AdvancedSearchWindow();
            UIManager.AdvancedSearchWindow.Show();
        }
    }

    public static void DoBackupMigration(BaseConnectionDataSource currentDataSource, BaseConnectionDataSource newDataSourceSettings)
    {
    }

    public static void ShowBackupHistory(BaseConnectionDataSource dataSource, BackupHistoryWindow.BackupHistoryMode mode = BackupHistoryWindow.BackupHistoryMode.Manage)
    {
        // When the data source cannot be made ready, the action ends silently.
        if (!BackupManager.EnsureDataSourceReady(dataSource))
        {
            return;
        }

        // With no backup configured, the user is sent to the configuration window and the check is
        // repeated afterward, so closing that window without configuring ends the action rather
        // than opening an empty history.
        if (!BackupManager.IsDataSourceConfigured(dataSource))
        {
            UIManager.ShowMessage(MsgResources.NoBackupNameConfigured);
            ViewBackupConfiguration(dataSource);

            if (!BackupManager.IsDataSourceConfigured(dataSource))
            {
                return;
            }
        }

        // The finally block disposes the history window on every exit path, including a non-Ok
        // response and Migrate mode, which selects nothing here.
        var frmSelect = new BackupHistoryWindow(dataSource.Engine, mode);
        frmSelect.LoadBackupHistory();
        BackupHistory backupHistory;

        try
        {
            if (frmSelect.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            if (mode == BackupHistoryWindow.BackupHistoryMode.Migrate)
            {
                return;
            }

            // Only the first selected history entry is passed on to the restore wizard.
            backupHistory = frmSelect.SelectedBackupHistory[0];
        }
        finally
        {
            frmSelect.Dispose();
        }

        if (backupHistory == null)
        {
            return;
        }

        using var frmRestoreWizard = new BackupRestoreWizardWindow(backupHistory);
        // The main view is refreshed only when the restore wizard finishes with Ok.
        if (frmRestoreWizard.Run() == (int)ResponseType.Ok)
        {
            UIManager.RefreshView();
        }
    }

    public static void ShowBackupRestoreWizard()
    {
        ActionManager.ShowBackupHistory(ConnectionManager.DataSource, BackupHistoryWindow.BackupHistoryMode.Restore);
    }

    public static DialogResult ShowConnectionEditor(ConnectionEditorParameters parameters)
    {
        using var frmEditor = ConnectionEditorManager.GetEditor(parameters);
        // Only an Accept response from the Gtk editor maps to DialogResult.OK, and every other
        // response maps to Cancel.
        return frmEditor.Run() == (int)ResponseType.Accept ? DialogResult.OK : DialogResult.Cancel;
    }

    public static void ShowQuickConnect()
    {
        using var frmQuickConnect = new QuickConnectWindow();
        frmQuickConnect.Run();
        // Control states are refreshed after the quick connect window closes, whatever its
        // response.
        UIManager.FrmMain.SetControlStates();
    }

    public static void ToggleRibbonMenu()
    {
        // Any style other than Ribbon becomes Ribbon, and Ribbon becomes Menu.
        OptionManager.Options.Style = OptionManager.Options.Style == WindowUIStyle.Ribbon ? WindowUIStyle.Menu : WindowUIStyle.Ribbon;
        UIManager.FrmMain.RefreshSectionVisibility();
    }

    public static void TransferToRepository(IConnectionSource source)
    {
        using var frmConfirm = new TransferToRepositoryWindow(false);
        frmConfirm.LoadConnectionList(source, EngineCurrencyManager.CurrentUIEngine.Connections);
        frmConfirm.Run();
    }

    public static bool TransferToRepository(Connection[] connectionsToCheck)
    {
        using var frmConfirm = new TransferToRepositoryWindow(true);
        frmConfirm.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Connections, connectionsToCheck);
        // Returns true only when the window's response code is 1.
        return frmConfirm.Run() == 1;
    }

    public static void UserGroupsManagement()
    {
        ShowSecurityManagement(new SecurityManagementOpenParameters(SecurityManagementOpenMode.Group));
    }

    public static void UsersManagement()
    {
        ShowSecurityManagement(new SecurityManagementOpenParameters(SecurityManagementOpenMode.User));
    }

    /// <summary>
    /// Collects the detached copies of all given connections, skipping null or empty results; for
    /// example, three inputs where one is neither a sub-connection nor a legacy child yield two
    /// copies.
    /// </summary>
    public static Connection[] UnParentSubConnections(ConnectionEngine engine, Connection[] connections)
    {
        List<Connection> children = new List<Connection>();

        foreach (Connection connection in connections)
        {
            Connection[] unParentResults = UnParentConnection(engine, connection);

            if (!ArrayUtils.IsNullOrEmpty(unParentResults))
            {
                children.AddRange(unParentResults);
            }
        }

        return children.ToArray();
    }

    public static Connection[] UnParentConnection(ConnectionEngine engine, Connection subConnection)
    {
        // Legacy children take their own path before any of the checks below.
        if (subConnection.IsChildLegacy)
        {
            return UnParentConnectionLegacy(engine, subConnection);
        }

        // Connections that are not sub-connections produce null, which UnParentSubConnections
        // skips.
        if (!subConnection.IsSubConnection)
        {
            return null;
        }

        if (engine == null)
        {
            engine = EngineCurrencyManager.CurrentUIEngine;
        }

        Connection parent = engine.FindParent(subConnection);
        
        // When the credential link equals this fixed identifier, the sub-connection takes the
        // parent's host user name, domain and password, and its link becomes the parent's
        // credential link or an empty string when the parent has none.
        if (!string.IsNullOrEmpty(subConnection.CredentialConnectionID) && subConnection.CredentialConnectionID == "E2CC9029-CA3A-4308-BA54-16D5029BC8ED")
        {
            subConnection.HostUserName = parent.HostUserName;
            subConnection.HostDomain = parent.HostDomain;
            subConnection.HostPassword = parent.HostPassword;

            subConnection.CredentialConnectionID = !string.IsNullOrEmpty(parent.CredentialConnectionID) ? parent.CredentialConnectionID : string.Empty;
        }

        // A snapshot is taken from the sub-connection here and reapplied to the rebuilt copy after
        // the round trip below.
        ConnectionSubData subConnectionData = new ConnectionSubData(subConnection);

        // Serializing, replacing parent variables in the serialized text and loading it back
        // yields a new Connection object that carries the substituted values.
        string serializedConnection = subConnection.SaveObjectToString();

        serializedConnection = VariableManager.ReplaceParentVariables(engine, serializedConnection, subConnection);

        Connection cleanChild = serializedConnection.LoadObjectFromString<Connection>(false);

        // A failed load is logged with both names and returns null, so UnParentSubConnections
        // drops this entry.
        if (cleanChild == null)
        {
            LogManager.LogSilentError("ActionManager UnParentConnection Parent=" + parent.GetNameExpanded() + " Sub=" + subConnection.GetNameExpanded(), true);
            return null;
        }

        subConnectionData.Restore(cleanChild);

        // A VPN set to take its settings from the parent receives a clone of the parent's VPN
        // instead of a reference to it.
        if (subConnection.VPN is { Mode: VPNMode.FromParent })
        {
            cleanChild.VPN = parent.VPN.Clone();
        }

        // Clearing ParentID turns the copy into a top-level entry; the result is always a
        // single-element array on this path.
        cleanChild.ParentID = null;

        return new Connection[] {cleanChild};
    }

    public static void VaultsManagement()
    {
        ShowSecurityManagement(new SecurityManagementOpenParameters(SecurityManagementOpenMode.Vault));
    }

    public static bool ViewBackupConfiguration(BaseConnectionDataSource dataSource)
    {
        using var form = new BackupConfigurationWindow(dataSource);
        form.Run();
        UIManager.FrmMain.SetControlStates();
        // The return value reports whether the backup manager is connected after the window
        // closes, not which response the window returned.
        return BackupManager.Current.IsConnected;
    }

    /// <summary>
    /// Returns false for null or empty input, and stops at the first entry whose own engine denies
    /// editing, showing the denial once; for example, with entries A and B where only B is denied,
    /// A passes and B triggers the message and the false result.
    /// </summary>
    public static bool ValidateBatchEdit(Connection[] connections)
    {
        if (ArrayUtils.IsNullOrEmpty(connections))
        {
            return false;
        }

        foreach (Connection connection in connections)
        {
            CanSaveResult canSave = EngineCurrencyManager.EngineOrDefault(connection).Security.CanEdit(connection);

            if (!canSave.Result)
            {
                UIManager.ShowAccessDenied(canSave);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Follows the same rules as ValidateBatchEdit but checks the right to edit entry information
    /// instead of the full edit right.
    /// </summary>
    public static bool ValidateBatchEditInformation(Connection[] connections)
    {
        if (ArrayUtils.IsNullOrEmpty(connections))
        {
            return false;
        }

        EngineCurrencyManager.EngineOrDefault(connections[0]);

        foreach (Connection connection in connections)
        {
            CanSaveResult canSave = EngineCurrencyManager.EngineOrDefault(connection).Security.CanEditInformation(connection);

            if (!canSave.Result)
            {
                UIManager.ShowAccessDenied(canSave);
                return false;
            }
        }

        return true;
    }

    public static void ViewConnections(ConnectionContent connectionContent, string svgName, string title)
    {
        // Searches the private vault engine when the private connection manager is current and the
        // data source engine otherwise, then lists the matches in the select-entry window with the
        // title given.
        UIManager.ShowSelectEntry(PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.FindConnections(connectionContent) : EngineCurrencyManager.DataSourceEngine.FindConnections(connectionContent), false, title);
    }

    public static void ViewPassword(Connection currentConnection, ConnectionEngine engine, bool refresh = true)
    {
        // The refresh can return null, and the check below then ends the action.
        if (refresh)
        {
            currentConnection = DoRefreshBeforeViewPassword(null, currentConnection);
        }

        if (currentConnection == null)
        {
            return;
        }

        // SSH key agent entries are opened as a connection instead of showing a password.
        if (currentConnection.ConnectionType == ConnectionType.SSHKeyAgent)
        {
            ExecuteEntry(currentConnection, OpenConnectionMode.Open);
        }
        else
        {
            ViewCredentialPassword(currentConnection, engine);
        }
    }

    public static void ViewContact(Connection currentConnection)
    {
        if (currentConnection.ConnectionType == ConnectionType.Contact)
        {
            DoEntryView(currentConnection, null);
            return;
        }

        using var frmOverview = new ConnectionViewContactWindow(currentConnection);
        frmOverview.Run();
    }

    public static void ViewCredentialPassword(Connection connection, ConnectionEngine engine)
    {
        if (connection == null)
        {
            return;
        }

        // Dynamic OTP credentials go to the OTP flow before the view-password permission check
        // below.
        if (connection.Credentials.CredentialType == CredentialResolverConnectionType.VPSDynamicOTP)
        {
            ViewOTPPassword(connection, engine);
            return;
        }

        if (!engine.Security.CanViewPassword(connection))
        {
            UIManager.ShowWarningMessage(string.Format(MsgResources.EnableViewThePassword, UIResources.lblAllowClipboardPassword));
            return;
        }

        OpenSessionComment openSessionComment;

        // Cancelling the comment prompt raises UserCancelConnectionException, which ends the
        // action without a message.
        try
        {
            openSessionComment = ConnectionManager.GetMessagePasswordViewed(connection);
        }
        catch (UserCancelConnectionException)
        {
            return;
        }

        if (!ConnectionStatusUIManager.ProcessStatus(connection))
        {
            return;
        }

        // Password-profile credentials count as viewable whatever the security result, and the
        // flag picks the credential resolve mode.
        bool canView = connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordProfile || engine.Security.CanViewPassword(connection);
        global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo;
        try
        {
            // Credential entries are resolved from a clone keyed by the entry's own ID, while
            // other types extract credentials from the connection itself.
            if (connection.ConnectionType == ConnectionType.CredentialEntry)
            {
                credentialInfo = CredentialTypeManager.GetCredentialResolved(connection.Clone(true, true),
                    connection.ID.ToString(),
                    CredentialRepositoryDestination.OpenConnectionParametersOverride,
                    credentialResolveMode: canView.ToCredentialResolveMode());
            }
            else
            {
                credentialInfo = ConnectionManager.ExtractCredentials(connection, true, canView.ToCredentialResolveMode());
            }
        }
        catch (UserCancelConnectionException)
        {
            return;
        }

        if (credentialInfo != null)
        {
            // The password window opens only when the resolved credentials allow both viewing and
            // insecure use; otherwise a generic message is shown.
            if (credentialInfo.CanViewPassword && credentialInfo.CanUseInsecure)
            {
                if (!connection.AllowPasswordVariable)
                {
                    // Lets not mess up the connection if may remain open and used by vault.
                    connection = connection.Copy();
                }

                OtpHelper.ResolveOTPVariables(connection, EngineCurrencyManager.EngineOrDefault(connection));
                using var frmViewPassword = new ViewPasswordWindow(connection, credentialInfo, openSessionComment);
                frmViewPassword.Run();

                // A view is recorded only when a non-empty password was resolved.
                if (!string.IsNullOrEmpty(credentialInfo.Password))
                {
                    DataEntryConnectionTypeManager.TouchViewPassword(engine, connection, openSessionComment, credentialInfo.Description);
                }
            }
            else
            {
                UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
            }
        }

        // An entry that was checked out automatically is checked back in once viewing ends,
        // including when no credentials were resolved.
        if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection))
        {
            CheckIn(connection);
        }
    }

    public static void ViewOTPPassword(Connection connection, ConnectionEngine engine)
    {
        if (connection == null)
        {
            return;
        }

        OpenSessionComment openSessionComment;

        try
        {
            // Unlike ViewCredentialPassword, the comment prompt runs before the permission check
            // here, so the user may be prompted and then refused.
            openSessionComment = ConnectionManager.GetMessagePasswordViewed(connection);
        }
        catch (UserCancelConnectionException)
        {
            return;
        }

        if (!CanCopyOTP(connection, engine))
        {
            UIManager.ShowWarningMessage(string.Format(MsgResources.UnableToResolveTheOTPMakeSureYouHaveTheXPermission, BusinessResources.SecurityRoleRight_Execute));
            return;
        }

        if (!ConnectionStatusUIManager.ProcessStatus(connection))
        {
            return;
        }

        using var frmViewPassword = new ViewOTPWindow(connection, openSessionComment);
        frmViewPassword.Run();

        if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection))
        {
            CheckIn(connection);
        }
    }

    public static void ViewPamDashboard()
    {
        EmbeddedViewManager.FocusPamDashboard(EngineCurrencyManager.CurrentUIEngine);
    }

    public static void ViewSharedConnectionLogs()
    {
        EmbeddedViewManager.FocusSharedConnectionLogs();
    }

    public static void ViewAdministrationLogs()
    {
        EmbeddedViewManager.FocusAdministrationLogs(EngineCurrencyManager.CurrentUIEngine);
    }

    public static void ViewConnectionHistory(Connection currentConnection, bool isRevertAllowed = true)
    {
        using var frm = new ConnectionViewHistoryWindow(currentConnection, isRevertAllowed);
        frm.Run();

        // Connections are reloaded only when the history window reports that a refresh is needed,
        // for example after a revert.
        if (frm.NeedRefresh)
        {
            RefreshConnections();
        }
    }

    public static void ViewDeletedSessions(ConnectionEngine engine)
    {
        using var frm = new ConnectionViewHistoryWindow(engine);
        // Deleted mode must be set before Run so that the window opens on deleted entries.
        frm.ViewDeletedMode = true;
        frm.Run();

        if (frm.NeedRefresh)
        {
            RefreshConnections();
        }
    }

    internal static Connection DoRefreshBeforeCopyFromEntry(IConnectionSource source, Connection connection)
    {
        // The policy forces a refresh regardless of the data source setting; with both the policy
        // and the setting off, the connection is returned unchanged.
        if (!PolicyManager.Policy.ForceRefreshBeforeCopyFromEntry)
        {
            if (!ConnectionManager.DataSource.Engine.DataSourceSettings.RefreshBeforeCopyFromEntry)
            {
                return connection;
            }
        }

        return DoRefreshConnection(source, connection);
    }

    public static void ShowKeyAgentManager()
    {
        UIManager.ShowKeyAgentManager();
    }

    private static void AddLoginWeb(IConnectionSource source)
    {
        // A default login-webpage template is prepared for the current source and then added.
        Connection connection = TemplateManager.CreateDefaultTypeTemplate(DataEntryConnectionType.LoginWebpage, null, false, string.Empty);

        PrepareAddConnection(source, connection);

        AddConnection(connection, true);
    }

    /// <summary>
    /// Refreshes the main view, then selects the new entry in a source chosen in this order:
    /// personal for a private engine, PAM when its vault is current, global for a global engine,
    /// and the all-connection tree otherwise.
    /// </summary>
    private static void AfterAddRefresh(Connection connection, ConnectionEngine engine = null)
    {
        UIManager.FrmMain.RefreshView();

        if (engine == null)
        {
            engine = EngineCurrencyManager.EngineOrDefault(connection);
        }

        // Offline engines reload the whole connection view before the selection below.
        if (engine.IsOffline)
        {
            UIManager.FrmMain.LoadAllConnectionView(true);
        }

        IConnectionSource source = UIManager.FrmMain.CurrentAllConnectionTree;

        if (engine.IsPrivate)
        {
            source = UIManager.FrmMain.PersonalConnectionSource;
        }
        else if (PamVaultManager.IsCurrent)
        {
            source = UIManager.FrmMain.PamConnectionSource;
        }
        else if (engine.IsGlobal)
        {
            source = UIManager.FrmMain.GlobalConnectionSource;
        }

        // Groups are selected by their group path and other entries by the connection itself.
        if (connection.ConnectionType == ConnectionType.Group)
        {
            source.SelectGroup(connection.Group);
        }
        else
        {
            source.SelectConnection(connection);
        }
    }

    private static void BatchEdit(Connection[] connections, Action<Connection> action, IConnectionSource source)
    {
        // Null connections or a null action end the call before any validation message.
        if (connections == null)
        {
            return;
        }

        if (action == null)
        {
            return;
        }

        if (!ValidateBatchEdit(connections))
        {
            return;
        }

        var dataSource = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.PrivateDataSource : ConnectionManager.DataSource;

        // The finally block ends the batch and hides the wait progress even when the action or a
        // save throws.
        dataSource.BeginBatch();

        try
        {
            foreach (Connection connection in connections)
            {
                action(connection);
            }

            // Connection requiring saving (or those in Legacy, so the selected "saved" may be different than provided.
            List<Connection> saved = new List<Connection>();

            // Only entries that are not legacy children are saved directly.
            foreach (Connection connection in connections)
            {
                if (!connection.IsChildLegacy)
                {
                    saved.Add(connection);
                }
            }

            // Fix legacy children
            foreach (Connection connection in connections)
            {
                // Legacy children are saved through their parent; a parent that was not selected
                // is added once, so two legacy children of the same unselected parent lead to one
                // save of that parent, because the second child finds it by ID.
                if (connection.IsChildLegacy)
                {
                    // If Legacy, adjust the current connection legacy children.
                    var parent = saved.Find(c => c.ID == connection.ParentLegacy.ID);

                    if (parent == null)
                    {
                        saved.Add(connection.ParentLegacy);
                        parent = connection.ParentLegacy;
                    }

                    // The child moves from the parent's legacy list into its regular children
                    // before the parent is saved.
                    parent.RemoveChildLegacy(connection);
                    parent.AddChild(connection);
                }
            }

            // Save all changes.
            int savedCount = saved.Count;
            int index = 0;

            // Clones are saved, not the objects that were passed in.
            saved = saved.Select(c => { c = c.Clone(true, true); return c; }).ToList();

            foreach (Connection connection in saved)
            {
                index++;
                // The wait progress is shown only when more than one entry is being saved.
                if (savedCount > 1)
                    UIManager.ShowWaitProgress(MsgResources.Saving + @"...");
                ConnectionManager.SaveConnection(dataSource, connection);
            }
        }
        finally
        {
            dataSource.EndBatch();
            UIManager.HideWaitProgress();
        }
        // The source refresh runs only when no exception escaped the batch.
        source.RefreshView();
    }

    private static void BatchEditConnectionOverride(OverrideMode overrideMode, IConnectionSource source)
    {
    }

    private static void CheckCollapseOnOpen(Connection currentConnection)
    {
    }

    private static void CheckMinimizeOnOpen(Connection currentConnection, OpenConnectionMode mode)
    {
    }

    private static Connection[] CheckOpenedConnections(bool checkOpenedConnection, OpenConnectionMode openConnectionMode, Connection[] currentConnections)
    {
        // Filtering is skipped when checking is off or when the open comes from a protocol
        // request; otherwise entries that are already open are dropped, so with three entries of
        // which one is open, two are returned.
        if (!checkOpenedConnection)
        {
            return currentConnections;
        }

        if (openConnectionMode == OpenConnectionMode.Protocol)
        {
            return currentConnections;
        }

        return currentConnections.Where(connection => !OpenedConnectionManager.IsOpened(connection)).ToArray();
    }

}
