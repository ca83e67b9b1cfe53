/*
 * Declares the backup, check-in/check-out, saved-credential, batch-edit, account-security,
 * parenting, favorite-folder and VPN-bypass actions of the partial ActionStateManager class as
 * cached ActionState objects. Each property builds its ActionState on first read and stores it in
 * a backing field declared elsewhere in the class, so later reads return the same instance. An
 * ActionState holds up to three delegates: Visible and Enabled take the source and the current
 * selection states, and Command takes the engine and the source. Because these are delegates, the
 * conditions read the selection each time they are invoked rather than when the object is built.
 */
using Daldevel.Cloud.ApiWrapper.BackendModel;
using Daldevel.Cloud.ApiWrapper.Flurl;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Infrastructure.Services.Data.SecretTemplate;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.View.Service.Web.Model;
using Daldevel.RemoteDesktopManager.View.Service.Web.Requests;
using Daldevel.RemoteDesktopManager.View.Service.Web.Response;
using Daldevel.RPC.Services.Vaults;
using Google.Apis.Drive.v3;
using HtmlAgilityPack;
using System;
using Daldevel.RemoteDesktopManager.View.Service.Web.Services;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.Core.Model;
using Daldevel.Cloud.Core.Model.BackendModel;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Business.Password;
using HttpManager = Daldevel.Utils.HttpUtils;
using SecurityRoleDataSourceRight = Daldevel.RemoteDesktopManager.SecurityRoleDataSourceRight;
using Daldevel.RemoteDesktopManager.Services;
using OpenConnectionMode = Daldevel.RemoteDesktopManager.OpenConnectionMode;
using Daldevel.RemoteDesktopManager.Forms.UserControls;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        #region Action States
        /// <summary>
        /// Log-out entry for the online backup account; it is shown whenever online backup is
        /// enabled, but it can be used only while logged in and when policy does not disable the
        /// online account.
        /// </summary>
        internal static ActionState BackupLogoutState
        {
            get
            {
                // The null-coalescing assignment builds the ActionState only while the backing
                // field is null; afterwards the stored instance is returned.
                return backupLogoutState ?? (backupLogoutState = new ActionState()
                {
                    Visible = (source, states) => OnlineBackupEnabled(states),
                    Enabled = (source, states) => OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount,
                    Command = (engine, source) =>
                    {
                        CloudManager.Logout(true);
                        // The main form's control states are refreshed right after logout, so
                        // entries that check CloudManager.IsLogged (such as this one and the
                        // backup actions below) show the logged-out state.
                        UIManager.FrmMain.SetControlStates();
                    }
                });
            }
        }

        /// <summary>
        /// Only Command is set here; it opens the backup configuration for the engine's current
        /// data source.
        /// </summary>
        internal static ActionState BackupConfigurationState
        {
            get
            {
                return backupConfigurationState ?? (backupConfigurationState = new ActionState()
                {
                    Command = (engine, source) => ActionManager.ViewBackupConfiguration(engine.DataSource)
                });
            }
        }

        /// <summary>
        /// Runs a backup asynchronously for the engine; it uses the same Enabled rule as the
        /// history and restore actions.
        /// </summary>
        internal static ActionState BackupExecuteState
        {
            get
            {
                // Enabled needs a data source that has not expired, plus either local backup or a
                // usable online backup (enabled, logged in, not disabled by policy); for example,
                // with local backup off and online backup on but no login, the action is disabled.
                return backupExecuteState ?? (backupExecuteState = new ActionState()
                {
                    Enabled = (source, states) => !BackupManager.IsDataSourceExpired(states.Engine.DataSource) && ((LocalBackupEnabled(states)) || (OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount)),
                    Command = (engine, source) => ActionManager.ExecuteBackupAsync(engine)
                });
            }
        }

        /// <summary>
        /// Opens the backup history; availability matches the execute and restore actions.
        /// </summary>
        internal static ActionState BackupViewHistoryState
        {
            get
            {
                return backupViewHistoryState ?? (backupViewHistoryState = new ActionState()
                {
                    Enabled = (source, states) => !BackupManager.IsDataSourceExpired(states.Engine.DataSource) && ((LocalBackupEnabled(states)) || (OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount)),
                    Command = (engine, source) => ActionManager.ShowBackupHistory()
                });
            }
        }

        /// <summary>
        /// Opens the restore wizard for the engine; availability matches the execute and history
        /// actions.
        /// </summary>
        internal static ActionState BackupRestoreState
        {
            get
            {
                return backupRestoreState ?? (backupRestoreState = new ActionState()
                {
                    Enabled = (source, states) => !BackupManager.IsDataSourceExpired(states.Engine.DataSource) && ((LocalBackupEnabled(states)) || (OnlineBackupEnabled(states) && CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount)),
                    Command = (engine, source) => ActionManager.ShowBackupRestoreWizard(engine)
                });
            }
        }

        /// <summary>
        /// Check-in for checked-out entries, covering both regular and PAM entries.
        /// </summary>
        internal static ActionState CheckInState
        {
            get
            {
                // The first clause shows the entry only for a non-root, non-PAM selection whose
                // data source supports check-out and that holds a checked-out entry; the current
                // user must own a check-out, or else hold the user-specific-settings admin right
                // with exactly one connection and no group selected. For example, an admin who
                // selects two entries checked out by others has CurrentConnections.Length of 2, so
                // the entry stays hidden unless the PAM or hub clause applies. The hub clause in
                // Enabled does not pass through AllowEnabled.
                return checkInState ?? (checkInState = new ActionState()
                {
                    Visible = (source, states) => !(states.IsRootSelected || !SupportCheckOut(states) || !states.ContainsCheckedOut || states.IsPam || (!states.ContainsCurrentUserCheckOut && (!states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AdministrativeRights_UserSpecificsSettings) || states.CurrentConnections.Length != 1 || states.IsGroupSelected))) || states.CanCheckInPam || (states.Engine.DataSource.IsHub && states.CurrentConnection.Hub.AggregatedUserPermissions.ForceCheckin && states.CheckoutInfo.IsCheckedOut),
                    Enabled = (source, states) => ((states.ContainsCurrentUserCheckOut || states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AdministrativeRights_UserSpecificsSettings) || states.CanCheckInPam) && AllowEnabled(states)) || (states.Engine.DataSource.IsHub && states.CurrentConnection.Hub.AggregatedUserPermissions.ForceCheckin),
                    Command = (engine, source) =>
                    {
                        // The current connection's type decides the path: PAM entries go to
                        // PamVaultManager, and every other entry goes to the generic ActionManager
                        // check-in.
                        if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                        {
                            PamVaultManager.CheckIn(engine, source.CurrentConnection);
                        }
                        else
                        {
                            ActionManager.CheckIn(engine, source);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Check-out for a selection that is not yet checked out by the current user.
        /// </summary>
        internal static ActionState CheckOutState
        {
            get
            {
                // The regular path requires a non-root, non-PAM, non-sealed selection with a
                // check-out-ready entry that the current user has not checked out; CanCheckOutPam
                // shows the entry for PAM entries on its own.
                return checkOutState ?? (checkOutState = new ActionState()
                {
                    Visible = (source, states) => (!states.IsRootSelected && SupportCheckOut(states) && !states.ContainsCurrentUserCheckOut && states.ContainsCheckOutReadyEntry(states.Engine) && states.CanCheckOutChildLegacyConnectionManually && !states.IsPam && !states.IsSealed) || states.CanCheckOutPam,
                    Enabled = (source, states) => AllowEnabled(states),
                    Command = (engine, source) =>
                    {
                        // The same PAM versus regular split as the check-in command.
                        if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                        {
                            PamVaultManager.CheckOut(engine, source.CurrentConnection);
                        }
                        else
                        {
                            ActionManager.CheckOut(engine, source);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Grant check-out is shown only when states.CanGrantCheckout is true.
        /// </summary>
        internal static ActionState GrantCheckOutState
        {
            get
            {
                return grantCheckOutState ?? (grantCheckOutState = new ActionState()
                {
                    Visible = (source, states) => states.CanGrantCheckout,
                    Enabled = (source, states) => AllowEnabled(states),
                    Command = (engine, source) =>
                    {
                        try
                        {
                            // For PAM entries the grant goes through PamVaultManager; other
                            // entries fall back to the regular ActionManager.CheckOut, as the
                            // check-out action does.
                            if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                            {
                                PamVaultManager.GrantCheckOut(engine, source.CurrentConnection);
                            }
                            else
                            {
                                ActionManager.CheckOut(engine, source);
                            }
                        }
                        catch (UserCancelConnectionException ex)
                        {
                            // A user cancel is only logged at debug level and not rethrown, so
                            // cancelling ends the command quietly; any other exception still
                            // propagates.
                            LogManager.LogDebug(ex);
                        }
                    }
                });
            }
        }

        internal static ActionState ChangeSavedHostNameState
        {
            get
            {
                // Enabled returns false for every selection, while Command still passes the source
                // to ActionManager.ChangeSavedHostName.
                return changeSavedHostNameState ?? (changeSavedHostNameState = new ActionState()
                {
                    Enabled = (_, _) => false,
                    Command = (_, source) => ActionManager.ChangeSavedHostName(source)
                });
            }
        }

        internal static ActionState ChangeSavedCredentialState
        {
            get
            {
                return changeSavedCredentialState ?? (changeSavedCredentialState = new ActionState()
                {
                    Enabled = (_, _) => false,
                    Command = (_, source) => ActionManager.ChangeSavedCredential(source)
                });
            }
        }

        /// <summary>
        /// Command is a method group, so ActionManager.ResetAllSavedCredentials must match the
        /// (engine, source) command signature directly.
        /// </summary>
        internal static ActionState ResetAllSavedCredentialsState
        {
            get
            {
                return resetAllSavedCredentialsState ?? (resetAllSavedCredentialsState = new ActionState()
                {
                    Enabled = (_, _) => false,
                    Command = ActionManager.ResetAllSavedCredentials
                });
            }
        }

        internal static ActionState ResetAllSavedPasswordsState
        {
            get
            {
                return resetAllSavedPasswordsState ?? (resetAllSavedPasswordsState = new ActionState()
                {
                    Enabled = (_, _) => false,
                    Command = ActionManager.ResetAllSavedPasswords
                });
            }
        }

        /// <summary>
        /// Only the enabled state is set for the batch-edit menu, with the same CanUseBatchEdit
        /// rule as the general settings item, so the menu and that item are enabled together.
        /// </summary>
        internal static ActionState BatchEditMenuState
        {
            get
            {
                return batchEditMenuState ?? (batchEditMenuState = new ActionState()
                {
                    Enabled = (source, states) => CanUseBatchEdit(states),
                });
            }
        }

        internal static ActionState EditEntriesGeneralSettingsState
        {
            get
            {
                return editEntriesGeneralSettingsState ?? (editEntriesGeneralSettingsState = new ActionState()
                {
                    Enabled = (source, states) => CanUseBatchEdit(states),
                    Command = ActionManager.EditEntriesGeneralSettings
                });
            }
        }

        /// <summary>
        /// Hidden when the selection is a data entry, since session-type settings are offered only
        /// for other entries.
        /// </summary>
        internal static ActionState EditEntriesSessionTypeSettingsState
        {
            get
            {
                return editEntriesSessionTypeSettingsState ?? (editEntriesSessionTypeSettingsState = new ActionState()
                {
                    Visible = (source, states) => !states.IsDataEntry,
                    Enabled = (_, _) => false,
                    Command = ActionManager.EditEntriesSessionTypeSettings
                });
            }
        }

        internal static ActionState EditEntriesAssetState
        {
            get
            {
                return editEntriesAssetState ?? (editEntriesAssetState = new ActionState()
                {
                    Enabled = (_, _) => false,
                    Command = ActionManager.EditEntriesAsset
                });
            }
        }

        /// <summary>
        /// Both Visible and Enabled return false, so this item is neither shown nor usable whatever
        /// the selection.
        /// </summary>
        internal static ActionState EditEntriesUserSpecificSettingsState
        {
            get
            {
                return editEntriesUserSpecificSettingsState ?? (editEntriesUserSpecificSettingsState = new ActionState()
                {
                    Visible = (_, _) => false,
                    Enabled = (_, _) => false,
                    Command = ActionManager.EditEntriesUserSpecificSettings
                });
            }
        }

        /// <summary>
        /// Shown only for enterprise data sources; AllowEnabledEvenOffline keeps it usable when the
        /// data source is offline.
        /// </summary>
        internal static ActionState RSASecurIDMyAccountSettingsState
        {
            get
            {
                return rsaSecurIDMyAccountSettingsState ?? (rsaSecurIDMyAccountSettingsState = new ActionState()
                {
                    Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource,

                    Enabled = (source, states) => AllowEnabledEvenOffline(states),

                    Command = (engine, source) =>
                    {
                        // If the enterprise registration check fails, the command returns before
                        // opening any settings window.
                        if (!RegistrationManager.ValidateEnterprise())
                        {
                            return;
                        }

                        // Opens the account settings on the vault security question page for this
                        // engine.
                        Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.VaultSecurityQuestion, engine);
                    }

                });
            }
        }

        /// <summary>
        /// No Enabled delegate is set, so only visibility is restricted here.
        /// </summary>
        internal static ActionState EditDataSourceMFAState
        {
            get
            {
                // The DataSource null check comes first, and && short-circuits, so Security is
                // never read on a null data source.
                return editDataSourceMFAState ?? (editDataSourceMFAState = new ActionState()
                {
                    Visible = (source, states) => states.Engine.DataSource != null && states.Engine.DataSource.Security.IsSupported && DataSourceManager.IsEnterpriseDataSource(states.Engine) && !states.Engine.DataSource.IsBrarovan,

                    Command = (engine, source) =>
                    {
                        if (!RegistrationManager.ValidateEnterprise())
                        {
                            return;
                        }

                        ActionManager.EditDataSourceMFA(engine.DataSource);
                    }

                });
            }
        }

        /// <summary>
        /// Removes an entry from its parent through UnParentConnectionRefactoring.
        /// </summary>
        internal static ActionState UnParentState
        {
            get
            {
                return unParentState ?? (unParentState = new ActionState()
                {
                    Visible = (source, states) =>
                    {
                        // Only child-legacy entries or sub-connections of a valid connection
                        // qualify; for them, visibility also requires the rights to add to the
                        // parent's group and to edit the parent, and every other selection is
                        // hidden.
                        if (states.HasValidConnection && (states.Connection.IsChildLegacy || states.Connection.IsSubConnection))
                        {
                            return states.CanAddInParentGroup && states.CanEditParent;
                        }

                        return false;
                    },

                    Enabled = (source, states) => AllowEnabled(states) && states.HasValidConnection && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && states.CanEdit,

                    Command = (engine, source) => ActionManager.ExecuteRefactoring(new UnParentConnectionRefactoring(), source)
                });
            }
        }

        /// <summary>
        /// Makes the selected entry a sub-connection through ParentConnectionRefactoring; it needs
        /// a single non-root, non-group entry that can become a sub-connection, sub-connection
        /// support, a vault that is not global, and edit rights.
        /// </summary>
        internal static ActionState ParentState
        {
            get
            {
                return parentState ?? (parentState = new ActionState()
                {
                    Visible = (source, states) => states.HasValidConnection && !states.IsRootSelected && !states.IsGroupSelected && states.IsSubConnectionable && SubConnectionManager.IsSupported && !IsGlobalVault(states) && states.CanEdit,

                    Enabled = (source, states) => AllowEnabled(states) && states.HasValidConnection && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && states.CanEdit,

                    Command = (engine, source) => ActionManager.ExecuteRefactoring(new ParentConnectionRefactoring(), source)
                });
            }
        }

        /// <summary>
        /// Rename is shown for any tree source, but it is enabled only when a custom favorite
        /// folder is selected.
        /// </summary>
        internal static ActionState RenameFavoriteCustomFolderState
        {
            get
            {
                // The pattern match binds sourceTree only after the type test succeeds, so
                // IsCustomFolderSelected is read on a tree source; online or writable-offline
                // state comes from the engine here.
                return renameFavoriteCustomFolderState ?? (renameFavoriteCustomFolderState = new ActionState()
                {
                    Visible = (source, _) => source is ITreeConnectionSource,

                    Enabled = (source, states) 
                        => states.Engine.IsOnlineOrWritableOffline && !RegistrationManager.IsLimitedMode(states.Engine) && !ConnectionManager.DataSource.IsReadOnly && source is ITreeConnectionSource sourceTree
                            && sourceTree.IsCustomFolderSelected,

                    Command = (engine, source) => ActionManager.BeginCustomFavoriteFolderRename(engine, source as ITreeConnectionSource)
                });
            }
        }

        /// <summary>
        /// Deletion has the same conditions as renaming, except that the online or writable-offline
        /// check reads OfflineManager instead of the engine.
        /// </summary>
        internal static ActionState DeleteFavoriteCustomFolderState
        {
            get
            {
                // Command passes source with as, which gives null for a source that is not a tree
                // source; Enabled already requires a tree source.
                return deleteFavoriteCustomFolderState ?? (deleteFavoriteCustomFolderState = new ActionState()
                {
                    Visible = (source, _) => source is ITreeConnectionSource,

                    Enabled = (source, states) 
                        => OfflineManager.IsOnlineOrWritableOffline && !RegistrationManager.IsLimitedMode(states.Engine) && !ConnectionManager.DataSource.IsReadOnly && source is ITreeConnectionSource sourceTree
                            && sourceTree.IsCustomFolderSelected,

                    Command = (engine, source) => ActionManager.DeleteFavoriteCustomFolder(source as ITreeConnectionSource)
                });
            }
        }

        /// <summary>
        /// Opens the selected connections in OpenConnectionMode.WithoutVpn, which bypasses the VPN
        /// that would otherwise be used.
        /// </summary>
        internal static ActionState OpenWithoutVPNState
        {
            get
            {
                // Enabled needs an effective VPN mode other than None on ConnectionWithGroup and
                // an entry whose own VPN mode is not Inherited; for example, an entry set to
                // Inherited under a group with a VPN stays disabled.
                return openWithoutVPNState ?? (openWithoutVPNState = new ActionState()
                {
                    Visible = (source, states) => IsVpnVisible(states) && IsActionAllowedByCheckOut(states),

                    Enabled = (source, states) => states.HasValidConnection && states.ConnectionWithGroup != null && states.ConnectionWithGroup.VPN.Mode != VPNMode.None && states.Connection.VPN.Mode != VPNMode.Inherited,

                    Command = (engine, source) => ActionManager.OpenConnections(engine, OpenConnectionMode.WithoutVpn, source)
                });
            }
        }
        #endregion
    }
}
