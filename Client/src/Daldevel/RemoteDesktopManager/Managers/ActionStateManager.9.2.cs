/*
 * Builds and caches the ActionState objects behind backup, check-in and check-out,
 * saved-credential, batch-edit, MFA, parent/unparent, favorite custom folder and open-without-VPN
 * actions. Each property getter reads its backing field and, when that is null, creates an
 * ActionState, assigns Visible and Enabled predicates taking (source, states) and a Command taking
 * the source, stores it and returns it, so later reads return the same instance. The predicates
 * run each time they are invoked, so they see current values of ConnectionControlStates and of
 * global managers such as CloudManager, PolicyManager, BackupManager, RegistrationManager and
 * OfflineManager. Commands for PAM-type entries go to PamVaultManager, and most other commands go
 * to ActionManager.
 */
using Daldevel.RemoteDesktopManager.DataModel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Windows;
using Client.Windows.BackupHistory;
using Daldevel.RemoteDesktopManager.Business.Renderer.Comment;
using Daldevel.RemoteDesktopManager;
using Client.Views.Dialog;
using Daldevel.RemoteDesktopManager.Business.FileAttachments;
using Client.Views.Controls;
using Client.Controls.Winforms;
using Client.Controls.Winforms.DataInformationPanel;
using Client.Core;
using Client.Windows.MarkdownEditors;
using static Client.Managers.DataInformationManager;
using Daldevel.RemoteDesktopManager.Forms;
using Client.PopupInformation;
using Client.Controls.WindowsForms;
using Client.Enums;
using Client.Data;
using Daldevel.RemoteDesktopManager.Utils;
using Client.ViewModels;
using Client.Windows.DataSourceManagers;
using Client.Windows.Sharing;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionStateManager
    {
        /// <summary>
        /// Visible only needs online backup enabled in states, while Enabled also needs a cloud
        /// login and a policy that does not disable online accounts, so a logged-out user sees the
        /// item but cannot use it.
        /// </summary>
        public static ActionState BackupLogoutState
        {
            get
            {
                // A null backing field means first access; the whole state is built once and
                // reused afterwards.
                var result = backupLogoutState;
                if (result == null)
                {
                    result = new ActionState();
                    result.Visible = (IConnectionSource source, ConnectionControlStates states) => OnlineBackupEnabled(states);
                    // Example: online backup enabled, CloudManager.IsLogged false, so Visible is
                    // true and Enabled is false.
                    result.Enabled = (IConnectionSource source, ConnectionControlStates states) => OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount;
                    result.Command = (IConnectionSource source) =>
                    {
                        CloudManager.Logout(true);
                        // Logout changes CloudManager.IsLogged, which the Enabled predicates of
                        // this and other backup states read, so the main form recomputes its
                        // control states right after logging out.
                        UIManager.FrmMain.SetControlStates();
                    };
                    backupLogoutState = result;
                }
                return result;
            }
        }

        public static ActionState BackupConfigurationState
        {
            get
            {
                var result = backupConfigurationState;
                if (result == null)
                {
                    result = new ActionState();
                    // Only a Command is assigned, and it ignores the source, always acting on
                    // ConnectionManager.DataSource.
                    result.Command = (IConnectionSource source) => ActionManager.ViewBackupConfiguration(ConnectionManager.DataSource);
                    backupConfigurationState = result;
                }
                return result;
            }
        }

        public static ActionState BackupExecuteState
        {
            get
            {
                var result = backupExecuteState;
                if (result == null)
                {
                    result = new ActionState();
                    // An expired backup disables the item outright; otherwise local backup alone
                    // is enough, or online backup with a login and no policy block. Example: local
                    // off, online on, not logged in gives false.
                    result.Enabled = (IConnectionSource source, ConnectionControlStates states) => !BackupManager.IsExpired && (LocalBackupEnabled(states) || (OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount));
                    result.Command = (IConnectionSource source) => ActionManager.ExecuteBackupAsync(ConnectionManager.DataSource);
                    backupExecuteState = result;
                }
                return result;
            }
        }

        public static ActionState BackupViewHistoryState
        {
            get
            {
                var result = backupViewHistoryState;
                if (result == null)
                {
                    result = new ActionState();
                    // Same predicate as BackupExecuteState, so viewing history follows the same
                    // expiry, local and online rules as running a backup.
                    result.Enabled = (IConnectionSource source, ConnectionControlStates states) => !BackupManager.IsExpired && (LocalBackupEnabled(states) || (OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount));
                    result.Command = (IConnectionSource source) => ActionManager.ShowBackupHistory(ConnectionManager.DataSource, BackupHistoryWindow.BackupHistoryMode.Manage);
                    backupViewHistoryState = result;
                }
                return result;
            }
        }

        public static ActionState BackupRestoreState
        {
            get
            {
                var result = backupRestoreState;
                if (result == null)
                {
                    result = new ActionState();
                    // Same predicate again; the restore wizard below takes no data source
                    // argument, unlike the execute and history commands.
                    result.Enabled = (IConnectionSource source, ConnectionControlStates states) => !BackupManager.IsExpired && (LocalBackupEnabled(states) || (OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount));
                    result.Command = (IConnectionSource source) => ActionManager.ShowBackupRestoreWizard();
                    backupRestoreState = result;
                }
                return result;
            }
        }

        public static ActionState CheckInState
        {
            get
            {
                var result = checkInState;
                if (result == null)
                {
                    result = new ActionState();
                    // True when any of three alternatives holds: a regular check-in, a PAM
                    // check-in through CanCheckInPam, or a forced check-in on a hub.
                    result.Visible = (IConnectionSource source, ConnectionControlStates states) =>
                    {
                        // First alternative: not root, check-out supported, something checked out,
                        // not PAM, and either the current user owns a check-out or the user has
                        // the DataSourceCheckin right on exactly one selected non-group entry.
                        // Example: two entries checked out by another user gives false even with
                        // the right.
                        return (!states.IsRootSelected &&
                            SupportCheckOut(states) &&
                            ContainsCheckedOut(states) &&
                            !states.IsPam &&
                            (states.ContainsCurrentUserCheckOut ||
                            (states.Engine.DefaultEngine.Role.HasAccess(SecurityRoleDataSourceRight.DataSourceCheckin) &&
                            states.CurrentConnections.Length == 1 && !states.IsGroupSelected))) ||
                            states.CanCheckInPam ||
                            (states.Engine.DataSource.IsHub && ConnectionStateManager.IsCheckedOut(states.CurrentConnection, true, false, states.Engine) && states.CurrentConnection.Hub.AggregatedUserPermissions.ForceCheckin);
                    };
                    // Because && binds tighter than ||, the hub ForceCheckin branch skips
                    // AllowEnabled, while the other three grounds all need AllowEnabled to pass.
                    result.Enabled = (IConnectionSource source, ConnectionControlStates states) => (states.ContainsCurrentUserCheckOut || states.Engine.DefaultEngine.Role.HasAccess(SecurityRoleDataSourceRight.DataSourceCheckin) || states.CanCheckInPam) && AllowEnabled(states)
                    || (states.Engine.DataSource.IsHub && states.CurrentConnection.Hub.AggregatedUserPermissions.ForceCheckin);
                    result.Command = source =>
                    {
                        // PAM entries are checked in through the vault and return early, so
                        // ActionManager.CheckIn only handles non-PAM entries.
                        if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                        {
                            PamVaultManager.CheckIn(source.CurrentConnection);
                            return;
                        }
                        ActionManager.CheckIn(source);
                    };
                    checkInState = result;
                }
                return result;
            }
        }

        public static ActionState CheckOutState
        {
            get
            {
                var result = checkOutState;
                if (result == null)
                {
                    result = new ActionState();
                    // Non-PAM case: not root, check-out supported, nothing checked out yet or a
                    // multi-entry or group selection without the user's own check-out, plus a
                    // ready entry, manual check-out allowed and not sealed. CanCheckOutPam alone
                    // also shows it. Example: one entry checked out by someone else is hidden
                    // unless PAM.
                    result.Visible = (IConnectionSource source, ConnectionControlStates states) => !states.IsRootSelected && SupportCheckOut(states) && ((!ContainsCheckedOut(states) || ((states.CurrentConnections.Length > 1 || states.IsGroupSelected) && !states.ContainsCurrentUserCheckOut)) &&
                        states.ContainsCheckOutReadyEntry(states.Engine) && states.CanCheckOutChildLegacyConnectionManually && !states.IsPam && !states.IsSealed) || states.CanCheckOutPam;
                    result.Enabled = (IConnectionSource source, ConnectionControlStates states) => AllowEnabled(states);
                    result.Command = source =>
                    {
                        if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                        {
                            PamVaultManager.CheckOut(source.CurrentConnection);
                            return;
                        }

                        // The check-out runs against the engine that EngineOrDefault resolves for
                        // the current connection, not a fixed global engine.
                        ActionManager.CheckOut(source, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
                    };
                    checkOutState = result;
                }
                return result;
            }
        }

        public static ActionState GrantCheckOutState
        {
            get
            {
                var result = grantCheckOutState;
                if (result == null)
                {
                    result = new ActionState();
                    // Visibility depends only on CanGrantCheckout; Enabled uses the same
                    // AllowEnabled gate as CheckOutState.
                    result.Visible = (IConnectionSource source, ConnectionControlStates states) => states.CanGrantCheckout;
                    result.Enabled = (IConnectionSource source, ConnectionControlStates states) => AllowEnabled(states);
                    result.Command = source =>
                    {
                        // Routing matches CheckOutState except that PAM entries use GrantCheckOut,
                        // and a user cancellation is caught here.
                        try
                        {
                            if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                            {
                                PamVaultManager.GrantCheckOut(source.CurrentConnection);
                                return;
                            }

                            ActionManager.CheckOut(source, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
                        }
                        catch (UserCancelConnectionException e)
                        {
                            // A cancelled connection is only logged at debug level, so cancelling
                            // ends the command without an error reaching the caller.
                            LogManager.LogDebug(e);
                        }

                    };
                    grantCheckOutState = result;
                }
                return result;
            }
        }

        public static ActionState ChangeSavedHostNameState
        {
            get
            {
                var result = changeSavedHostNameState;
                if (result == null)
                {
                    result = new ActionState();
                    // Enabled always returns false, and Visible is left unassigned; the command is
                    // bound directly to the ActionManager method group.
                    result.Enabled = (_, _) => false;
                    result.Command = ActionManager.ChangeSavedHostName;
                    changeSavedHostNameState = result;
                }
                return result;
            }
        }

        public static ActionState ChangeSavedCredentialState
        {
            get
            {
                var result = changeSavedCredentialState;
                if (result == null)
                {
                    result = new ActionState();
                    // Same pattern as ChangeSavedHostNameState: Enabled always returns false and
                    // the command is the ActionManager method group.
                    result.Enabled = (_, _) => false;
                    result.Command = ActionManager.ChangeSavedCredential;
                    changeSavedCredentialState = result;
                }
                return result;
            }
        }

        public static ActionState ResetAllSavedCredentialsState
        {
            get
            {
                var result = resetAllSavedCredentialsState;
                if (result == null)
                {
                    result = new ActionState();
                    // Enabled always returns false here as well.
                    result.Enabled = (_, _) => false;
                    result.Command = ActionManager.ResetAllSavedCredentials;
                    resetAllSavedCredentialsState = result;
                }
                return result;
            }
        }

        public static ActionState ResetAllSavedPasswordsState
        {
            get
            {
                var result = resetAllSavedPasswordsState;
                if (result == null)
                {
                    result = new ActionState();
                    // Enabled always returns false here as well.
                    result.Enabled = (_, _) => false;
                    result.Command = ActionManager.ResetAllSavedPasswords;
                    resetAllSavedPasswordsState = result;
                }
                return result;
            }
        }

        public static ActionState BatchEditMenuState
        {
            get
            {
                var result = batchEditMenuState;
                if (result == null)
                {
                    result = new ActionState();
                    // No Command is assigned, so this state only supplies enablement, which
                    // follows CanUseBatchEdit.
                    result.Enabled = (_, states) => CanUseBatchEdit(states);
                    batchEditMenuState = result;
                }

                return result;
            }
        }

        public static ActionState EditEntriesGeneralSettingsState
        {
            get
            {
                var result = editEntriesGeneralSettingsState;
                if (result == null)
                {
                    result = new ActionState();
                    // Uses the same CanUseBatchEdit predicate as BatchEditMenuState, so this item
                    // and the batch-edit menu enable together.
                    result.Enabled = (_, states) => CanUseBatchEdit(states);
                    result.Command = ActionManager.EditEntriesGeneralSettings;
                    editEntriesGeneralSettingsState = result;
                }

                return result;
            }
        }

        public static ActionState EditEntriesSessionTypeSettingsState
        {
            get
            {
                var result = editEntriesSessionTypeSettingsState;
                if (result == null)
                {
                    result = new ActionState();
                    // Hidden when the selection is a data entry; Enabled always returns false
                    // regardless.
                    result.Visible = (_, states) => !states.IsDataEntry;
                    result.Enabled = (_, _) => false;
                    result.Command = ActionManager.EditEntriesSessionTypeSettings;
                    editEntriesSessionTypeSettingsState = result;
                }

                return result;
            }
        }

        public static ActionState EditEntriesAssetState
        {
            get
            {
                var result = editEntriesAssetState;
                if (result == null)
                {
                    result = new ActionState();
                    result.Enabled = (_, _) => false;
                    result.Command = ActionManager.EditEntriesAsset;
                    editEntriesAssetState = result;
                }

                return result;
            }
        }

        public static ActionState EditEntriesUserSpecificSettingsState
        {
            get
            {
                var result = editEntriesUserSpecificSettingsState;
                if (result == null)
                {
                    result = new ActionState();
                    // Both Visible and Enabled always return false for this state.
                    result.Visible = (_, _) => false;
                    result.Enabled = (_, _) => false;
                    result.Command = ActionManager.EditEntriesUserSpecificSettings;
                    editEntriesUserSpecificSettingsState = result;
                }

                return result;
            }
        }

        public static ActionState RSASecurIDMyAccountSettingsState
        {
            get
            {
                var result = rsaSecurIDMyAccountSettingsState;
                if (result == null)
                {
                    result = new ActionState();
                    // Shown only for enterprise data sources of the states' engine; Enabled uses
                    // AllowEnabledEvenOffline, unlike the AllowEnabled checks used elsewhere.
                    result.Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource;
                    result.Enabled = (source, states) => AllowEnabledEvenOffline(states);
                    result.Command = source =>
                    {
                        // A failed enterprise registration check returns silently, before any
                        // settings window is opened.
                        if (!RegistrationManager.ValidateEnterprise())
                        {
                            return;
                        }

                        // Opens the My Information page of the account settings for the engine
                        // that owns the current connection.
                        UIService.ShowMyAccountSettings(Daldevel.RemoteDesktopManager.MyAccountSettingsType.MyInformation, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
                    };
                    rsaSecurIDMyAccountSettingsState = result;
                }
                return result;
            }
        }

        public static ActionState EditDataSourceMFAState
        {
            get
            {
                var result = editDataSourceMFAState;
                if (result == null)
                {
                    result = new ActionState();
                    // The null check on DataSource has to come first, or reading Security would
                    // throw. BRAROVAN sources are excluded even when enterprise and security-capable.
                    result.Visible = (source, states) => states.Engine.DataSource != null && states.Engine.DataSource.Security.IsSupported&& DataSourceManager.IsEnterpriseDataSource(states.Engine) && !states.Engine.DataSource.IsBrarovan;
                    // No Enabled predicate is assigned for this state.
                    result.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise())
                        {
                            return;
                        }

                        // Works on CurrentUIEngine's data source rather than anything taken from
                        // the source argument.
                        ActionManager.EditDataSourceMFA(EngineCurrencyManager.CurrentUIEngine.DataSource);
                    };
                    editDataSourceMFAState = result;
                }
                return result;
            }
        }

        public static ActionState UnParentState
        {
            get
            {
                var result = unParentState;
                if (result == null)
                {
                    result = new ActionState();
                    // Only child-legacy entries or sub-connections can be unparented, and only
                    // when the user may add to the parent group and edit the parent.
                    result.Visible = (source, states) => states.HasConnection && (states.Connection.IsChildLegacy || states.Connection.IsSubConnection) && states.CanAddInParentGroup && states.CanEditParent;
                    // Shares its Enabled rule with ParentState: AllowEnabled, a connection,
                    // check-out and offline-mode permission, and edit rights.
                    result.Enabled = (source, states) => AllowEnabled(states) && states.HasConnection && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && states.CanEdit;
                    // Runs an UnParentConnectionRefactoring through
                    // ActionManager.ExecuteRefactoring on the source's selection.
                    result.Command = source => ActionManager.ExecuteRefactoring(new UnParentConnectionRefactoring(), source);
                    unParentState = result;
                }
                return result;
            }
        }

        public static ActionState ParentState
        {
            get
            {
                var result = parentState;
                if (result == null)
                {
                    result = new ActionState();
                    // Requires one non-root, non-group entry that can become a sub-connection,
                    // sub-connections supported, no global vault and edit rights.
                    result.Visible = (source, states) => states.HasConnection && !states.IsRootSelected && !states.IsGroupSelected && states.IsSubConnectionable && SubConnectionManager.IsSupported && !IsGlobalVault(states) && states.CanEdit;
                    result.Enabled = (source, states) => AllowEnabled(states) && states.HasConnection && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && states.CanEdit;
                    // Runs a ParentConnectionRefactoring through the same
                    // ActionManager.ExecuteRefactoring path as UnParentState.
                    result.Command = source => ActionManager.ExecuteRefactoring(new ParentConnectionRefactoring(), source);
                    parentState = result;
                }
                return result;

            }
        }

        public static ActionState RenameFavoriteCustomFolderState
        {
            get
            {
                var result = renameFavoriteCustomFolderState;
                if (result == null)
                {
                    result = new ActionState();
                    result.Visible = (source, states) =>
                    {
                        // Only tree sources show the item; other connection sources hide it.
                        return source is ITreeConnectionSource;
                    };
                    result.Enabled = (source, states) =>
                    {
                        // Writing must be possible: the states' engine online or writable offline,
                        // not limited mode, and the current data source not read-only; only then
                        // is the custom-folder selection checked.
                        if (states.Engine.IsOnlineOrWritableOffline && !RegistrationManager.IsLimitedMode() && !ConnectionManager.DataSource.IsReadOnly)
                        {
                            return source is ITreeConnectionSource treeSource && treeSource.IsCustomFolderSelected;
                        }
                        return false;
                    };
                    result.Command = source =>
                    {
                        // The source is cast with as, which yields null for a source that is not
                        // an ITreeConnectionSource.
                        ActionManager.BeginCustomFavoriteFolderRename(source as ITreeConnectionSource);
                    };
                    renameFavoriteCustomFolderState = result;
                }
                return result;
            }
        }

        public static ActionState DeleteFavoriteCustomFolderState
        {
            get
            {
                var result = deleteFavoriteCustomFolderState;
                if (result == null)
                {
                    result = new ActionState();
                    result.Visible = (source, states) => source is ITreeConnectionSource;
                    result.Enabled = (source, _) =>
                    {
                        // Reads the global OfflineManager.IsOnlineOrWritableOffline, while
                        // RenameFavoriteCustomFolderState reads the same flag from states.Engine.
                        if (OfflineManager.IsOnlineOrWritableOffline && !RegistrationManager.IsLimitedMode() && !ConnectionManager.DataSource.IsReadOnly)
                        {
                            return source is ITreeConnectionSource treeSource && treeSource.IsCustomFolderSelected;
                        }
                        return false;
                    };
                    result.Command = source =>
                    {
                        // Passes the source cast to ITreeConnectionSource, or null when it is not
                        // a tree source.
                        ActionManager.DeleteFavoriteCustomFolder(source as ITreeConnectionSource);
                    };
                    deleteFavoriteCustomFolderState = result;
                }
                return result;
            }
        }

        public static ActionState OpenWithoutVPNState
        {
            get
            {
                var result = openWithoutVPNState;
                if (result == null)
                {
                    result = new ActionState();
                    // Visible when the VPN items are visible and check-out rules allow acting on
                    // the entry.
                    result.Visible = (source, states) => IsVpnVisible(states) && IsActionAllowedByCheckOut(states);
                    // Needs a connection whose group-combined VPN mode is not None and whose own
                    // VPN is not InProgress. Example: VPN set only via the group combination still
                    // passes while the entry's own mode is not InProgress.
                    result.Enabled = (source, states) => states.HasConnection && states.ConnectionWithGroup != null && states.ConnectionWithGroup.VPN.Mode != VPNMode.None && states.Connection.VPN.Mode != VPNMode.InProgress;
                    // Opens the selected connections with OpenConnectionMode.OpenWithoutVPN.
                    result.Command = source => ActionManager.OpenConnections(OpenConnectionMode.OpenWithoutVPN, source);
                    openWithoutVPNState = result;

                }
                return result;
            }
        }
    }
}
