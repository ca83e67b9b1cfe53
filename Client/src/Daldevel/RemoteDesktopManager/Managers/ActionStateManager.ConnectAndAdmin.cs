/*
 * Builds the menu and toolbar action states for clipboard copy and paste, entry actions such as
 * PAM connect, history, clone, URL opening and serial copy, the edit command, data source
 * administration screens and cloud account sign-in. Each property creates its ActionState on first
 * read with ??= and keeps it in a static field, so later reads return the same instance. Visible
 * and Enabled delegates receive the source and a states snapshot. They combine shared helpers such
 * as IsNotLimitedMode, AllowEnabled and IsNotReadOnlyMode with role, policy and data source
 * checks. Command delegates receive the engine and source and pass the work to ActionManager,
 * ClipboardManager and other managers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using Daldevel.Cloud.ApiWrapper.Models.Rdmo.Folders.MyFolders;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Infrastructure;
using Daldevel.RemoteDesktopManager.Infrastructure.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Localization;
using Daldevel.RemoteDesktopManager.Managers.Rdmo;
using Daldevel.RemoteDesktopManager.Managers.Rdmo.Extensions;
using Daldevel.RemoteDesktopManager.Models.Stores;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.ProtocolSessions.Protocols.Unix.Display;
using Daldevel.RemoteDesktopManager.Rpc;
using Daldevel.RemoteDesktopManager.Rpc.Common;
using Daldevel.RemoteDesktopManager.Tab;
using Daldevel.RemoteDesktopManager.TabWindowing;
using Daldevel.RemoteDesktopManager.UserPreference;
using Daldevel.RemoteDesktopManager.View.Toolbar;
using Daldevel.RemoteDesktopManager.View.Windows;
using Daldevel.RemoteDesktopManager.View.Windows.RDPFile;
using Client.Windows.Result;
using Daldevel.RemoteDesktopManager.Views;
using RemoteDesktopManager.RDPlayer;
using Client.Localization;
using Client.Source.Apps.Vault.PasswordList.Model;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.Cadeau.Utils;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Models.MyDaldevelApi;
using Daldevel.Cloud.ApiWrapper.Models.Rdmo;
using PasswordManagerAccess.Duo;
using Daldevel.Authorization;
using Daldevel.Icy.Extensions;
using Daldevel.RemoteDesktopManager.Business.ExecuteLocations;
using Daldevel.RemoteDesktopManager.Business.Management;
using Daldevel.RemoteDesktopManager.Data.DataSourceSettingsModels;
using Daldevel.RemoteDesktopManager.Projector;
using Daldevel.RemoteDesktopManager.Projector.IPC;
using Client;
using Client.Interfaces.Vault;
using Client.Services;
using Client.Source.Apps.Vault.AttachmentsList.Model;
using Client.Source.Apps.Vault.PasswordList.Controls;
using Client.Source.Utils;
using Client.Templates.Actions;
using Client.Templates.Entries;
using Client.Views.Entries;
using Daldevel.RemoteDesktopManager.Business.VaultManagement;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Rdpd;
using Daldevel.RemoteDesktopManager.Views.Entries.Exit;
using Daldevel.RemoteDesktopManager.Views.Windows;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static internal partial class ActionStateManager
    {
        // Clipboard Actions

        private static ActionState clipboardCopyState;
        /// <summary>
        /// Copy is hidden for PAM and enabled only when the selection may be exported, check-out
        /// allows it and limited mode is off. The command sorts the selected entries by permission
        /// and asks before a partial copy. It strips credentials where passwords may not be
        /// revealed, resolves sensitive values, and then copies through ClipboardManager with the
        /// options from CopyOptionsWindow.
        /// </summary>
        internal static ActionState ClipboardCopyState
        {
            get
            {
                return clipboardCopyState ??= new ActionState()
                {
                    Visible = (_, states) => !states.IsPam,
                    Enabled = (_, states) => CanExportSelectedEntry(states) && IsActionAllowedByCheckOut(states) && IsNotLimitedMode(states),
                    Command = (engine, source) =>
                    {
                        var currentConnections = source.CurrentConnectionsWithGroups;
                        // An empty selection does nothing at all, not even showing the wait
                        // indicator.
                        if (currentConnections.Length != 0)
                        {
                            UIManager.ShowWaitProgress($"{MsgResources.Copying}...");
                            // The finally block hides the wait indicator on every exit, including
                            // the early return when the user declines a partial copy and any
                            // exception.
                            try
                            {
                                var notAllowedConnections = new List<(Connection Connection, SecurityRoleRight SecurityRoleRight)>();
                                var copyableConnections = new List<Connection>();
                                // The checks run in order, and the first failing one sets the
                                // single reason recorded for an entry. For example, an entry whose
                                // password can be viewed but whose role forbids sensitive
                                // information is listed as RestrictedFields even if edit is also
                                // denied. Only entries that pass all three checks are copyable.
                                foreach (var connection in currentConnections)
                                {
                                    if (!ActionManager.CanViewPassword(engine, connection))
                                    {
                                        notAllowedConnections.Add((connection.Clone(true, true), SecurityRoleRight.ConnectionSensitiveDataView));
                                    }
                                    else if (!EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(connection))
                                    {
                                        notAllowedConnections.Add((connection.Clone(true, true), SecurityRoleRight.RestrictedFields));
                                    }
                                    else if (!engine.Security.EnableEdit(connection))
                                    {
                                        notAllowedConnections.Add((connection.Clone(true, true), SecurityRoleRight.ConnectionEdit));
                                    }
                                    else
                                    {
                                        copyableConnections.Add(connection.Clone(true, true));
                                    }
                                }

                                // When every entry is blocked, only this message is shown and no
                                // window lists the individual reasons.
                                if (copyableConnections.Count == 0)
                                {
                                    UIManager.ShowMessage(MsgResources.ThereIsNothingToCopyToTheClipboardMakeSureYouHaveTheAppropriatePermissionsToPerformThisActionOrContactYourAdministrator);
                                }
                                else
                                {
                                    // With 5 selected entries of which 2 are blocked, the window
                                    // receives 3 and 2 and lists the two blocked names one per
                                    // line, each followed by the localized name of the denied
                                    // right.
                                    if (notAllowedConnections.Count > 0)
                                    {
                                        using (var resultWindow = new GenericResultWindow(
                                                   ImageResources.GetSvgLargeImage(SvgNames.Clipboard),
                                                   UIResources.lblClipboard,
                                                   MsgResources.TheFollowingEntriesAreUnableToBeCopiedDueToALackOfPermissionsDoYouWantToContinue,
                                                   copyableConnections.Count,
                                                   notAllowedConnections.Count,
                                                   string.Join("\r\n", notAllowedConnections.Select(c => $"{c.Connection.GetNameFull(engine)} ({LocalizationManager.GetEnumText(c.SecurityRoleRight)})")),
                                                   true, true, false))
                                        {
                                            // Any answer other than Yes, including closing the
                                            // window, abandons the whole copy.
                                            if (resultWindow.Run() != (int)Gtk.ResponseType.Yes)
                                                return;
                                        }
                                    }

                                    // These are clones of the entries taken from
                                    // CurrentConnectionsWithGroups, so the stored objects are never
                                    // changed. Entries whose password may not be revealed lose
                                    // their credentials before anything is resolved or copied.
                                    foreach (var connection in copyableConnections)
                                    {

                                        if (!engine.Security.AllowRevealPassword(connection))
                                        {
                                            connection.ClearCredential();
                                        }
                                    }

                                    // Each ToArray call makes a new array, but the arrays hold the
                                    // same clone objects, so the credentials cleared above and the
                                    // values resolved here are what the dialog and the clipboard
                                    // receive.
                                    ActionManager.ResolveSensitivesAndPasswords(engine, copyableConnections.ToArray());
                                    var copyOptionParameters = OptionManager.Options.CopyOptionParameters;
                                    // The window is built before the DontShowAgain test, so
                                    // window.CopyParameters exists for the copy call whether or
                                    // not the dialog is run.
                                    using var window = new CopyOptionsWindow(copyableConnections.ToArray());
                                    // The wait indicator is hidden while the options dialog may be
                                    // open, and it is shown again only if the copy goes ahead.
                                    UIManager.HideWaitProgress();
                                    // When DontShowAgain is set, the || short-circuits and the
                                    // dialog is never run; otherwise only an Ok answer proceeds.
                                    if (copyOptionParameters.DontShowAgain || window.Run() == (int)Gtk.ResponseType.Ok)
                                    {
                                        UIManager.ShowWaitProgress($"{MsgResources.Copying}...");
                                        // Entries are logged as copied only once the copy is confirmed.
                                        copyableConnections.ForEach(connection => { LogManager.LogConnectionCopied(connection); });
                                        // Every copied entry is logged before
                                        // ClipboardManager.Copy runs, so the log records remain
                                        // even if the copy itself throws.
                                        ClipboardManager.Copy(engine, copyableConnections.ToArray(), null, window.CopyParameters);
                                    }
                                }
                            }
                            finally
                            {
                                UIManager.HideWaitProgress();
                            }
                        }
                    }
                };
            }
        }

        private static ActionState clipboardPasteState;
        /// <summary>
        /// Paste is enabled only in the ordinary connection list, not the favorites, SELROVIA or
        /// opened-connections views, and only while online with add rights on the selected group or
        /// root. Import rights are required unless the private vault is current. A none repository
        /// allows paste only in the private vault, the DisableImportInPrivateVault policy blocks it
        /// there, and the private vault credential policy must also allow it.
        /// </summary>
        internal static ActionState ClipboardPasteState
        {
            get
            {
                return clipboardPasteState ??= new ActionState()
                {
                    Visible = (_, states) => !states.IsPam,
                    Enabled = (_, states) => IsNotLimitedMode(states)
                                             && ConnectionManager.IsReady
                                             && !FavoriteManager.IsCurrent
                                             && !SELROVIAConnectionManager.IsCurrent
                                             && !OpenedConnectionManager.IsCurrent
                                             && !states.Engine.IsOffline
                                             && states.Engine.Security.EnableAdd(states.ConnectionWithGroup, states.IsRootSelected)
                                             && (states.Engine.Role.CanImport || PrivateConnectionManager.IsCurrent)
                                             && (!states.Engine.IsNoneRepository || PrivateConnectionManager.IsCurrent)
                                             && (!PolicyManager.Policy.DisableImportInPrivateVault || !PrivateConnectionManager.IsCurrent)
                                             && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine),
                    Command = (engine, source) =>
                    {
                        // Paste targets the current group, and the list is refreshed only when a
                        // connection comes back, so a null result leaves the view untouched.
                        var connection = ClipboardManager.Paste(engine, source.CurrentGroup);
                        if (connection != null)
                        {
                            ActionManager.RefreshConnections(engine);
                        }
                    }
                };
            }
        }

        // Connection Actions

        private static ActionState connectState;
        /// <summary>
        /// Visible only when the states report that a PAM connection is possible; no Enabled
        /// delegate is set, and the command passes the current connection to PamVaultManager.
        /// </summary>
        internal static ActionState ConnectState
        {
            get
            {
                return connectState ??= new ActionState()
                {
                    Visible = (source, states) => states.CanConnectPam,
                    Command = (engine, source) =>
                    {
                        PamVaultManager.Connect(engine, source.CurrentConnection);
                    }
                };
            }
        }

        private static ActionState viewConnectionHistoryState;
        /// <summary>
        /// Shown only when the role may view history for the selected entry and the data source log
        /// supports version history. It is enabled for a single valid entry, a group or the root,
        /// while online and outside limited mode. In the private vault, the private vault engine's
        /// own log must also support version history.
        /// </summary>
        internal static ActionState ViewConnectionHistoryState
        {
            get
            {
                return viewConnectionHistoryState ??= new ActionState()
                {
                    Visible = (_, states) => states.Engine.Role.CanViewConnectionHistory(states.Connection) && states.Engine.DataSource.Log.IsVersionHistorySupported,
                    Enabled = (_, states) => (states.IsSingle && states.HasValidConnection || states.IsGroupSelected || states.IsRootSelected)
                                             && !states.Engine.IsOffline
                                             && (!IsPrivateVault(states) || EngineCurrencyManager.PrivateVaultEngine.DataSource.Log.IsVersionHistorySupported)
                                             && IsNotLimitedMode(states),
                    Command = (engine, source) =>
                    {
                        // A root selection uses the engine's RootConnection with false; any other
                        // selection uses the current entry with its group and true.
                        if (source.IsConnectionRootSelected)
                        {
                            ActionManager.ViewConnectionHistory(engine, engine.RootConnection, false);
                        }
                        else
                        {
                            ActionManager.ViewConnectionHistory(engine, source.CurrentConnectionWithGroup, true);
                        }
                    }
                };
            }
        }

        private static ActionState cloneConnectionState;
        /// <summary>
        /// Cloning is shown only for an existing, non-root entry that is not PAM and may be edited.
        /// It also needs no cross-department group, an available type and session menu support. The
        /// whole source, not a single entry, is handed to ActionManager.Clone.
        /// </summary>
        internal static ActionState CloneConnectionState
        {
            get
            {
                return cloneConnectionState ??= new ActionState()
                {
                    Visible = (_, states) => !states.IsRootSelected
                                             && states.ConnectionWithGroup != null
                                             && !states.IsPam
                                             && states.CanEdit
                                             && !states.HasCrossDepartmentGroup
                                             && states.IsTypeAvailable
                                             && states.Feature.SessionMenu.IsSupported,
                    Enabled = (_, states) => AllowEnabledEvenOffline(states),
                    Command = (engine, source) => { ActionManager.Clone(source); }
                };
            }
        }

        private static ActionState dataEntryOpenUrlState;
        /// <summary>
        /// For a password list, the data entry and non-empty URL requirements are waived, but a
        /// single selection, the check-out rules and any required check-out still apply.
        /// </summary>
        internal static ActionState DataEntryOpenUrlState
        {
            get
            {
                return dataEntryOpenUrlState ??= new ActionState()
                {
                    Visible = (_, states) => states.CanOpenUrl || IsPasswordList(states),
                    Enabled = (_, states) => (states.IsDataEntry || IsPasswordList(states))
                                             && states.IsSingle
                                             && (!string.IsNullOrEmpty(states.SingleConnection.DataEntry.Url) || IsPasswordList(states))
                                             && IsActionAllowedByCheckOut(states)
                                             && AllowEnabledEvenOffline(states)
                                             && ConnectionStateManager.IsRequiredCheckOutFulfilled(states.Engine, states.CheckoutInfos, states.CheckoutInfo, states.IsGroupSelected),
                    Command = (engine, source) =>
                    {
                        // A null current connection ends the command without any message.
                        var connection = source.CurrentConnection;
                        if (connection is null)
                        {
                            return;
                        }

                        // Enabled does not test execute rights, so the command checks CanExecute
                        // itself and shows an error instead of opening the entry.
                        if (!engine.Role.CanExecute(connection))
                        {
                            UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);
                            return;
                        }

                        // DataEntryConnectionTypeService maps the entry's display mode. Only a
                        // result of NewTab opens a new tab; every other mode opens as a session.
                        ActionManager.ExecuteEntry(connection, DataEntryConnectionTypeService.GetDataEntryDisplayMode(connection.DisplayMode) == ConnectionDisplayMode.NewTab
                            ? OpenConnectionMode.NewTab
                            : OpenConnectionMode.Session, null, engine);
                    }
                };
            }
        }

        private static ActionState dataEntryCopySerialState;
        /// <summary>
        /// Visibility is the only gate here because no Enabled delegate is set, and the command
        /// copies the serial of the current entry with its group.
        /// </summary>
        internal static ActionState DataEntryCopySerialState
        {
            get
            {
                return dataEntryCopySerialState ??= new ActionState()
                {
                    Visible = (_, states) => states.CanCopySerial && AllowEnabledEvenOffline(states),
                    Command = (engine, source) =>
                    {
                        ActionManager.CopySerial(engine, source.CurrentConnectionWithGroup);
                    }
                };
            }
        }

        // Edit Actions

        private static ActionState editState;
        /// <summary>
        /// Defines only Visible and Enabled, with no Command. Edit is hidden on the favorite folder
        /// and disabled when the vault is locked, the engine is read-only or limited mode is on.
        /// </summary>
        internal static ActionState EditState
        {
            get
            {
                return editState ??= new ActionState()
                {
                    Visible = (source, states) => IsEditSupported(states) && !IsFavoriteFolder(source),
                    Enabled = (source, states) => !states.Engine.IsVaultLocked
                                                  && IsNotLimitedMode(states)
                                                  && !states.Engine.IsReadOnly
                                                  && IsEditSupported(states)
                };
            }
        }

        // DataSource ContextMenu Actions

        private static ActionState databaseSettingsState;

        /// <summary>
        /// The data source administration states share one pattern: Visible needs data source
        /// support plus a matching SecurityRoleDataSourceRight, and Enabled needs AllowEnabled and
        /// IsNotReadOnlyMode.
        /// </summary>
        internal static ActionState DatabaseSettingsState
        {
            get
            {
                return databaseSettingsState ??= new ActionState
                {
                    Visible = (_, states) => SupportDataSourceSettings(states)
                                             && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Preferences),
                    Enabled = (_, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
                    Command = (engine, _) => { ActionManager.EditDataSourceSettings(); }
                };
            }
        }

        private static ActionState databasePermissionsState;

        /// <summary>
        /// Permissions does not check a role right. It is shown only to an administrator context
        /// whose data source supports data source permissions.
        /// </summary>
        internal static ActionState DatabasePermissionsState
        {
            get
            {
                return databasePermissionsState ??= new ActionState
                {
                    Visible = (_, states) => SupportSecurity(states) && states.Engine.Context.IsAdministrator && states.Engine.DataSource.Security.IsDataSourcePermissionsSupported,
                    Enabled = (_, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
                    Command = (_, _) => { ActionManager.EditDataSourcePermissions(); }
                };
            }
        }

        private static ActionState usersState;

        /// <summary>
        /// To be enabled, users and user groups also require SupportSecurity on top of the shared
        /// checks.
        /// </summary>
        internal static ActionState UsersState
        {
            get
            {
                return usersState ??= new ActionState
                {
                    Visible = (_, states) => SupportUsers(states)
                                             && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Users),
                    Enabled = (_, states) => AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states),
                    Command = (engine, _) => { ActionManager.EditUsers(); }
                };
            }
        }

        private static ActionState userGroupsState;

        internal static ActionState UserGroupsState
        {
            get
            {
                return userGroupsState ??= new ActionState
                {
                    Visible = (_, states) => SupportRoles(states)
                                             && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Roles),
                    Enabled = (_, states) => AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states),
                    Command = (engine, _) => { ActionManager.EditSecurityGroups(); }
                };
            }
        }

        private static ActionState vaultsManagementState;

        internal static ActionState VaultsManagementState
        {
            get
            {
                // The null test on DataSource comes before reading its Security, and && stops
                // there, so a missing data source hides the action instead of throwing.
                return vaultsManagementState ??= new ActionState
                {
                    Visible = (_, states) => SupportRepository(states)
                                             && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.RepositoryManagement)
                                             && states.Engine.DataSource is not null
                                             && states.Engine.DataSource.Security.IsRepositoryManagementSupported,
                    Enabled = (_, states) => AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states),
                    Command = (engine, _) => { ActionManager.EditRepositories(); }
                };
            }
        }

        private static ActionState licensesState;

        /// <summary>
        /// RegistrationManager decides visibility for the engine, and enabling also requires an
        /// unlocked vault besides the read-only check.
        /// </summary>
        internal static ActionState LicensesState
        {
            get
            {
                return licensesState ??= new ActionState
                {
                    Visible = (_, states) => RegistrationManager.CanShowLicenses(states.Engine),
                    Enabled = (_, states) => IsNotReadOnlyMode(states) && !states.Engine.IsVaultLocked,
                    Command = (engine, _) => { ActionManager.ManageLicenses(engine); }
                };
            }
        }

        private static ActionState daldevelSignInState;
        /// <summary>
        /// Sign-in is shown only while no cloud account is logged in.
        /// </summary>
        internal static ActionState DaldevelSignInState
        {
            get
            {
                return daldevelSignInState ??= new ActionState
                {
                    Visible = (_, _) => !CloudManager.IsLogged,
                    Command = (engine, _) =>
                    {
                        try
                        {
                            // The flag is set for the duration of the sign-in and reset in
                            // finally, so it cannot stay set after a failure, a cancel or an
                            // exception.
                            CloudManager.DisableGoOfflineFromLucidLogin = true;

                            // A false result shows a connection error; a
                            // UserCancelConnectionException is caught below and shows nothing.
                            if (!ActionManager.SignInRDMOAccount(engine))
                            {
                                UIManager.ShowErrorMessage(MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);
                            }
                        }
                        catch (UserCancelConnectionException)
                        {
                            // Do nothing
                        }
                        finally
                        {
                            CloudManager.DisableGoOfflineFromLucidLogin = false;
                        }
                    }
                };
            }
        }

        private static ActionState daldevelCreateAccountState;

        /// <summary>
        /// Create account uses the same visibility test as sign-in, and sign-out and edit account
        /// use the opposite test, so only one pair is shown for any value of CloudManager.IsLogged.
        /// </summary>
        internal static ActionState DaldevelCreateAccountState
        {
            get
            {
                return daldevelCreateAccountState ??= new ActionState
                {
                    Visible = (_, _) => !CloudManager.IsLogged,
                    Command = (_, _) =>
                    {
                        ActionManager.CreateRDMOAccount();
                    }
                };
            }
        }

        private static ActionState daldevelSignOutState;

        /// <summary>
        /// Shown only while an account is logged in; the command ignores the engine and source and
        /// calls SignOutRDMOAccount directly.
        /// </summary>
        internal static ActionState DaldevelSignOutState
        {
            get
            {
                return daldevelSignOutState ??= new ActionState
                {
                    Visible = (_, _) => CloudManager.IsLogged,
                    Command = (_, _) =>
                    {
                        ActionManager.SignOutRDMOAccount();
                    }
                };
            }
        }

        private static ActionState daldevelEditAccountState;

        /// <summary>
        /// Shown only while an account is logged in, like sign-out; the command takes no input from
        /// the engine or source.
        /// </summary>
        internal static ActionState DaldevelEditAccountState
        {
            get
            {
                return daldevelEditAccountState ??= new ActionState
                {
                    Visible = (_, _) => CloudManager.IsLogged,
                    Command = (_, _) =>
                    {
                        ActionManager.EditRDMOAccount();
                    }
                };
            }
        }
    }
}
