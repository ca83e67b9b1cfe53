/*
 * Registers the menu actions' state rules and click handlers with the action-state registry, all
 * inside one `Load` method. Each `RegisterActionState` call pairs a menu group ID and a flag with
 * an optional predicate over `(source, states)`. Some calls also pass a handler taking `(engine,
 * source)`. Many groups are registered twice in a row: first with a predicate only, then with a
 * second predicate and the handler. Handlers mostly branch on whether the current entry is a PAM
 * type, sending PAM entries to `PamVaultManager` and everything else to `ActionManager` or a
 * helper on the containing class.
 */
using Avalonia.Input;
using Avalonia.LogicalTree;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager.Attributes;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Client.Layouts;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Client.UI;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Configuration;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.Adaptation;
using Daldevel.RemoteDesktopManager.Events;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Kernel.Events;
using Daldevel.RemoteDesktopManager.Kernel.PasswordAnalyzer;
using Daldevel.RemoteDesktopManager.Network;
using Client.Windows.TemporaryAccess;
using Daldevel.RemoteDesktopManager.Pam;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI;
using Daldevel.RemoteDesktopManager.Uwp;
using Daldevel.RemoteDesktopManager.Vpn;
using System;
using static Daldevel.RemoteDesktopManager.Client.UI.DynamicOption;
using static Daldevel.RemoteDesktopManager.Managers.ActionManager;
using static Daldevel.RemoteDesktopManager.Windows.RegistrationWindow;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static partial class ActionStateManager
    {
        /// <summary>
        /// Runs every registration below in one pass, so the order of calls here is the order in
        /// which the rules reach the registry; a null predicate is passed explicitly in several
        /// places.
        /// </summary>
        [Load]
        public static void Load()
        {
            // Macro tools need macro support on the states or the entry, the Tools feature on the
            // states, and none of data entry, PAM or global vault.
            RegisterActionState(EditMenuGroup.Tools, true, (source, states) => (SupportMacroScriptTools(states) || SupportMacroScriptToolsEntry(states)) && (!states.IsDataEntry && !states.IsPam && !IsGlobalVault(states)) && states.Feature.Tools.IsSupported);
            RegisterActionState(EditMenuGroup.ViewPassword, true, (source, states) => states.CurrentConnectionSupported && AllowEnabledEvenOffline(states) && !states.IsPam);
            // Precedence makes this `(CanViewPass && !IsDataEntry && !IsOTPCredentialConnection)
            // || CanCopyPasswordPam`, so the PAM copy right alone satisfies it, even for a data
            // entry.
            RegisterActionState(EditMenuGroup.CopyPassword, true, (source, states) => CanViewPass(states) && !states.IsDataEntry && !IsOTPCredentialConnection(states) || states.CanCopyPasswordPam);
            // The second predicate also requires the check-out rule and offline allowance; the
            // handler itself is password viewing rather than a direct copy.
            RegisterActionState(EditMenuGroup.CopyPassword, true, (source, states) => (CanViewPass(states) || states.CanCopyPasswordPam) && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states), (engine, source) =>
            {
                // PAM entries are handled by the vault manager and ignore a root selection, so
                // with the root selected nothing happens.
                if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                {
                    if (source.IsConnectionRootSelected) { return; }
                    PamVaultManager.ViewPassword(engine, source.CurrentConnection);
                }
                else
                {
                    // Non-PAM entries use the engine's root connection when the root is selected;
                    // a null result ends the action without a message.
                    var connection = source.IsConnectionRootSelected ? engine.RootConnection : source.CurrentConnectionWithGroup;
                    if (connection == null) { return; }
                    ViewPassword(engine, connection);
                }
            });
            RegisterActionState(EditMenuGroup.ViewOTP, true, (source, states) => CanViewOTP(states) || states.CanCopyOTPPam);
            // Same gate as the copy-password handler: OTP view right or PAM OTP copy right, plus
            // check-out and offline checks.
            RegisterActionState(EditMenuGroup.ViewOTP, true, (source, states) => (CanViewOTP(states) || states.CanCopyOTPPam) && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states), (engine, source) =>
            {
                if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                {
                    if (source.IsConnectionRootSelected) { return; }
                    PamVaultManager.ViewOTP(engine, source.CurrentConnection);
                }
                else
                {
                    ViewOTPPassword(engine, source.CurrentConnectionWithGroup);
                }
            });
            // Custom fields need a valid connection for the first rule and a clipboard-copy check
            // for the handler's rule.
            RegisterActionState(EditMenuGroup.CustomFields, true, (source, states) => states.HasValidConnection);
            RegisterActionState(EditMenuGroup.CustomFields, true, (source, states) => ClipboardCustomFieldCanCopy(states), (engine, source) =>
            {
                ViewCustomFields(engine, source.CurrentConnectionWithGroup);
            });
            // The first rule delegates entirely to `StatesCanCopyOtp`, while the second repeats
            // the OTP-view gate used by `ViewOTP`.
            RegisterActionState(EditMenuGroup.CopyOTP, true, (source, states) => StatesCanCopyOtp(states));
            RegisterActionState(EditMenuGroup.CopyOTP, true, (source, states) => (CanViewOTP(states) || states.CanCopyOTPPam) && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states), (engine, source) =>
            {
                if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                {
                    if (source.IsConnectionRootSelected) { return; }
                    PamVaultManager.CopyOTP(engine, source.CurrentConnectionWithGroup);
                }
                else
                {
                    CopyCredentialsOTP(engine, source.CurrentConnectionWithGroup);
                }
            });
            // No predicate is given; the feature event is recorded before the ticket dialog, and
            // the thank-you message appears only when `OpenTicket` returns true.
            RegisterActionState(EditMenuGroup.SubmitSupportTicket, true, null, (engine, source) =>
            {
                AnalyticsManager.AddFeatureEvent(FeatureType.main_EditMenu, "SubmitSupportTicket", "", "");
                if (CloudManager.OpenTicket(engine, "Ticket"))
                {
                    UIManager.ShowMessage(MsgResources.YourTicketHasBeenSubmittedThankYou);
                }
            });
            // Executing a data-entry macro also needs `CanExecute`, which the edit and login
            // variants below do not check.
            RegisterActionState(EditMenuGroup.ExecuteDataEntryMacro, true, (source, states) => states.CanExecuteDataEntryMacro && AllowEnabledEvenOffline(states) && CanExecute(states), (engine, source) =>
            {
                // When the main window already shows this source's connection the typing macro
                // runs on it directly; otherwise both the main window's connection, possibly null,
                // and the source's connection go to the macro script tool.
                if (UIManager.FrmMain?.CurrentConnection == source.CurrentConnection)
                {
                    ActionManager.ExecuteTypingMacro(engine, source.CurrentConnection, ExecuteMacroScriptMode.Pick);
                }
                else
                {
                    ActionManager.ExecuteMacroScriptTool(engine, UIManager.FrmMain?.CurrentConnection, source.CurrentConnection, ExecuteMacroScriptMode.Pick, false, false);
                }
            });
            // Same two-branch pattern as above, differing only in the `Edit` mode passed.
            RegisterActionState(EditMenuGroup.ShowDataEntryMacroForm, true, (source, states) => states.CanExecuteDataEntryMacro);
            RegisterActionState(EditMenuGroup.ShowDataEntryMacroForm, true, (source, states) => states.CanExecuteDataEntryMacro && AllowEnabledEvenOffline(states), (engine, source) =>
            {
                if (UIManager.FrmMain?.CurrentConnection == source.CurrentConnection)
                {
                    ActionManager.ExecuteTypingMacro(engine, source.CurrentConnection, ExecuteMacroScriptMode.Edit);
                }
                else
                {
                    ActionManager.ExecuteMacroScriptTool(engine, UIManager.FrmMain?.CurrentConnection, source.CurrentConnection, ExecuteMacroScriptMode.Edit, false, false);
                }
            });
            // Same pattern again with `Login` mode.
            RegisterActionState(EditMenuGroup.ExecuteDataEntryMacroLogin, true, (source, states) => states.CanExecuteDataEntryMacro);
            RegisterActionState(EditMenuGroup.ExecuteDataEntryMacroLogin, true, (source, states) => states.CanExecuteDataEntryMacro && AllowEnabledEvenOffline(states), (engine, source) =>
            {
                if (UIManager.FrmMain?.CurrentConnection == source.CurrentConnection)
                {
                    ActionManager.ExecuteTypingMacro(engine, source.CurrentConnection, ExecuteMacroScriptMode.Login);
                }
                else
                {
                    ActionManager.ExecuteMacroScriptTool(engine, UIManager.FrmMain?.CurrentConnection, source.CurrentConnection, ExecuteMacroScriptMode.Login, false, false);
                }
            });
            // This group ID is registered for two actions: the entry security analyzer here and
            // the password analyzer at the next pair.
            RegisterActionState(EditMenuGroup.PasswordAnalyzer, true, (source, states) => AllowEnabled(states) && states.Engine.Security.SupportEntrySecurityAnalyzer() && IsNotReadOnlyMode(states));
            RegisterActionState(EditMenuGroup.PasswordAnalyzer, true, (source, states) => states.Engine.Security.SupportEntrySecurityAnalyzer(), (engine, source) =>
            {
                ActionManager.ShowEntrySecurityAnalyzer(engine);
            });
            // Needs an admin or vault owner, no read-only mode and an unlocked vault; the
            // handler's rule repeats the same test.
            RegisterActionState(EditMenuGroup.PasswordAnalyzer, true, (source, states) => states.Engine.IsAdminOrVaultOwner && IsNotReadOnlyMode(states) && !states.Engine.IsVaultLocked);
            RegisterActionState(EditMenuGroup.PasswordAnalyzer, true, (source, states) => states.Engine.IsAdminOrVaultOwner && IsNotReadOnlyMode(states) && !states.Engine.IsVaultLocked, (engine, source) =>
            {
                ActionManager.ShowPasswordAnalyzer(engine);
            });
            // The `AddConnection` group is used for expand-all and collapse-all, both on the main
            // window's tree; each is shown from the tree or on a private engine.
            RegisterActionState(EditMenuGroup.AddConnection, true, (source, states) => IsTreeSource(source) || states.Engine.IsPrivate);
            RegisterActionState(EditMenuGroup.AddConnection, true, (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked, (engine, source) => { ActionManager.ExpandAll(UIManager.FrmMain.TreeSource); });
            RegisterActionState(EditMenuGroup.AddConnection, true, (source, states) => IsTreeSource(source) || states.Engine.IsPrivate);
            RegisterActionState(EditMenuGroup.AddConnection, true, (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked, (engine, source) => { ActionManager.CollapseAll(UIManager.FrmMain.TreeSource); });
            // Hidden when options disable the lock menu; the handler locks through the kernel's
            // lock service.
            RegisterActionState(EditMenuGroup.Logout, true, (source, states) => !OptionManager.Options.DisableLockFileMenu, (engine, source) => { Daldevel.RemoteDesktopManager.Kernel.LockService.Lock(true); });
            // Quick search needs the View menu feature and no current PAM vault.
            RegisterActionState(EditMenuGroup.QuickSearch, true, (source, states) => states.Engine.DataSource.Feature.ViewMenu.IsSupported && !PamVaultManager.IsCurrent);
            RegisterActionState(EditMenuGroup.QuickSearch, true, (source, states) => AllowEnabled(states), (engine, source) => { ActionManager.ShowQuickSearch(engine); });
            // Data source feature support, data source settings and policy must all allow quick
            // connect.
            RegisterActionState(ToolsMenuGroup.QuickConnect, true, (source, states) => states.Engine.DataSource.Feature.QuickConnect.IsSupported && !states.Engine.DataSourceSettings.DisableQuickConnect && !PolicyManager.Policy.DisableQuickConnect);
            // Enabled only when a repository exists, limited mode is off and the vault is
            // unlocked; the analytics event is recorded before the window opens.
            RegisterActionState(ToolsMenuGroup.QuickConnect, true, (source, states) => !states.Engine.IsNoneRepository && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked, (engine, source) =>
            {
                AnalyticsManager.AddFeatureEvent(FeatureType.main_QuickConnect);
                ActionManager.ShowQuickConnect();
            });
            // The log viewer shares the global-log check for both rules, but only the first also
            // excludes offline mode.
            RegisterActionState(ToolsMenuGroup.ActiveConnectionsLog, true, (source, states) => IsGlobalLogEnabled(states) && !states.Engine.IsOffline);
            RegisterActionState(ToolsMenuGroup.ActiveConnectionsLog, true, (source, states) => IsGlobalLogEnabled(states), (engine, source) =>
            {
                ActionManager.ViewSharedConnectionLogs();
            });
            // Broadcasting can start only when connections are ready and the current embedded view
            // is not already broadcasting.
            RegisterActionState(ToolsMenuGroup.Broadcast, true, (source, states) => ConnectionManager.IsReady && !TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView));
            RegisterActionState(ToolsMenuGroup.Broadcast, true, (source, states) => ConnectionManager.IsReady && !TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView), (engine, source) => { TerminalBroadcastManager.StartBroadcasting(EmbeddedViewManager.CurrentEmbeddedView); });
            RegisterActionState(ToolsMenuGroup.BroadcastWindow, true, (source, states) => ConnectionManager.IsReady);
            // Opening the broadcast manager also requires that the current connection can
            // broadcast.
            RegisterActionState(ToolsMenuGroup.BroadcastWindow, true, (source, states) => ConnectionManager.IsReady && TerminalBroadcastManager.CanBroadcast(source.CurrentConnection), (engine, source) => { TerminalBroadcastManager.ShowManageBroadcastWindow(); });
            // `BroadcastStart` and `BroadcastStop` are both keyed on the view already
            // broadcasting; only `BroadcastStop` carries a handler.
            RegisterActionState(ToolsMenuGroup.BroadcastStart, true, (source, states) => ConnectionManager.IsReady && TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView));
            RegisterActionState(ToolsMenuGroup.BroadcastStop, true, (source, states) => ConnectionManager.IsReady && TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView), (engine, source) => { TerminalBroadcastManager.StopBroadcasting(EmbeddedViewManager.CurrentEmbeddedView); });
            // Editing excludes external repositories and shortcut entries; a PAM entry is editable
            // only if the data source's PAM reports edit support.
            RegisterActionState(RunMenuGroup.EditConnection, true, (source, states) => !states.IsExternalRepository && !IsShortcutType(states) && (!states.IsPam || states.Engine.DataSource.Pam.IsEditSupported));
            RegisterActionState(RunMenuGroup.EditConnection, true, (source, states) => IsEditEnabled(states, source), (engine, source) =>
            {
                // A selected root on a non-private engine opens root settings; on a private engine
                // the root goes through normal connection editing.
                if (source.IsConnectionRootSelected && !engine.IsPrivate)
                {
                    ActionManager.EditRootSettings(engine);
                }
                else
                {
                    ActionManager.EditConnection(engine, source);
                }
            });
            RegisterActionState(RunMenuGroup.CreateShortcut, true, (source, states) => CanCreateGroupShortcut(states, source));
            // Group shortcuts must pass the check-out rule, the offline-mode rule and the offline
            // allowance in addition to the first rule.
            RegisterActionState(RunMenuGroup.CreateShortcut, true, (source, states) => CanCreateGroupShortcut(states, source) && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && AllowEnabledEvenOffline(states), (engine, source) =>
            {
                ActionManager.CreateGroupShortcut(engine, source);
            });
            // The rule pair keyed on `!IsLocalFavorite` registers no handler, while the pair keyed
            // on `IsLocalFavorite` registers the remove handler; both reuse the same enable test.
            RegisterActionState(RunMenuGroup.AddToLocalFavorites, true, (source, states) => !IsLocalFavorite(states) && VisibleFavorite(states));
            RegisterActionState(RunMenuGroup.AddToLocalFavorites, true, (source, states) => AllowEnabledEvenOffline(states) && !states.Engine.IsReadOnly);
            RegisterActionState(RunMenuGroup.AddToLocalFavorites, true, (source, states) => IsLocalFavorite(states) && VisibleFavorite(states));
            RegisterActionState(RunMenuGroup.AddToLocalFavorites, true, (source, states) => AllowEnabledEvenOffline(states) && !states.Engine.IsReadOnly, (engine, source) =>
            {
                ActionManager.RemoveFromLocalFavorite(engine, source);
            });
            // Registered with only the flag and no predicate or handler.
            RegisterActionState(EditMenuGroup.Rename, true);
            // `&&` short-circuits, so `.ID` is read only after the first call returned a
            // connection; the user ID may be null when no user is in context. The action appears
            // only with at least one active request.
            RegisterActionState(RunMenuGroup.RevokeTemporaryAccess, true, (source, states) => GetTempAccessConnection(states) != null && TemporaryAccessManager.IsReady(states.Engine) && TemporaryAccessManager.GetActiveAccessRequests(states.Engine, GetTempAccessConnection(states).ID, states.Engine.Context.User?.UserID).Length != 0);
            RegisterActionState(RunMenuGroup.RevokeTemporaryAccess, true, (source, states) => AllowEnabled(states), (engine, source) =>
            {
                ActionManager.RevokeTemporaryAccess(engine, source);
            });
            RegisterActionState(RunMenuGroup.RequestTemporaryAccess, true, (source, states) =>
            {
               // The root selection maps to the engine's root connection here and in the handler,
               // so the predicate and the handler act on the same entry.
               var connection = source.IsConnectionRootSelected ? states.Engine.RootConnection : source.CurrentConnectionWithGroup;
               return TemporaryAccessManager.CanRequestTemporaryAccess(states.Engine, connection); 
            }, (engine, source) =>
            {
                var connection = source.IsConnectionRootSelected ? engine.RootConnection : source.CurrentConnectionWithGroup;
                // Credential entries request `CredentialView`; every other entry type requests
                // `ConnectionOpen`.
                TemporaryAccessManager.CreateRequest(
                    engine,
                    connection.ID,
                    ConnectionDefinitionManager.IsCredentialType(connection) ? AccessRequestAction.CredentialView : AccessRequestAction.ConnectionOpen);
            });
            RegisterActionState(RunMenuGroup.GrantTemporaryAccess, true, (source, states) => TemporaryAccessManager.CanGrantTemporaryAccess(states.Engine, GetTempAccessConnection(states)));
            // No predicate is given for the grant action itself, only for the first rule above it.
            RegisterActionState(RunMenuGroup.GrantTemporaryAccess, true, null, (engine, source) =>
            {
                try
                {
                    // A false result shows the error and returns before the success message; a
                    // user cancellation returns silently with neither message.
                    if (!TemporaryAccessManager.GrantTemporaryAccess(engine, source.IsConnectionRootSelected ? engine.RootConnection : source.CurrentConnectionWithGroup))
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
            });
            // `OnlineAccount` is registered five times without a predicate or handler; the first
            // two pass null explicitly.
            RegisterActionState(FileMenuGroup.OnlineAccount, true, null);
            RegisterActionState(FileMenuGroup.OnlineAccount, true, null);
            RegisterActionState(FileMenuGroup.OnlineAccount, true);
            RegisterActionState(FileMenuGroup.OnlineAccount, true);
            RegisterActionState(FileMenuGroup.OnlineAccount, true);
            // The backup menu shows if either online or local backup is enabled; the local item
            // needs local backup.
            RegisterActionState(FileMenuGroup.DataSourceBackup, true, (source, states) => OnlineBackupEnabled(states) || LocalBackupEnabled(states));
            RegisterActionState(FileMenuGroup.DataSourceLocalBackup, true, (source, states) => LocalBackupEnabled(states));
            RegisterActionState(FileMenuGroup.DataSourceCloudLogin, true, (source, states) => OnlineBackupEnabled(states) && !CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount, (engine, source) =>
            {
                // The flag is raised before login and lowered in `finally`, so it is reset whether
                // `Login` succeeds, returns false or throws.
                CloudManager.DisableGoOfflineFromLucidLogin = true;
                try
                {
                    // The second argument is true when no account username is stored in options,
                    // including an empty or whitespace value.
                    if (!CloudManager.Login(engine, String.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername), false))
                    {
                        UIManager.ShowErrorMessage(MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);
                        return;
                    }
                    // Control states are refreshed only after a successful login, because the
                    // failure path returns first.
                    UIManager.FrmMain.SetControlStates();
                }
                finally
                {
                    CloudManager.DisableGoOfflineFromLucidLogin = false;
                }
            });
            RegisterActionState(FileMenuGroup.DataSourceCloudLogout, true, (source, states) => OnlineBackupEnabled(states), null);
            // Logout needs online backup, an active cloud login and no policy disabling the online
            // account, then refreshes control states.
            RegisterActionState(FileMenuGroup.DataSourceCloudLogout, true, (source, states) => OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount, (engine, source) =>
            {
                CloudManager.Logout();
                UIManager.FrmMain.SetControlStates();
            });
            RegisterActionState(FileMenuGroup.DataSourceConfigureBackup, true, null, (engine, source) => { ActionManager.ViewBackupConfiguration(engine.DataSource); });
            // Execute, history and restore share one rule: the data source is not expired, and
            // either local backup is on, or online backup is on with a cloud login allowed by
            // policy.
            RegisterActionState(FileMenuGroup.DataSourceExecuteBackup, true, (source, states) => !BackupManager.IsDataSourceExpired(states.Engine.DataSource) && (LocalBackupEnabled(states) || (OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount)), (engine, source) =>
            {
                ActionManager.ExecuteBackupAsync(engine);
            });
            RegisterActionState(FileMenuGroup.DataSourceHistory, true, (source, states) => !BackupManager.IsDataSourceExpired(states.Engine.DataSource) && (LocalBackupEnabled(states) || (OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount)), (engine, source) =>
            {
                ActionManager.ShowBackupHistory(engine, BackupHistoryWindow.BackupHistoryMode.Manage);
            });
            RegisterActionState(FileMenuGroup.DataSourceRestore, true, (source, states) => !BackupManager.IsDataSourceExpired(states.Engine.DataSource) && (LocalBackupEnabled(states) || (OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount)), (engine, source) =>
            {
                ActionManager.ShowBackupRestoreWizard(engine);
            });
            // Example: on a hub data source whose permissions force check-in and whose entry is
            // checked out, the last clause is true even when every earlier term is false, such as
            // with the root selected. Otherwise admins may check in only a single selected
            // non-group entry.
            RegisterActionState(EditMenuGroup.ManageCheckOutmenu, true, (source, states) => (!states.IsRootSelected && SupportCheckOut(states) && states.ContainsCheckedOut && !states.IsPam && (states.ContainsCurrentUserCheckOut || (states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AdminCheckIn) && states.CurrentConnections.Length == 1 && !states.IsGroupSelected))) || states.CanCheckInPam || (states.Engine.DataSource.IsHub && states.CurrentConnection.Hub.AggregatedUserPermissions.ForceCheckin && states.CheckoutInfo.IsCheckedOut));
            // The hub force-check-in clause bypasses `AllowEnabled`, while every other path must
            // pass it.
            RegisterActionState(EditMenuGroup.ManageCheckOutmenu, true, (source, states) => ((states.ContainsCurrentUserCheckOut || states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AdminCheckIn) || states.CanCheckInPam) && AllowEnabled(states)) || (states.Engine.DataSource.IsHub && states.CurrentConnection.Hub.AggregatedUserPermissions.ForceCheckin), (engine, source) =>
            {
                // PAM entries are checked in through the vault manager; other entries go through
                // `ActionManager` with the whole source.
                if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                {
                    PamVaultManager.CheckIn(engine, source.CurrentConnection);
                }
                else
                {
                    ActionManager.CheckIn(engine, source);
                }
            });
            // Precedence groups all terms before `||`, so `CanCheckOutPam` alone enables check-out
            // regardless of root selection, sealing or existing check-outs.
            RegisterActionState(EditMenuGroup.ManageCheckOutmenu, true, (source, states) => !states.IsRootSelected && SupportCheckOut(states) && !states.ContainsCurrentUserCheckOut && states.ContainsCheckOutReadyEntry && states.CanCheckOutChildLegacyConnectionManually && !states.IsPam && !states.IsSealed || states.CanCheckOutPam);
            RegisterActionState(EditMenuGroup.ManageCheckOutmenu, true, (source, states) => AllowEnabled(states), (engine, source) =>
            {
                if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                {
                    PamVaultManager.CheckOut(engine, source.CurrentConnection);
                }
                else
                {
                    ActionManager.CheckOut(engine, source);
                }
            });
            // Shown only when the states allow granting a check-out; the non-PAM branch reuses the
            // ordinary check-out action.
            RegisterActionState(ToolsMenuGroup.ManageCheckoutRequestEditDialog, true, (source, states) => states.CanGrantCheckout);
            RegisterActionState(ToolsMenuGroup.ManageCheckoutRequestEditDialog, true, (source, states) => AllowEnabled(states), (engine, source) =>
            {
                // A user cancellation from either branch is logged at debug level and swallowed,
                // so cancelling shows no message.
                try
                {
                    if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                    {
                        PamVaultManager.GrantCheckOut(engine, source.CurrentConnection);
                    }
                    else
                    {
                        ActionManager.CheckOut(engine, source);
                    }

                }
                catch (UserCancelConnectionException e)
                {
                    LogManager.LogDebug(e);
                }
            });

        }
    }
}
