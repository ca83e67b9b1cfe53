/*
 * Lets the user edit the root settings, a single entry, an entry's overrides and the data source
 * list, and runs typing macros and macro/script tools against a target entry. Root and entry
 * editing share one pattern: the object is serialized to a string before the editor opens and
 * again afterwards, and it is saved only when the two strings differ. That way an editor that
 * changes the object in place is still detected. Macro runs flow from ExecuteTypingMacro or
 * ExecuteMacroScriptTool into ExecuteMacroScript. It checks execute rights, resolves or opens the
 * target, prepares credentials, sets the execution mode and then hands the tool to a runner looked
 * up by type and subtype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.PluginFramework;
using Daldevel.RemoteDesktopManager.Standard;
using Daldevel.RemoteDesktopManager.Drawing;
using Daldevel.Protocols.Interfaces;
using Daldevel.RemoteDesktopManager.Plugins.RDM.Installer;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Business.Results;
using Desktop = Daldevel.RemoteDesktopManager.Forms.Desktop;
using Material = Daldevel.RemoteDesktopManager.Forms.Material;
using VerticalTabs = Daldevel.RemoteDesktopManager.Forms.VerticalTabs;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using System.Diagnostics;
using System.Threading.Tasks.Dataflow;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System.Security.Policy;
using Daldevel.RemoteDesktopManager.Business.Logs;
using Daldevel.RemoteDesktopManager.Business.Logs.Session;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.Java;
using Debug = System.Diagnostics.Debug;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.General;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.VaultMove;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.Rdp;
using Daldevel.RemoteDesktopManager.Business.Logs.Personal;
using Daldevel.RemoteDesktopManager.Business.Logs.Personal.Rdp;
using System.Threading.Tasks.Sources;
using Daldevel.RemoteDesktopManager.Business.Credentials;
using RemoteDesktopManager.AddOn;
using Daldevel.Utils;
using global::RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.Department;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.Folder;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.Connection;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.DataSource;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.MacroScript;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.MediaPlayer;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.User;
using Daldevel.RemoteDesktopManager.Business.Assistant;
using Daldevel.RemoteDesktopManager.Business.CredentialProviderSDK;
using Daldevel.RemoteDesktopManager.Business.Logs.Session.CredentialEntryLinked;
using Daldevel.RemoteDesktopManager.Business.Updater;
using global::Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.Helpers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Opens the editor on the current UI engine's root entry and saves it back only when its
        /// serialized form changed. Nothing happens when the global or private connection manager
        /// is current, or when the role lacks data-source edit rights.
        /// </summary>
        public static void EditRootSettings()
        {
            if (GlobalConnectionManager.IsCurrent)
                return;

            var engine = EngineCurrencyManager.CurrentUIEngine;

            if (!engine.Role.HasAccess(SecurityRoleDataSourceRight.Edit) || PrivateConnectionManager.IsCurrent)
                return;

            var rootCloned = engine.RootConnection;

            // The string comparison below only detects changes if the editor modifies this object
            // in place, so the before-snapshot must be taken before the editor is created.
            string oldRoot = SerializationManager.SaveObjectToString(rootCloned);

            using (var edit = ConnectionEditorManager.GetEditor(rootCloned, ConnectionEditMode.Connection,
                       ConnectionEditMethod.Edit, false))
            {
                // Any result other than -3 leaves without saving or refreshing.
                if (edit.Run() != -3)
                    return;

                string newRoot = SerializationManager.SaveObjectToString(rootCloned);

                // Identical strings mean no field changed, so saving, the view refresh and the
                // reselection are all skipped.
                if (oldRoot != newRoot)
                {
                    engine.SaveRoot(rootCloned);
                    UIManager.FrmMain.RefreshView(false);
                    UIManager.FrmMain.SelectConnection(rootCloned);
                }
            }
        }

        /// <summary>
        /// Edits one entry and returns true when the editor was confirmed. It returns false when
        /// the entry is null, not editable, denied, not found again by ID, or when the dialog is
        /// cancelled. An entry with a ParentLegacy is edited through its parent, with that child
        /// shown in Credential mode.
        /// </summary>
        public static bool EditConnection(Connection connection, object editParameter = null)
        {
            if (connection == null)
                return false;

            if (!EngineCurrencyManager.EngineOrDefault(connection).Security.EnableEdit(connection))
                return false;

            // Edit rights are evaluated on the caller's instance before the variable is replaced
            // by a clone.
            var canEditResult = EngineCurrencyManager.EngineOrDefault(connection).Security.CanEdit(connection);

            connection = connection.Clone();

            if (!canEditResult.Result)
            {
                UIManager.ShowAccessDenied(canEditResult);
                return false;
            }

            var hasRefreshed = false;

            // Any one of the user option, the policy or the data source setting is enough to
            // trigger a refresh.
            if (OptionManager.Options.RefreshBeforeEdit 
                || PolicyManager.Policy.ForceRefreshBeforeEditEntry 
                || ConnectionManager.DataSource.Engine.DataSourceSettings.RefreshBeforeEditEntry)
            {
                // Must refresh value for private session
                var refreshResult = ConnectionManager.RefreshConnections(connection, false);

                // From here on the method works on the refreshed entry returned by the refresh,
                // not on the clone.
                connection = refreshResult.Connection;

                // Remembered so that a cancelled edit can still reload the tree and show the
                // freshly loaded data.
                if (refreshResult.HasRefreshed)
                    hasRefreshed = true;
            }

            Connection extraEditorParameterConnection = null;

            var con = connection;

            if (con != null)
            {
                // For a child entry, the child is kept for later lookup and its parent becomes the
                // entry that is fetched and opened in the editor.
                if (con.ParentLegacy != null)
                {
                    extraEditorParameterConnection = con;
                    con = con.ParentLegacy;
                }
                
                // Refresh connection to use the right user name in Offline mode
                connection = EngineCurrencyManager.DataSourceEngine.FindConnection(con.ID);
            }
             
            // A null lookup result abandons the edit before any editor is shown.
            if (connection == null)
                return false;

            // Serialize the connection because the edit window modifies the object's reference.  This is the only way to compare the old/new object.
            var oldConnection = SerializationManager.SaveObjectToString(connection);

            // For a child, the editor gets the child with the kept ID from the re-fetched parent's
            // Children and runs in Credential mode. If no child has that ID, FirstOrDefault passes
            // null as the entry.
            var ret = ShowConnectionEditor(new ConnectionEditorParameters()
            {
                Connection =
                    extraEditorParameterConnection == null
                        ? connection
                        : connection.Children.FirstOrDefault(c => c.ID == extraEditorParameterConnection.ID),
                IsNew = false,
                ShowSidebar = true,
                ConnectionEditMode = extraEditorParameterConnection == null
                    ? ConnectionEditMode.Connection
                    : ConnectionEditMode.Credential
            });

            // No change applied
            if (ret != DialogResult.OK)
            {
                // The tree is reloaded after a cancel only when the refresh actually replaced
                // data.
                if (hasRefreshed)
                    UIManager.FrmMain.LoadAllConnectionView(true);

                return false;
            }

            var newConnection = SerializationManager.SaveObjectToString(connection);

            // Save connection if any field was changed during editing
            if (oldConnection != newConnection)
            {
                // The pre-edit state is rebuilt from the snapshot, so SaveConnection receives both
                // the old and new versions. The data source is taken from the edited entry itself.
                var oldCon = SerializationManager.LoadObjectFromString<Connection>(oldConnection, false);
                
                ConnectionManager.SaveConnection(DataSourceManager.FromConnection(connection), connection, oldCon, true);
            }

            // Runs after every confirmed edit, whether or not anything was saved.
            SELROVIAConnectionManager.Add(connection);
            
            return true;
        }
        
        public static bool EditConnection(Connection connection, ConnectionEngine engine, ConnectionEngine currentUIEngine)
        {
            return true;
        }

        /// <summary>
        /// Opens the override editor for the current selection: the root entry when the root is
        /// selected, otherwise the current entry or group. A virtual folder is first converted into
        /// a real one, which needs both add and edit rights. Without them an error is shown and
        /// nothing changes.
        /// </summary>
        public static void EditConnectionOverride(IConnectionSource source, OverrideMode overrideMode)
        {
            if (source == null)
                return;

            if (source.IsConnectionRootSelected)
            {
                ConnectionOverrideManager.EditConnectionOverride(RootConnectionManager.RootConnection, overrideMode);
                return;
            }

            var con = source.CurrentConnectionWithGroup;

            if (con == null)
                return;

            if (con.GroupDetails.IsVirtual)
            {
                var engine = EngineCurrencyManager.EngineOrDefault(con);

                if (!engine.Security.CanAdd(con).Result || !engine.Security.CanEdit(con).Result)
                {
                    UIManager.ShowErrorMessage(
                        MsgResources.TheAddAndEditRightsAreRequiredWhenEditingAVirtualFoldersSpecificSettings);
                    return;
                }

                ConvertVirtualFolder(con);
                // The view refresh follows the conversion and comes before the lookup below.
                UIManager.FrmMain.RefreshView(false);
            }

            // The lookup result serves only as an existence check. If the ID is not in the data
            // source engine, the override editor is not opened. The selected object, not the
            // looked-up one, is passed to the editor.
            var d = EngineCurrencyManager.DataSourceEngine.FindConnection(con.ID);

            if (d == null)
                return;

            ConnectionOverrideManager.EditConnectionOverride(con, overrideMode);
        }

        /// <summary>
        /// Shows the data source options window. On OK, it replaces the whole data source list with
        /// clones of the window's list and saves both option stores. It then switches the current
        /// data source if a different one was picked, and reloads entries for a modified secure
        /// internet text file source.
        /// </summary>
        public static void EditDataSource()
        {
            BaseConnectionDataSource dataSource = null;

            using (var form = new Client.Windows.DataSourceOptionsWindow())
            {
                if (form.Run() != (int)Gtk.ResponseType.Ok)
                    return;

                // Remove all current data sources
                foreach (var ds in OptionManager.OptionSensitive.DataSources)
                    ds?.Dispose();

                // The old list is cleared only after each item was disposed.
                OptionManager.OptionSensitive.DataSourceListClear();

                // Create new data sources based on saved ones
                foreach (var e in form.DataSources)
                {
                    // A dirty offline cache is cleared before cloning, so the clone carries the
                    // reset flag. If ClearCache fails, the flag stays set.
                    if (e.IsOfflineCacheDirty && OfflineManager.ClearCache(e))
                    {
                        e.IsOfflineCacheDirty = false;
                    }

                    // The clone, not the window's object, is stored and becomes dataSource when
                    // its ID matches the window's current data source.
                    var ds = e.Clone();
                    OptionManager.OptionSensitive.AddOrUpdateDataSource(ds);

                    if (form.CurrentDataSource != null && ds.ID == form.CurrentDataSource.ID)
                        dataSource = ds;
                }

                // Both stores are written because the data source list lives in the sensitive
                // options.
                OptionManager.SaveOptions(false);
                OptionManager.SaveOptionsSensitive();

                // True only when a source was matched and its ID differs from the active one. For
                // example, active A with selected B gives true, and selected A gives false.
                var isCurrentConnectionDataSourceChanged = (dataSource != null && (ConnectionManager.DataSource.ID != dataSource.ID));

                // The flag is raised only for the duration of the refresh. The finally block
                // clears it even if RefreshDataSources throws, and the actual switch happens
                // afterwards.
                DataSourceManager.DisableDataSourceChanged = isCurrentConnectionDataSourceChanged;

                try
                {
                    UIManager.FrmMain.RefreshDataSources();
                }
                finally
                {
                    DataSourceManager.DisableDataSourceChanged = false;
                }

                if (isCurrentConnectionDataSourceChanged)
                    ConnectionManager.DataSource = dataSource;

                if (ConnectionManager.IsReady)
                {
                    // The view and entries are reloaded only when the connection manager is ready
                    // and the selected source is a modified secure internet text file.
                    if (form.IsModifiedDataSourceSelected && form.CurrentDataSource?.DataSourceType == DataSourceType.SecureInternetTextFile)
                    {
                        UIManager.FrmMain.RefreshView(true);
                        RefreshConnections(false, false);
                    }
                }
            }
        }

        public static void EditDataSourceMFA(BaseConnectionDataSource dataSource)
        {
            TwoFactorManager.EditDataSourceMFA(dataSource);
        }

        public static void EditMyPersonalCredentials()
        {
            TemplateManager.EditMyPersonalCredentials();
        }

        public static void ExecuteMacroScriptTool(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false, ConnectionEngine engine = null)
        {
            ExecuteMacroScript(currentConnection, sessionTool, mode, waitForExit, disableAutomaticallyOpenTargetConnection);
        }

        /// <summary>
        /// Runs a typing macro for an entry. If the entry is itself a typing macro, a target is
        /// chosen and a copy of the macro is sent through ExecuteMacroScriptTool. The target is its
        /// parent, the given connection, or the embedded view's entry when the mode resolves to
        /// ExecuteInConnection. Otherwise the entry's after-connection typing macro event is run.
        /// </summary>
        public static void ExecuteTypingMacro(Connection currentConnection, ExecuteMacroScriptMode mode, ConnectionEngine engine, Connection connection = null)
        {
            if (currentConnection == null)
                return;

            // The target is opened first only when it is not already open and the given connection
            // asks for automatic opening. A null open result stops the macro.
            if (!OpenedConnectionManager.IsOpened(currentConnection)
                && connection?.Tools.AutomaticallyOpenTargetConnection == true)
            {
                var connectionResult = ConnectionManager.OpenConnection(currentConnection);

                if (connectionResult == null)
                    return;
            }

            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(currentConnection);

            if (currentConnection.ConnectionType == ConnectionType.TypingMacro)
            {
                // A parent entry takes precedence over any connection argument as the macro's
                // target.
                if (currentConnection.ParentLegacy != null)
                {
                    connection = currentConnection.ParentLegacy;
                }

                // A Default mode is resolved from the macro's own settings; for example,
                // ExecuteInPreviousWindow set to true gives ForceExecuteInDesktopWindow whatever
                // ExecutionMode is. The resolved value only picks the target here, and the
                // original mode is what gets passed on.
                var availableExecutionMode = mode;

                if (connection == null)
                {
                    // Replace with current connection in tab if needed
                    if (availableExecutionMode == ExecuteMacroScriptMode.Default)
                    {
                        if (currentConnection.Tools.ExecuteInPreviousWindow ||
                            currentConnection.Tools.ExecutionMode == ExecuteMacroScriptMode.ForceExecuteInDesktopWindow)
                        {
                            availableExecutionMode = ExecuteMacroScriptMode.ForceExecuteInDesktopWindow;
                        }
                        else if (currentConnection.Tools.ExecutionMode == ExecuteMacroScriptMode.ExecuteInConnection)
                        {
                            availableExecutionMode = ExecuteMacroScriptMode.ExecuteInConnection;
                        }

                    }

                    if (availableExecutionMode == ExecuteMacroScriptMode.ExecuteInConnection)
                    {
                        // Stays null when no embedded form or view is current.
                        connection = EmbeddedViewManager.CurrentEmbeddedForm?.EmbeddedView?.Connection;
                    }
                }

                ExecuteMacroScriptTool(connection, currentConnection.Copy(), mode, false, false, engine);

                return;
            }

            // Status processing can stop the run. An entry with neither macro text nor macro ID
            // also ends here, before the script mode is applied.
            if (!ConnectionStatusUIManager.ProcessStatus(currentConnection))
                return;

            if (string.IsNullOrEmpty(currentConnection.Events.AfterConnectionTypingMacro) && string.IsNullOrEmpty(currentConnection.Events.AfterConnectionTypingMacroID))
                return;

            SessionToolManager.ProcessExecuteScriptMode(mode, null, currentConnection);

            EventManager.ExecuteTypingMacro(currentConnection);

            Kernel.DataEntryConnectionTypeService.TouchExecuteTypingMacro(currentConnection, null);
        }

        /// <summary>
        /// Runs a macro/script tool against an optional target entry. The steps run in this order:
        /// target rights, tool rights, host selection, opening or reusing a session, preparation,
        /// credentials and execution mode, then the runner. Tools that are not typing macros and
        /// shortcut macros return at once.
        /// </summary>
        public static void ExecuteMacroScript(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false)
        {
            if (sessionTool == null || sessionTool.ConnectionType != ConnectionType.TypingMacro)
                return;

            if (sessionTool.IsShortcutMacro)
                return;
            
            // A target without execute right falls back to temporary access. Granted continues,
            // UnableToExecute shows a message and stops, a cancelled popup stops silently, and any
            // other result continues.
            if (currentConnection != null && !EngineCurrencyManager.EngineOrDefault(currentConnection).Role.CanExecute(currentConnection))
            {
                switch (TemporaryAccessManager.ValidateTemporaryAccess(currentConnection,
                            SecurityRoleRight.Execute, true, true, false))
                {
                    case TemporaryAccessResult.Granted:
                        break;
                    case TemporaryAccessResult.UnableToExecute:
                        ShowUnableToExecute(currentConnection);
                        return;
                    case TemporaryAccessResult.PopupCancel:
                        return;
                }
            }

            // The tool's own execute right is checked against the target's engine, with the same
            // three handled outcomes.
            if (!EngineCurrencyManager.EngineOrDefault(currentConnection).Role.CanExecute(sessionTool))
            {
                switch (TemporaryAccessManager.ValidateTemporaryAccess(sessionTool,
                            SecurityRoleRight.Execute, true, false, false))
                {
                    case TemporaryAccessResult.Granted:
                        break;
                    case TemporaryAccessResult.UnableToExecute:
                        ShowUnableToExecute(sessionTool);
                        return;
                    case TemporaryAccessResult.PopupCancel:
                        return;
                }
            }

            // With no target, a tool that needs a host asks the user to pick a VNC or Remote
            // Desktop entry from the data source engine. For batch-capable tools the visible
            // sessions are counted first, and a count of zero ends with a message.
            if (sessionTool.Tools.PromptForHost || sessionTool.Tools.AlwaysRequireHost)
            {
                if (currentConnection == null)
                {
                    if (sessionTool.Tools.AllowBatchExecute)
                    {
                        var connections = new List<Connection>();

                        foreach (var session in EngineCurrencyManager.CurrentUIEngine.Sessions)
                        {
                            if (SessionToolManager.IsSessionToolVisible(session, sessionTool))
                                connections.Add(session);
                        }

                        if (connections.Count == 0)
                        {
                            UIManager.ShowMessage(MsgResources.NoValidConnectionFound);
                            return;
                        }
                    }

                    currentConnection = UIManager.ShowSelectEntry(EngineCurrencyManager.DataSourceEngine.Sessions.Where(c => c.ConnectionType is ConnectionType.VNC or ConnectionType.RemoteDesktop).ToArray());
                }
            }

            // Stays true unless a live session supplied the target. It decides whether the target
            // is prepared below.
            var openConnection = true;

            if (!OpenedConnectionManager.IsOpened(currentConnection))
            {
                // Automatic opening is skipped for CodeExecuteFile tools. When opening succeeds,
                // the opened session's entry becomes the target.
                if (sessionTool.Tools.AutomaticallyOpenTargetConnection && sessionTool.Tools.ConnectionType != SessionToolConnectionType.CodeExecuteFile)
                {
                    var connection = ConnectionManager.OpenConnection(currentConnection);

                    if (connection != null)
                    {
                        currentConnection = connection.Connection;
                        openConnection = false;
                    }
                }
            }
            else if (currentConnection != null && currentConnection.DisplayMode == ConnectionDisplayMode.Tab)
            {
                // Replace view with current connection in tab if needed
                var cconnection = OpenedConnectionManager.Find(currentConnection.ID);

                var c = cconnection?.ConnectionResult?.Connection;

                if (c != null)
                {
                    currentConnection = c;
                    openConnection = false;
                }
            }

            // Only a target that did not come from a live session and is not yet prepared goes
            // through preparation, using the tool's user name format.
            if (openConnection && currentConnection is { IsPrepared: false })
            {
                currentConnection = SessionToolManager.PrepareConnectionForMacroScriptTool(currentConnection, true, sessionTool.UserNameFormat, SessionToolsPrepareCredentialsContext.MacroScriptTool);
            }

            // For vault-linked accounts, a resolver that forbids insecure use copies false onto
            // the credentials. A resolver that allows it leaves the flag as it was.
            if (currentConnection is { ConnectionType: ConnectionType.VaultAccountLinked })
            {
                var resolver = CredentialTypeManager.Find(currentConnection)?.CreateResolver(currentConnection.Credentials);

                if (resolver != null && !resolver.CanUseInsecure)
                    currentConnection.Credentials.CanUseInsecure = resolver.CanUseInsecure;
            }

            // Set only when a Default mode resolves to ExecuteInConnection, and then passed to
            // ProcessExecuteScriptMode.
            Connection executionConnection = null;

            if (currentConnection != null)
            {
                if (mode == ExecuteMacroScriptMode.Default)
                {
                    if (sessionTool.Tools.ExecuteInPreviousWindow ||
                        sessionTool.Tools.ExecutionMode == ExecuteMacroScriptMode.ForceExecuteInDesktopWindow)
                    {
                        mode = ExecuteMacroScriptMode.ForceExecuteInDesktopWindow;
                    }
                    else if (sessionTool.Tools.ExecutionMode == ExecuteMacroScriptMode.ExecuteInConnection)
                    {
                        mode = ExecuteMacroScriptMode.ExecuteInConnection;
                        executionConnection = currentConnection;
                    }
                }

                var resolveParameters = new CredentialResolveParameters { ApplicationContext = PamAvailableApplicationContext.SessionTool };

                // Credentials are prepared before SessionToolTypeManager.Prepare replaces
                // sessionTool with a version prepared for this target.
                SessionToolManager.PrepareCredentials(currentConnection, null, sessionTool.UserNameFormat, string.Empty, SessionToolsPrepareCredentialsContext.MacroScriptTool, false, resolveParameters);

                sessionTool = SessionToolTypeManager.Prepare(sessionTool, currentConnection);
            }

            // The runner is looked up by the tool's type and subtype. When none is found, the
            // prompt, mode handling and logging still run, but nothing executes.
            var sessionToolRunner = Kernel.SessionToolTypeService.Find(sessionTool.Tools.ConnectionType, sessionTool.Tools.ConnectionSubType)?.CreateRunner();

            // For a CodeExecuteFile tool that prompts, any window result other than -5 cancels.
            // Otherwise the entered command line is put on a clone rather than on the passed tool.
            if (sessionTool.Tools.ConnectionType == SessionToolConnectionType.CodeExecuteFile && sessionTool.Terminal.PromptForCommandLine)
            {
                using (var f = new Client.Windows.PromptCommandLineWindow(sessionTool.CommandLine))
                {
                    if (f.Run() != -5)
                        return;

                    sessionTool = sessionTool.Clone(false);
                    sessionTool.CommandLine = f.CommandLine;
                }

            }

            if (sessionToolRunner != null)
            {
                // The runner can stop the run here when its custom parameters are not prepared.
                if (!sessionToolRunner.PrepareCustomParameters(sessionTool))
                    return;

                sessionToolRunner.DisableAutomaticallyOpenTargetConnection = disableAutomaticallyOpenTargetConnection;
            }

            SessionToolManager.ProcessExecuteScriptMode(mode, executionConnection, currentConnection);

            LogManager.LogMacroScriptToolExecution(currentConnection, sessionTool, false);

            var result = sessionToolRunner?.Execute(sessionTool, currentConnection);

            // With waitForExit, the call blocks up to 60000 ms for a launched process. A result
            // without a process returns at once.
            if(waitForExit)
                result?.Process?.WaitForExit(60000);

            ImageManager.GetSvgName(sessionTool);

            // Closing waits 2000 ms first and then closes the target, whether or not this call
            // opened it.
            if (sessionTool.Tools.CloseTargetConnectionAfterExecution)
            {
                UIManager.Sleep(2000);

                ConnectionManager.CloseConnection(currentConnection);
            }
        }
    }
}
