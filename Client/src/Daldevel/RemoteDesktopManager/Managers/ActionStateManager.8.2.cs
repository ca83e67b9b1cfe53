/*
 * Builds cached ActionState objects that decide whether a menu action is shown, whether it can be
 * clicked, and what it runs. Each public property creates its ActionState on first read with ??=
 * and stores it in a private static field, so later reads return the same instance and the same
 * lambdas. Visible and Enabled receive the source and a states object and combine engine,
 * repository, option and policy flags with shared predicate helpers. Command receives the source
 * and forwards to ActionManager, TerminalBroadcastManager, TemporaryAccessManager or CloudManager.
 * States that assign no Enabled or Command leave those members at ActionState's defaults.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers;

public static partial class ActionStateManager
{
    /// <summary>
    /// Backing caches for the properties below. Each stays null until its property is first read
    /// and then keeps that one instance for the life of the process.
    /// </summary>
    private static ActionState? collapseAllState;
    private static ActionState? executeMacroScriptState;
    private static ActionState? executeMacroScriptInCurrentTabState;
    private static ActionState? executeMacroScriptInPreviousWindowState;
    private static ActionState? expandAllState;
    private static ActionState? lockApplicationState;
    private static ActionState? propertiesState;
    private static ActionState? quickSearchState;
    private static ActionState? showQuickConnectState;
    private static ActionState? activityLogsState;
    private static ActionState? broadcastCommandsState;
    private static ActionState? removeFromBroadcastState;
    private static ActionState? addToBroadcastState;
    private static ActionState? addToLocalFavoritesState;
    private static ActionState? removeFromLocalFavoritesState;
    private static ActionState? backupState;
    private static ActionState? backupLoginState;
    private static ActionState? revokeTemporaryAccess;
    private static ActionState? requestTemporaryAccessState;
    private static ActionState? grantTemporaryAccessState;
    private static ActionState? createGroupShortcutState;


    /// <summary>
    /// Unlike the two variants below, this state sets only Visible and folds the offline and
    /// CanExecute checks into it, so a failing check hides the item instead of greying it out.
    /// </summary>
    public static ActionState ExecuteMacroScriptState => executeMacroScriptState ??= new ActionState
    {
        Visible = (source, states) => states.CanExecuteDataEntryMacro && AllowEnabledEvenOffline(states) && CanExecute(states),
        Command = source =>
        {
            // If FrmMain is null, the cast yields null and ?. gives null, so the test compares
            // null with the source's connection. The explicit cast throws if FrmMain does not
            // implement IConnectionSource. When both connections match, the typing macro runs
            // directly on that connection with its engine.
            if (((IConnectionSource)UIManager.FrmMain)?.CurrentConnection == source.CurrentConnection)
            {
                ActionManager.ExecuteTypingMacro(source.CurrentConnection, ExecuteMacroScriptMode.CurrentInterface, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection), null);
                return;
            }

            // The main form's current connection and the source's connection differ here, so both
            // are passed to ExecuteMacroScript.
            ActionManager.ExecuteMacroScript(((IConnectionSource)UIManager.FrmMain)?.CurrentConnection, source.CurrentConnection, ExecuteMacroScriptMode.CurrentInterface, false, false);
        }
    };

    /// <summary>
    /// Uses the same dispatch as ExecuteMacroScriptState with CurrentTab mode. Visibility depends
    /// only on CanExecuteDataEntryMacro, and the offline check only affects Enabled.
    /// </summary>
    public static ActionState ExecuteMacroScriptInCurrentTabState => executeMacroScriptInCurrentTabState ??= new ActionState
    {
        Visible = (source, states) => states.CanExecuteDataEntryMacro,
        Enabled = (source, states) => states.CanExecuteDataEntryMacro && AllowEnabledEvenOffline(states),
        Command = source =>
        {
            if (((IConnectionSource)UIManager.FrmMain)?.CurrentConnection == source.CurrentConnection)
            {
                ActionManager.ExecuteTypingMacro(source.CurrentConnection, ExecuteMacroScriptMode.CurrentTab, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection), null);
                return;
            }

            ActionManager.ExecuteMacroScript(((IConnectionSource)UIManager.FrmMain)?.CurrentConnection, source.CurrentConnection, ExecuteMacroScriptMode.CurrentTab, false, false);
        }
    };

    /// <summary>
    /// Identical to the CurrentTab variant except that it uses PreviousWindow mode.
    /// </summary>
    public static ActionState ExecuteMacroScriptInPreviousWindowState => executeMacroScriptInPreviousWindowState ??= new ActionState
    {
        Visible = (source, states) => states.CanExecuteDataEntryMacro,
        Enabled = (source, states) => states.CanExecuteDataEntryMacro && AllowEnabledEvenOffline(states),
        Command = source =>
        {
            if (((IConnectionSource)UIManager.FrmMain)?.CurrentConnection == source.CurrentConnection)
            {
                ActionManager.ExecuteTypingMacro(source.CurrentConnection, ExecuteMacroScriptMode.PreviousWindow, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection), null);
                return;
            }

            ActionManager.ExecuteMacroScript(((IConnectionSource)UIManager.FrmMain)?.CurrentConnection, source.CurrentConnection, ExecuteMacroScriptMode.PreviousWindow, false, false);
        }
    };

    /// <summary>
    /// Enabled requires that the engine is ready or offline, that limited mode is off, and that the
    /// repository is unlocked.
    /// </summary>
    public static ActionState ExpandAllState => expandAllState ??= new ActionState
    {
        Visible = (source, states) => IsTreeSource(source) || states.Engine.IsPrivate,
        Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !RepositoryManager.IsLocked,
        Command = source =>
        {
            // The source is ignored, so the command always expands the main form's tree, even when
            // invoked from another source.
            ActionManager.ExpandAll(((IMainForm)UIManager.FrmMain).TreeSource);
        }
    };

    /// <summary>
    /// Mirrors ExpandAllState with the same Visible and Enabled predicates, but calls CollapseAll
    /// on the main form's tree.
    /// </summary>
    public static ActionState CollapseAllState => collapseAllState ??= new ActionState
    {
        Visible = (source, states) => IsTreeSource(source) || states.Engine.IsPrivate,
        Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !RepositoryManager.IsLocked,
        Command = source => ActionManager.CollapseAll(((IMainForm)UIManager.FrmMain).TreeSource)
    };

    /// <summary>
    /// Visibility comes only from the DisableLockFileMenu option. No Enabled is assigned here.
    /// </summary>
    public static ActionState LockApplicationState => lockApplicationState ??= new ActionState
    {
        Visible = (source, states) => !OptionManager.Options.DisableLockFileMenu,
        Command = source => LockService.Lock(true, false)
    };

    /// <summary>
    /// Hidden whenever PamVaultManager.IsCurrent is true, even if the data source supports the view
    /// menu.
    /// </summary>
    public static ActionState QuickSearchState => quickSearchState ??= new ActionState
    {
        Visible = (source, states) => states.Engine.DataSource.Feature.ViewMenu.IsSupported && !PamVaultManager.IsCurrent,
        Enabled = (source, states) => AllowEnabled(states),
        Command = source => ActionManager.ShowQuickSearch()
    };

    /// <summary>
    /// Three independent switches must all allow quick connect: data source feature support, the
    /// per-data-source setting and the global policy.
    /// </summary>
    public static ActionState ShowQuickConnectState => showQuickConnectState ??= new ActionState
    {
        Visible = (source, states) => states.Engine.DataSource.Feature.QuickConnect.IsSupported && !states.Engine.DataSourceSettings.DisableQuickConnect && !PolicyManager.Policy.DisableQuickConnect,
        Enabled = (source, states) => !RepositoryManager.IsNoneRepositoryCurrent && IsNotLimitedMode(states) && !RepositoryManager.IsLocked,
        Command = source =>
        {
            // The feature event is recorded on every invocation, before ShowQuickConnect is
            // called.
            AnalyticsManager.AddFeatureEvent(FeatureType.QuickConnect, "", "");
            ActionManager.ShowQuickConnect();
        }
    };

    /// <summary>
    /// Visible also requires the engine not to be offline, while Enabled does not, so the item is
    /// hidden when offline rather than disabled.
    /// </summary>
    public static ActionState ActivityLogsState => activityLogsState ??= new ActionState
    {
        Visible = (source, states) => IsGlobalLogEnabled(states) && !states.Engine.IsOffline,
        Enabled = (source, states) => IsGlobalLogEnabled(states),
        Command = source => ActionManager.ViewSharedConnectionLogs(),
    };

    /// <summary>
    /// Visible and Enabled both test the current embedded view rather than the source. With the
    /// same view and readiness, Add and Remove broadcast use opposite IsBroadcasting tests, so
    /// exactly one of them can be visible.
    /// </summary>
    public static ActionState AddToBroadcastState => addToBroadcastState ??= new ActionState()
    {
        Visible = (_, _) => ConnectionManager.IsReady && !TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView),
        Enabled = (source, states) => ConnectionManager.IsReady && !TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView),
        Command = _ => TerminalBroadcastManager.StartBroadcasting(EmbeddedViewManager.CurrentEmbeddedView, true)
    };

    /// <summary>
    /// Enabled adds a CanBroadcast check on the source's connection. The command opens the
    /// management window without using the source.
    /// </summary>
    public static ActionState BroadcastCommandsState => broadcastCommandsState ??= new ActionState()
    {
        Visible = (_, _) => ConnectionManager.IsReady,
        Enabled = (source, states) => ConnectionManager.IsReady && TerminalBroadcastManager.CanBroadcast(source.CurrentConnection),
        Command = _ => TerminalBroadcastManager.ShowManageBroadcastWindow()
    };

    public static ActionState RemoveFromBroadcastState => removeFromBroadcastState ??= new ActionState()
    {
        Visible = (_, _) => ConnectionManager.IsReady && TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView),
        Enabled = (source, states) => ConnectionManager.IsReady && TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView),
        Command = _ => TerminalBroadcastManager.StopBroadcasting(EmbeddedViewManager.CurrentEmbeddedView, true)
    };


    /// <summary>
    /// Hidden for external repositories and shortcut types, and for PAM entries whose data source
    /// does not support editing.
    /// </summary>
    public static ActionState PropertiesState => propertiesState ??= new ActionState
    {
        Visible = (source, states) => !states.IsExternalRepository && !IsShortcutType(states) && (!states.IsPam || states.Engine.DataSource.Pam.IsEditSupported),
        Enabled = (source, states) => IsEditEnabled(states, source),
        Command = source =>
        {
            // A selected root on a non-private engine edits the repository root settings. A root
            // on a private engine, or any other selection, goes to EditConnection.
            if (source.IsConnectionRootSelected && !EngineCurrencyManager.EngineOrDefault(source.CurrentConnection).IsPrivate)
            {
                ActionManager.EditRootSettings();
            }
            else
            {
                ActionManager.EditConnection(source);
            }
        }
    };

    /// <summary>
    /// Enabled repeats the Visible test, so it stays false even when evaluated without a visibility
    /// check.
    /// </summary>
    public static ActionState CreateGroupShortcutState => createGroupShortcutState ??= new ActionState
    {
        Visible = (source, states) => CanCreateGroupShortcut(states, source),
        Enabled = (source, states) => CanCreateGroupShortcut(states, source) && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && AllowEnabledEvenOffline(states),
        Command = source => ActionManager.CreateGroupShortcut(source)
    };

    /// <summary>
    /// Add and Remove favorites share the VisibleFavorite gate but split on IsLocalFavorite, so
    /// only one of them is shown at a time. Command is a method group that receives the source
    /// directly.
    /// </summary>
    public static ActionState AddToLocalFavoritesState => addToLocalFavoritesState ??= new ActionState
    {
        Visible = (source, states) => !IsLocalFavorite(states) && VisibleFavorite(states),
        Enabled = (source, states) => AllowEnabledEvenOffline(states) && !states.Engine.IsReadOnly,
        Command = ActionManager.AddToLocalFavorite
    };

    public static ActionState RemoveFromLocalFavoritesState => removeFromLocalFavoritesState ??= new ActionState
    {
        Visible = (source, states) => IsLocalFavorite(states) && VisibleFavorite(states),
        Enabled = (source, states) => AllowEnabledEvenOffline(states) && !states.Engine.IsReadOnly,
        Command = ActionManager.RemoveFromLocalFavorite
    };

    /// <summary>
    /// Shown only when a connection exists, the manager is ready for the engine, and at least one
    /// active request exists for that connection and the current user. A null User passes a null
    /// user ID. The lookup runs every time visibility is evaluated.
    /// </summary>
    public static ActionState RevokeTemporaryAccess => revokeTemporaryAccess ??= new ActionState
    {
        Visible = (source, states) => states.Connection != null && TemporaryAccessManager.IsReady(states.Engine) && TemporaryAccessManager.GetActiveAccessRequests(states.Connection.ID, states.Engine.Context.User?.UserID, false, false, states.Engine).Length > 0,
        Enabled = (source, states) => AllowEnabled(states),
        Command = ActionManager.RevokeTemporaryAccess
    };

    /// <summary>
    /// The pattern "is false" matches only a false value, so any other value hides the item.
    /// Credential-type connections request GetCredentialsFromVaultAndEdit access, and all others
    /// request OpenConnection.
    /// </summary>
    public static ActionState RequestTemporaryAccessState => requestTemporaryAccessState ??= new ActionState
    {
        Visible = (source, states) => states.Engine.IsAdminOrVaultOwner is false && TemporaryAccessManager.IsTemporaryAccessAllowed(states.ConnectionWithGroup, states.Engine),
        Command = source => TemporaryAccessManager.CreateRequest(source.CurrentConnection.ID, ConnectionDefinitionManager.IsCredentialType(source.CurrentConnection, true) ? AccessRequestAction.GetCredentialsFromVaultAndEdit : AccessRequestAction.OpenConnection, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection), false)
    };

    public static ActionState GrantTemporaryAccessState => grantTemporaryAccessState ??= new ActionState
    {
        Visible = (source, states) => TemporaryAccessManager.CanGrantTemporaryAccess(states.ConnectionWithGroup, states.Engine),
        Command = source =>
        {
            // A false result shows an error and returns. A UserCancelConnectionException returns
            // silently. Other exceptions propagate, so only a true result reaches the success
            // message.
            try
            {
                var res = TemporaryAccessManager.GrantTemporaryAccess(source.CurrentConnection, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
                if (res is false)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheTemporaryAccessCouldNotBeGranted);
                    return;
                }
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            UIManager.ShowMessage(MsgResources.TheTemporaryAccessHasBeenGranted);
        }
    };

    /// <summary>
    /// Shown when either online or local backup is enabled. No Enabled or Command is assigned.
    /// </summary>
    public static ActionState BackupState => backupState ??= new ActionState
    {
        Visible = (source, states) => OnlineBackupEnabled(states) || LocalBackupEnabled(states)
    };

    /// <summary>
    /// Enabled only while no user is logged in and policy does not disable online accounts.
    /// </summary>
    public static ActionState BackupLoginState => backupLoginState ??= new ActionState
    {
        Visible = (source, states) => OnlineBackupEnabled(states),
        Enabled = (source, states) => OnlineBackupEnabled(states) && !CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount,
        Command = source =>
        {
            // The flag is set before Login and reset in finally, so it returns to false whether
            // Login succeeds, fails or throws. Login's first argument is true when no account
            // username is stored.
            CloudManager.DisableGoOfflineFromLucidLogin = true;
            try
            {
                if (CloudManager.Login(string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername), false) == false)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);
                    return;
                }
                
                ((IMainForm)UIManager.FrmMain).SetControlStates();
            }
            finally
            {
                CloudManager.DisableGoOfflineFromLucidLogin = false;
            }
        }
    };
}
