/*
 * Groups the user actions for editing entries, overrides and data source settings, running session
 * tools and typing macros, and executing entries according to an open mode. Each public entry
 * point first passes its engine to EngineCurrencyManager.AssertNotNull, then runs permission
 * checks and optional prompts before acting. ExecuteTypingMacro forwards session tools to
 * ExecuteMacroScriptTool, and ExecuteEntry can reach the editor for OpenTab. EditDataSource shares
 * editDataSourcePendingId and editDataSourceTimer with RefreshTimerOnTick, re-entering itself
 * until synchronizers and the refresh timer are idle.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers;

public static partial class ActionManager
{
    /// <summary>
    /// Returns false when there is no entry, when editing is disabled (silently) or when CanEdit
    /// denies (with an access-denied dialog). It returns true after the editor closes with OK,
    /// whether or not anything changed. An entry with a ParentLegacy is edited through its parent
    /// in multi-edit mode.
    /// </summary>
    public static bool EditConnection(ConnectionEngine engine, Connection connection, object editParameter = null)
    {
        // engine is passed by ref, so this call can reassign it before any use below.
        EngineCurrencyManager.AssertNotNull(ref engine, true);

        if (connection == null) { return false; }

        if (!engine.Security.EnableEdit(connection)) { return false; }

        var saveResult = engine.Security.CanEdit(connection);

        // From here on the method works on the returned clone, not on the caller's instance; the
        // CanEdit result above was taken on the original.
        connection = connection.Clone(true);

        if (!saveResult.Result)
        {
            UIManager.ShowAccessDenied(saveResult);
            return false;
        }

        var hasRefreshed = false;
        // Any one of the user option, the policy or the data source setting triggers a refresh.
        // Note that the last one is read from ConnectionManager.DataSource, not from engine.
        if (OptionManager.Options.RefreshBeforeEdit || PolicyManager.Policy.ForceRefreshBeforeEditEntry
                                                    || ConnectionManager.DataSource.Engine.DataSourceSettings.RefreshBeforeEditEntry)
        {
            RefreshConnectionResult refreshResult = ConnectionManager.RefreshConnections(engine, connection, add: false);
            connection = refreshResult.Connection;
            // Remembered so that a cancelled edit can still reload the tree, which may have
            // changed because of the refresh.
            if (refreshResult.HasRefreshed) hasRefreshed = true;
        }

        // Example: for child C under parent P, parent becomes P, connection becomes the engine's
        // instance of P, and the editor opens P's child whose ID matches C in ConnectionMultiEdit
        // mode.
        Connection child = null, parent = connection;
        if (parent != null)
        {
            if (parent.ParentLegacy != null)
            {
                child = parent;
                parent = parent.ParentLegacy;
            }

            // Replaces the clone with the engine's instance found by ID. If the parent is no
            // longer in the engine, the check below returns false.
            connection = engine.FindConnection(parent.ID);
        }

        if (connection == null) { return false; }

        // The snapshot is compared with a second serialization after OK. If they are equal (OK
        // pressed with no edits), nothing is saved. Otherwise the snapshot is deserialized and
        // handed to SaveConnection as the prior state.
        var connectionInitialString = SerializationManager.SaveObjectToString(connection);
        var connectionEditorParameters = new ConnectionEditorParameters
        {
            Connection = (child == null ? connection : connection.Children.FirstOrDefault(c => c.ID == child.ID)),
            IsNew = false,
            ShowSidebar = true,
            ConnectionEditMode = child != null ? ConnectionEditMode.ConnectionMultiEdit : ConnectionEditMode.Standard,
        };

        if (ShowConnectionEditor(engine, connectionEditorParameters) != DialogResult.OK)
        {
            if (hasRefreshed)
                UIManager.FrmMain.LoadAllConnectionView(true);
            return false;
        }

        var connectionFinalString = SerializationManager.SaveObjectToString(connection);
        if (connectionInitialString != connectionFinalString)
        {
            var connectionInitial = SerializationManager.LoadObjectFromString<Connection>(connectionInitialString, false);
            ConnectionManager.SaveConnection(engine, connection, connectionInitial);
        }

        // Runs after every OK, saved or not.
        SELROVIAConnectionManager.Add(engine, connection);

        return true;
    }

    /// <summary>
    /// If the root is selected, the root override is edited. Otherwise the current entry with its
    /// group is used. A virtual folder needs both add and edit rights, and it is converted before
    /// its override is edited.
    /// </summary>
    public static void EditConnectionOverride(ConnectionEngine engine, IConnectionSource source, OverrideMode overrideMode)
    {
        EngineCurrencyManager.AssertNotNull(ref engine, true);

        if (source == null)
            return;

        if (source.IsConnectionRootSelected)
        {
            ConnectionOverrideManager.EditConnectionOverride(engine, engine.RootConnection, overrideMode);
            return;
        }

        var connection = source.CurrentConnectionWithGroup;
        if (connection == null)
            return;

        if (connection.GroupDetails.IsVirtual)
        {
            if (!engine.Security.CanAdd(connection).Result || !engine.Security.CanEdit(connection).Result)
            {
                UIManager.ShowErrorMessage(MsgResources.TheAddAndEditRightsAreRequiredWhenEditingAVirtualFoldersSpecificSettings);
                return;
            }

            ConvertVirtualFolder(engine, connection);
            UIManager.FrmMain.RefreshView(false);
        }

        // The entry must still be found by ID in the engine, for example after a virtual folder
        // conversion; otherwise nothing happens.
        if (engine.FindConnection(connection.ID) == null)
            return;

        ConnectionOverrideManager.EditConnectionOverride(engine, connection, overrideMode);
    }

    /// <summary>
    /// Set on each deferred call and read by the timer tick, so only the latest deferred data
    /// source ID is retried.
    /// </summary>
    private static string editDataSourcePendingId;

    /// <summary>
    /// The three disable flags are set before the busy check, so no new sync or refresh starts
    /// while waiting. On the deferred return the finally block is never entered, so the flags stay
    /// set until a later call gets past the check. Once idle, all three are cleared in finally,
    /// even if the window is cancelled or a step throws.
    /// </summary>
    public static void EditDataSource(ConnectionEngine engine, string dataSourceID = null)
    {
        // This timer re-enters EditDataSource every 50 ms until neither the synchronizers nor the
        // refresh timer are running. System.Timers.Timer raises Elapsed on a thread-pool thread,
        // so the tick hands the call to the GTK thread.
        if (editDataSourceTimer == null)
        {
            editDataSourceTimer = new System.Timers.Timer();
            editDataSourceTimer.Elapsed += RefreshTimerOnTick;
            editDataSourceTimer.Interval = 50;
            // A one-shot timer: each retry sets Enabled again to schedule exactly one more tick.
            editDataSourceTimer.AutoReset = false;
        }

        SyncTypeManager.Disabled = true;
        ConnectionManager.DisableRefreshTimer = true;

        if (SyncTypeManager.Running || ConnectionManager.RefreshTimerRunning)
        {
            UIManager.ShowWaitProgress(MsgResources.WaitingForSynchronizers);
            editDataSourcePendingId = dataSourceID;
            editDataSourceTimer.Enabled = true;
            return;
        }
        else
        {
            // Stops any pending tick once the check passes, ending the retry loop.
            editDataSourceTimer.Enabled = false;
        }

        // Kept disabled while the options window is open; it is re-enabled after OK and again in
        // finally.
        SecurityProviderManager.Disabled = true;
        UIManager.HideWaitProgress();

        try
        {
            using var frm = new Client.Windows.DataSourceOptionsWindow() {
                CurrentDataSourceId = dataSourceID
            };

            if (frm.Run().ToDialogResult() != DialogResult.OK)
            {
                return;
            }

            var ds = frm.CurrentDataSource;
            // engine is not read before this point in this method, so the timer path can pass
            // null; it is replaced by the engine of the data source chosen in the window.
            engine = ds.Engine;
            SecurityProviderManager.Disabled = false;

            if (engine.DataSource.MasterPasswordEnabled && engine.DataSource is DatabaseConnectionDataSource)
            {
                EngineCurrencyManager.DatasourceEditEngineReload();
            }

            var isChanged = false;
            // If the chosen data source differs from the active one, it becomes active while a
            // DataSourceService flag is raised. The try/finally lowers the flag even if the setter
            // throws.
            if (ConnectionManager.DataSource != ds)
            {
                try
                {
                    DataSourceService.ChangingDataSourceFromSave_RDMW16784 = true;
                    ConnectionManager.DataSource = ds;
                    isChanged = true;
                }
                finally
                {
                    DataSourceService.ChangingDataSourceFromSave_RDMW16784 = false;
                }
            }

            // Only when the data source was just switched is DataSourceChanged handling suppressed
            // during the list refresh; it is reset in finally.
            DataSourceManager.DisableDataSourceChanged = isChanged;

            try
            {
                UIManager.FrmMain.RefreshDataSources();
            }
            finally
            {
                DataSourceManager.DisableDataSourceChanged = false;
            }

            // The view is refreshed only once the new engine reports ready.
            if (engine.IsReady)
                UIManager.FrmMain.RefreshView(true);
        }
        finally
        {
            SecurityProviderManager.Disabled = false;
            SyncTypeManager.Disabled = false;
            ConnectionManager.DisableRefreshTimer = false;
        }
    }

    /// <summary>
    /// The pending ID is copied into a local at tick time, so the posted call uses that value even
    /// if a later deferral changes the field before it runs.
    /// </summary>
    private static void RefreshTimerOnTick(object sender, System.Timers.ElapsedEventArgs e)
    {
        var pendingId = editDataSourcePendingId;
        Gtk.Application.Invoke((s, a) => EditDataSource(null, pendingId));
    }

    public static void EditDataSourceMFA(BaseConnectionDataSource dataSource)
    {
        TwoFactorManager.EditDataSourceMFA(dataSource);
    }

    public static void EditMyPersonalCredentials(ConnectionEngine engine)
    {
        TemplateManager.EditMyPersonalCredentials(engine);
    }

    /// <summary>
    /// Runs a session tool in this order: permission checks, optional host selection, optional
    /// confirmation, target lookup or opening, preparation, execution mode, runner setup,
    /// execution, optional wait, and optional closing of the target. Non-session-tool entries and
    /// null tools are ignored.
    /// </summary>
    public static void ExecuteMacroScriptTool(ConnectionEngine engine, Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false)
    {
        EngineCurrencyManager.AssertNotNull(ref engine, true);

        if (sessionTool == null || sessionTool.ConnectionType != ConnectionType.SessionTool)
            return;

        // Shortcut macros are checked only through ShortcutManager; the role and temporary access
        // checks below apply to other tools.
        if (sessionTool.IsShortcutMacro)
        {
            if (!Client.Managers.ShortcutManager.CanExecuteShortcutMacro(engine, currentConnection, sessionTool))
            {
                ShowUnableToExecute(currentConnection);
                return;
            }
        }
        else
        {
            // Temporary access outcomes: None continues, Insufficient shows a message and stops,
            // and Cancel stops silently. The target is checked first, then the tool itself.
            if (currentConnection != null && !engine.Role.CanExecute(currentConnection))
                switch (TemporaryAccessManager.ValidateTemporaryAccess(engine, currentConnection, SecurityRoleRight.Execute))
                {
                    case TemporaryAccessResult.None: break;
                    case TemporaryAccessResult.Insufficient: ShowUnableToExecute(currentConnection); return;
                    case TemporaryAccessResult.Cancel: return;
                }

            if (!engine.Role.CanExecute(sessionTool))
                switch (TemporaryAccessManager.ValidateTemporaryAccess(engine, sessionTool, SecurityRoleRight.Execute, true, false))
                {
                    case TemporaryAccessResult.None: break;
                    case TemporaryAccessResult.Insufficient: ShowUnableToExecute(sessionTool); return;
                    case TemporaryAccessResult.Cancel: return;
                }
        }

        // A host is asked for only when none was passed in. With AllowBatchExecute, the loop only
        // verifies that at least one session shows this tool; the selection dialog below is given
        // every session.
        if (sessionTool.Tools.PromptForHost || sessionTool.Tools.AlwaysRequireHost)
        {
            if (currentConnection == null)
            {
                if (sessionTool.Tools.AllowBatchExecute)
                {
                    List<Connection> validConnections = new List<Connection>();
                    foreach (Connection connection in engine.Sessions)
                    {
                        if (SessionToolManager.IsSessionToolVisible(engine, connection, sessionTool))
                        {
                            validConnections.Add(connection);
                        }
                    }

                    if (validConnections.Count == 0)
                    {
                        UIManager.ShowMessage(MsgResources.NoValidConnectionFound);
                        return;
                    }
                }

                currentConnection = UIManager.ShowSelectEntry(engine, engine.Sessions.ToArray(), "", null);
            }
        }

        if (sessionTool.Tools.PromptForConfirmation)
        {
            // The message names the target entry only when one is set.
            if ((currentConnection == null ? !UIManager.ShowOkCancelConfirmationMessage(string.Format(MsgResources.YouAreAboutToExecuteX, sessionTool.Name)) : !UIManager.ShowOkCancelConfirmationMessage(string.Format(MsgResources.YouAreAboutToExecuteXOnY, sessionTool.Name, currentConnection.Name))))
            {
                return;
            }
        }

        // Stays true only when the target was neither just opened nor taken from a live session.
        // Only then is an unprepared target prepared below.
        var preparedCurrentConnection = true;

        // Three cases. A closed target is opened when the tool asks for it and is not a built-in
        // terminal. An opened Applications-mode target is replaced by its opened connection
        // result. Any other opened target is replaced by the matching embedded view's connection.
        if (!OpenedConnectionManager.IsOpened(engine, currentConnection))
        {
            if (sessionTool.Tools.AutomaticallyOpenTargetConnection && sessionTool.Tools.ConnectionType != SessionToolConnectionType.BuiltInTerminal)
            {
                var openResult = ConnectionManager.OpenConnection(engine, currentConnection);
                // If opening returns null, the original target is kept and still goes through
                // preparation.
                if (openResult != null)
                {
                    currentConnection = openResult.Connection;
                    preparedCurrentConnection = false;
                }
            }
        }
        else if (currentConnection != null && currentConnection.DisplayMode == ConnectionDisplayMode.Applications)
        {
            var entry = OpenedConnectionManager.Find(currentConnection.ID)?.ConnectionResult?.Connection;
            if (entry != null)
            {
                currentConnection = entry;
                preparedCurrentConnection = false;
            }
        }
        else
        {
            var connected = EmbeddedViewManager.Children.FirstOrDefault(v => v.Connection != null && currentConnection != null && v.Connection.ID == currentConnection.ID);
            if (connected != null)
            {
                currentConnection = connected.Connection;
                preparedCurrentConnection = false;
            }
        }

        if (preparedCurrentConnection && currentConnection != null && !currentConnection.IsPrepared)
        {
            currentConnection = SessionToolManager.PrepareConnectionForMacroScriptTool(engine, currentConnection, true, sessionTool.UserNameFormat, SessionToolsPrepareCredentialsContext.Link);
        }

        // For credential entries, CanUseInsecure is copied only when the resolver disallows it, so
        // this step never turns it on.
        if (currentConnection != null && currentConnection.ConnectionType == ConnectionType.CredentialEntry)
        {
            var resolver = CredentialTypeManager.Find(engine, currentConnection)?.CreateResolver(currentConnection.Credentials);
            if (resolver != null && !resolver.CanUseInsecure)
            {
                currentConnection.Credentials.CanUseInsecure = resolver.CanUseInsecure;
            }
        }

        Connection toOpen = null;
        // Only a Default mode is resolved from the tool's settings. ExecuteInPreviousWindow or
        // ExistingWindowIfAvailable gives ExistingWindowIfAvailable. NewConnectionTab keeps the
        // target as the connection to open. Any other setting stays Default, and an explicit mode
        // from the caller is kept with toOpen left null.
        if (mode == ExecuteMacroScriptMode.Default)
        {
            if (sessionTool.Tools.ExecuteInPreviousWindow || sessionTool.Tools.ExecutionMode == ExecuteMacroScriptMode.ExistingWindowIfAvailable)
            {
                mode = ExecuteMacroScriptMode.ExistingWindowIfAvailable;
            }
            else if (sessionTool.Tools.ExecutionMode == ExecuteMacroScriptMode.NewConnectionTab)
            {
                mode = ExecuteMacroScriptMode.NewConnectionTab;
                toOpen = currentConnection;
            }
        }

        // Credentials are prepared against the target, and sessionTool is replaced by the instance
        // that Prepare returns.
        if (currentConnection != null)
        {
            var resolveParameters = new CredentialResolveParameters { ApplicationContext = PamAvailableApplicationContext.SessionTool };
            SessionToolManager.PrepareCredentials(engine, currentConnection, null, sessionTool.UserNameFormat, currentConnection.IDString, SessionToolsPrepareCredentialsContext.Link, false, resolveParameters);
            sessionTool = SessionToolTypeManager.Prepare(engine, sessionTool, currentConnection);
        }

        // The runner is looked up by tool type and subtype and may be null; execution still
        // proceeds with a null runner.
        var runner = SessionToolTypeManager.Find(engine, sessionTool.Tools.ConnectionType, sessionTool.Tools.ConnectionSubType)?.CreateRunner();
        // For built-in terminals that prompt, cancelling aborts the run. Otherwise the edited
        // command line is set on a clone of the tool.
        if (sessionTool.Tools.ConnectionType == SessionToolConnectionType.BuiltInTerminal && sessionTool.Terminal.PromptForCommandLine)
        {
            using (Client.Windows.PromptCommandLineWindow promptCommandLineWindow = new Client.Windows.PromptCommandLineWindow(sessionTool.CommandLine))
            {
                if (promptCommandLineWindow.Run() != (int)Gtk.ResponseType.Ok)
                    return;
                sessionTool = sessionTool.Clone(false);
                sessionTool.CommandLine = promptCommandLineWindow.CommandLine;
            }
        }

        if (runner != null)
        {
            // A false result from the runner's parameter step aborts before logging or execution.
            if (!runner.PrepareCustomParameters(sessionTool))
            {
                return;
            }
            runner.DisableAutomaticallyOpenTargetConnection = disableAutomaticallyOpenTargetConnection;
        }

        // The execution mode is processed and the run is logged before the tool executes.
        SessionToolManager.ProcessExecuteScriptMode(mode, toOpen, currentConnection);
        LogManager.LogMacroScriptToolExecution(engine, currentConnection, sessionTool);

        var result = SessionToolTypeManager.Execute(engine, sessionTool, currentConnection, runner);

        if (waitForExit)
        {
            // The wait is capped at 60 000 ms and is skipped when there is no result or no
            // external process.
            result?.ExternalProcess?.WaitForExit(60000);
        }

        // After a fixed 2000 ms pause through UIManager.Sleep, the target connection is closed.
        if (sessionTool.Tools.CloseTargetConnectionAfterExecution)
        {
            UIManager.Sleep(2000);
            ConnectionManager.CloseConnection(engine, currentConnection);
        }
    }

    /// <summary>
    /// A session-tool entry is run through ExecuteMacroScriptTool against a host. Any other entry
    /// runs its after-connection typing macro. The optional connection argument supplies both the
    /// auto-open settings and the fallback host.
    /// </summary>
    public static void ExecuteTypingMacro(ConnectionEngine engine, Connection currentConnection, ExecuteMacroScriptMode mode, Connection connection = null)
    {
        EngineCurrencyManager.AssertNotNull(ref engine, true);

        if (currentConnection == null)
            return;

        if (!OpenedConnectionManager.IsOpened(engine, currentConnection))
        {
            if (connection != null && connection.Tools.AutomaticallyOpenTargetConnection && connection.Tools.ConnectionType != SessionToolConnectionType.BuiltInTerminal)
            {
                var result = ConnectionManager.OpenConnection(engine, currentConnection);
                if (result == null)
                    return;
            }
        }

        if (currentConnection.ConnectionType == ConnectionType.SessionTool)
        {
            // Host precedence: the entry's ParentLegacy, then the connection argument, then, for
            // NewConnectionTab, the current embedded view's connection.
            Connection from = connection;
            if (currentConnection.ParentLegacy != null)
                from = currentConnection.ParentLegacy;

            // If no parent available
            if (from == null)
            {
                // The mode is resolved here only to choose the host; the caller's unresolved mode
                // is still passed on and resolved again there. Example: with mode Default and
                // ExecutionMode NewConnectionTab, the host becomes the current embedded form's
                // connection, which may be null.
                var defaultMode = mode;
                if (defaultMode == ExecuteMacroScriptMode.Default)
                {
                    if (currentConnection.Tools.ExecuteInPreviousWindow || currentConnection.Tools.ExecutionMode == ExecuteMacroScriptMode.ExistingWindowIfAvailable)
                    {
                        defaultMode = ExecuteMacroScriptMode.ExistingWindowIfAvailable;
                    }
                    else if (currentConnection.Tools.ExecutionMode == ExecuteMacroScriptMode.NewConnectionTab)
                    {
                        defaultMode = ExecuteMacroScriptMode.NewConnectionTab;
                    }
                }

                // Use new embedded connection as target host
                if (defaultMode == ExecuteMacroScriptMode.NewConnectionTab)
                {
                    from = EmbeddedViewManager.CurrentEmbeddedForm?.EmbeddedView?.Connection;
                }
            }

            // A copy of the session tool is what gets executed.
            ExecuteMacroScriptTool(engine, from, currentConnection.Copy(), mode);
        }
        else
        {
            if (!ConnectionStatusUIManager.ProcessStatus(engine, currentConnection, false))
                return;

            // The entry needs either macro text or a macro ID; with both empty nothing runs.
            if (string.IsNullOrEmpty(currentConnection.Events.AfterConnectionTypingMacro) && string.IsNullOrEmpty(currentConnection.Events.AfterConnectionTypingMacroID))
                return;

            SessionToolManager.ProcessExecuteScriptMode(mode, null, currentConnection);
            EventManager.ExecuteTypingMacro(engine, currentConnection);
            DataEntryConnectionTypeManager.TouchExecuteTypingMacro(engine, currentConnection);
        }
    }

    /// <summary>
    /// The entry is refreshed and the open mode resolved. Focus-only modes end early, and
    /// permissions are checked per mode. Sensitive values are resolved, non-supported or non-data
    /// types stop, and the entry is prepared. It then ends in copying or viewing the password, a
    /// new-GUID data entry open, or the entry view.
    /// </summary>
    public static void ExecuteEntry(ConnectionEngine engine, Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null)
    {
        EngineCurrencyManager.AssertNotNull(ref engine, true);

        // A null result, for example an entry that no longer exists after refresh, ends the
        // action.
        currentConnection = DoRefreshConnection(engine, null, currentConnection, openConnectionMode);

        if (currentConnection == null)
        {
            return;
        }

        // View does nothing further. The two new-window modes only focus the entry and then show
        // its documentation or dashboard.
        if (openConnectionMode == OpenConnectionMode.Default)
        {
            openConnectionMode = GetDefaultOpenConnectionMode(currentConnection);
        }

        if (openConnectionMode == OpenConnectionMode.View)
        {
            return;
        }
        else if (openConnectionMode == OpenConnectionMode.OpenTabCredentialsNewWindow)
        {
            ConnectionManager.FocusConnection(currentConnection);
            EmbeddedViewManager.FocusDocumentation();
            return;
        }
        else if (openConnectionMode == OpenConnectionMode.OpenTabQuickConnectionNewWindow)
        {
            ConnectionManager.FocusConnection(currentConnection);
            EmbeddedViewManager.FocusDashboard();
            return;
        }
        else if (openConnectionMode == OpenConnectionMode.ViewPassword)
        {
            // OTP credential entries need the OTP copy right; other entries need the role's
            // view-password right. Both are checked again through Security after preparation.
            if (currentConnection.ConnectionType == ConnectionType.CredentialEntry && currentConnection.Credentials.CredentialType == CredentialResolverConnectionType.Otp)
            {
                if (!engine.Security.CanCopyOTP(currentConnection))
                {
                    UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
                    return;
                }
            }
            else if (!engine.Role.CanViewPassword(currentConnection))
            {
                UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
                return;
            }
        }
        else if (openConnectionMode != OpenConnectionMode.CopyPassword)
        {
            // Every mode except CopyPassword needs the execute right. OTP credential entries pass
            // with either execute or view-password. Temporary access asks for ManagePasswordView
            // on credential types and Execute otherwise. CopyPassword relies on CanCopyPassword
            // further down.
            if (currentConnection.ConnectionType == ConnectionType.CredentialEntry && currentConnection.Credentials.CredentialType == CredentialResolverConnectionType.Otp
                    ? !engine.Role.CanExecute(currentConnection) && !engine.Role.CanViewPassword(currentConnection) : !engine.Role.CanExecute(currentConnection))
            {
                switch (TemporaryAccessManager.ValidateTemporaryAccess(engine, currentConnection, ConnectionDefinitionManager.IsCredentialType(currentConnection, false) ? SecurityRoleRight.ManagePasswordView : SecurityRoleRight.Execute))
                {
                    case TemporaryAccessResult.None: break;
                    case TemporaryAccessResult.Insufficient: ShowUnableToExecute(currentConnection); return;
                    case TemporaryAccessResult.Cancel: return;
                }
            }
        }

        BaseConnectionDataSource ds = engine.DataSource;
        // Passwords are resolved only with the view-password or edit right, and sensitive fields
        // only with the view-sensitive right.
        if (ds.MustResolveSensitiveProperties)
        {
            if (engine.Role.CanViewPassword(currentConnection) || engine.Role.CanEdit(currentConnection))
                ds.ResolvePasswords(engine, currentConnection);
            if (engine.Role.CanViewSensitiveInformation(currentConnection))
                ds.ResolveSensitives(engine, currentConnection);
        }

        if (!ConnectionTypeService.IsSupported(engine, currentConnection))
            return;

        // Contacts open the contact view. Types other than DataEntry, Credential and
        // CredentialEntry end here with no message.
        if (currentConnection.ConnectionType == ConnectionType.Contact)
        {
            ViewContact(engine, currentConnection);
            return;
        }
        else if (currentConnection.ConnectionType != ConnectionType.DataEntry
                 && currentConnection.ConnectionType != ConnectionType.Credential
                 && currentConnection.ConnectionType != ConnectionType.CredentialEntry)
        {
            return;
        }

        if (openConnectionMode == OpenConnectionMode.Default)
        {
            openConnectionMode = GetDefaultOpenConnectionMode(currentConnection);
        }

        if (openConnectionMode == OpenConnectionMode.OpenTabQuickConnectionNewWindow)
        {
            return;
        }
        else if (openConnectionMode == OpenConnectionMode.OpenTab)
        {
            if (engine.Security.EnableEdit(currentConnection))
            {
                UIManager.FrmMain.SelectConnection(currentConnection);
                EditConnection(engine, UIManager.FrmMain);
            }
            return;
        }

        // Any preparation failure is logged at debug level and ends the action with no message.
        try
        {
            currentConnection = ConnectionManager.Prepare(engine, currentConnection, true, false, false);
        }
        catch (Exception ex)
        {
            LogManager.LogDebug(ex);
            return;
        }

        if (openConnectionMode == OpenConnectionMode.CopyPassword)
        {
            if (CanCopyPassword(engine, currentConnection))
            {
                CopyPassword(engine, currentConnection);
            }
            return;
        }
        else if (openConnectionMode == OpenConnectionMode.ViewPassword)
        {
            if (currentConnection.ConnectionType == ConnectionType.CredentialEntry && currentConnection.Credentials.CredentialType == CredentialResolverConnectionType.Otp)
            {
                if (!engine.Security.CanCopyOTP(currentConnection))
                {
                    UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
                    return;
                }
            }
            else if (!engine.Security.CanViewPassword(currentConnection, false))
            {
                UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
                return;
            }

            ViewEntryPassword(engine, currentConnection);
            return;
        }

        // The default parameter is built with Default mode. Its Mode is overwritten only for
        // CreateNewGuidAndCopy, and the boolean argument tells copy (true) from edit (false).
        if (parameter == null)
        {
            parameter = new OpenConnectionParameter(OpenConnectionMode.Default);
        }

        if (currentConnection.ConnectionType == ConnectionType.DataEntry && openConnectionMode == OpenConnectionMode.CreateNewGuidAndCopy)
        {
            parameter.Mode = openConnectionMode;
            DoDataEntryOpen(engine, currentConnection, parameter, true);
            return;
        }

        if (currentConnection.ConnectionType == ConnectionType.DataEntry && openConnectionMode == OpenConnectionMode.CreateNewGuidEditEntry)
        {
            DoDataEntryOpen(engine, currentConnection, parameter, false);
            return;
        }

        // A false result, such as a declined or incomplete comment prompt, stops before the view.
        // The gathered comments are passed to DoEntryView.
        if (!ConnectionManager.TryGetMessageOpenSession(engine, currentConnection, out OpenSessionComment comments, parameter.Comment, parameter.TicketNumber))
            return;

        DoEntryView(engine, currentConnection, comments);
    }

    /// <summary>
    /// A null owner makes this a no-op.
    /// </summary>
    public static void ExpandAll(ITreeConnectionSource owner)
    {
        owner?.ExpandAll();
    }
}
