/*
 * Part of the static ActionStateManager, these members come in sets for one action each: Visible
 * and Enabled predicates that read a ConnectionControlStates snapshot and global managers
 * (OptionManager, PolicyManager, CloudManager, LauncherManager), and handlers that take a
 * ConnectionEngine and an IConnectionSource and mostly hand off to ActionManager, PamVaultManager
 * or UIManager. The predicates only compute booleans and change nothing. CopyToClipboard carries
 * most of the logic. It splits the selection by permission and asks the user to confirm when some
 * entries are refused. It then blanks credentials on copies the user may not reveal, shows the
 * copy options, logs each entry and puts the entries on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        /// <summary>
        /// Copies the current selection, groups included, to the clipboard. Each step works on
        /// clones, so the stored entries are never altered. Exits quietly on an empty selection, on
        /// refusal by the user, or when nothing is permitted.
        /// </summary>
        private static void CopyToClipboard(ConnectionEngine engine, IConnectionSource source)
        {
            var connections = source.CurrentConnectionsWithGroups;
            // This return comes before the wait progress is shown, so no progress indicator is
            // left open that would need hiding.
            if (connections.Length == 0)
            {
                return;
            }

            // The progress is shown before the try, so the finally always pairs it with a hide. It
            // is also hidden while the options dialog is open and shown again after.
            UIManager.ShowWaitProgress(MsgResources.Copying + "...", null);
            try
            {
                // Each refused entry is stored with the first right it failed. The checks below
                // run in a fixed order, so an entry appears once with a single reason.
                var deniedConnections = new List<(Connection Connection, SecurityRoleRight Right)>();
                var allowedConnections = new List<Connection>();
                // Each entry lands in exactly one of the two lists. For example, an entry that
                // passes the view-password check but fails the sensitive-information check is
                // listed once, under ViewSensitiveInformation, and the edit check is never run for
                // it.
                foreach (var connection in connections)
                {
                    if (!ActionManager.CanViewPassword(engine, connection, false))
                    {
                        deniedConnections.Add((connection.Clone(true, true), SecurityRoleRight.ViewPassword));
                    }
                    else if (!EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(connection))
                    {
                        deniedConnections.Add((connection.Clone(true, true), SecurityRoleRight.ViewSensitiveInformation));
                    }
                    else if (!engine.Security.EnableEdit(connection))
                    {
                        deniedConnections.Add((connection.Clone(true, true), SecurityRoleRight.Edit));
                    }
                    else
                    {
                        allowedConnections.Add(connection.Clone(true, true));
                    }
                }

                // This is reached when the selection was non-empty but every entry was refused.
                // The finally still hides the progress after the message.
                if (allowedConnections.Count == 0)
                {
                    UIManager.ShowMessage(MsgResources.ThereIsNothingToCopyToTheClipboardMakeSureYouHaveTheAppropriatePermissionsToPerformThisActionOrContactYourAdministrator);
                    return;
                }

                // The confirmation window only appears when the selection is mixed. If all entries
                // are allowed, the flow goes straight on without a prompt.
                if (deniedConnections.Count > 0)
                {
                    // Builds one line per refused entry: its full name, then the localized name of
                    // the failed right in parentheses. The lines are joined with CRLF.
                    var deniedList = string.Join("\r\n", deniedConnections.Select(c => c.Connection.GetNameFull(engine) + " (" + LocalizationManager.GetEnumText(c.Right) + ")"));
                    // The window is given both counts and the text list, so the user sees how many
                    // entries will be copied and how many skipped.
                    using (var resultWindow = new Client.Windows.Result.GenericResultWindow(ImageResources.GetSvgLargeImage(SvgNames.Clipboard), UIResources.lblClipboard, MsgResources.TheFollowingEntriesAreUnableToBeCopiedDueToALackOfPermissionsDoYouWantToContinue, allowedConnections.Count, deniedConnections.Count, deniedList, true, true, false))
                    {
                        // Any answer other than Yes aborts the whole copy, including closing the
                        // window. Nothing has been logged or copied at this point.
                        if (resultWindow.Run() != (int)Gtk.ResponseType.Yes)
                        {
                            return;
                        }
                    }
                }

                // An entry may pass the view-password check and still not allow revealing its
                // password. It is then copied with its credential cleared on its clone, so the
                // stored object keeps it.
                foreach (var connection in allowedConnections)
                {
                    if (!engine.Security.AllowRevealPassword(connection, false))
                    {
                        connection.ClearCredential();
                    }
                }

                // Resolution runs after the credentials are cleared, so clones stripped above are
                // resolved without their credential.
                ActionManager.ResolveSensitivesAndPasswords(engine, allowedConnections.ToArray());
                // The options are read before the dialog is built. When DontShowAgain is set, the
                // dialog is still created but never run, and its CopyParameters are what gets
                // passed to the copy.
                var copyParameters = OptionManager.Options.CopyOptionParameters;
                using (var copyOptionsWindow = new Client.Windows.CopyOptionsWindow(allowedConnections.ToArray()))
                {
                    // The progress is hidden before the modal options dialog, so the two are not
                    // on screen together.
                    UIManager.HideWaitProgress();

                    // Short-circuit evaluation means Run is called only when DontShowAgain is
                    // false. Any result other than Ok from that dialog ends the action without
                    // logging or copying.
                    if (!copyParameters.DontShowAgain && copyOptionsWindow.Run() != (int)Gtk.ResponseType.Ok)
                    {
                        return;
                    }

                    UIManager.ShowWaitProgress(MsgResources.Copying + "...", null);
                    // Entries are logged as copied only once the copy is confirmed.
                    allowedConnections.ForEach(connection => LogManager.LogConnectionCopied(engine, connection));
                    // The parameters come from the options window, not from the copyParameters
                    // local, which is used only for the DontShowAgain test.
                    ClipboardManager.Copy(engine, allowedConnections.ToArray(), null, copyOptionsWindow.CopyParameters);
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// All seven conditions must hold. A root selection, a missing entry, a PAM entry, a lack
        /// of edit right, a cross-department group, an unavailable type or an unsupported session
        /// menu each disable it. The source argument is not used.
        /// </summary>
        private static bool CopyEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return !states.IsRootSelected 
                && states.ConnectionWithGroup != null 
                && !states.IsPam 
                && states.CanEdit
                && !states.HasCrossDepartmentGroup 
                && states.IsTypeAvailable
                && states.Feature.SessionMenu.IsSupported;
        }

        private static bool CopyVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return states.IsRDMUsableEvenOffline;
        }

        /// <summary>
        /// Despite the name, this calls ActionManager.DuplicateConnection with the whole source.
        /// </summary>
        private static void Copy(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.DuplicateConnection(engine, source);
        }

        private static bool ConnectPamEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return states.CanConnectPam;
        }

        /// <summary>
        /// Acts on the single CurrentConnection even when more than one entry is selected.
        /// </summary>
        private static void ConnectPam(ConnectionEngine engine, IConnectionSource source)
        {
            PamVaultManager.Connect(engine, source.CurrentConnection);
        }

        private static bool DataSourceSettingsVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Needs both data-source-settings support and the ManageDataSource right; either one
            // missing hides the item.
            return SupportDataSourceSettings(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageDataSource);
        }

        private static bool DataSourceSettingsEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabled(states) && IsNotReadOnlyMode(states);
        }

        private static void DataSourceSettings(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.DataSourceSystemSettings(engine);
        }

        private static bool DataSourceSettingsNavigateToUrlVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Shown either when the entry has a URL that can be opened or when it is a password
            // list.
            return states.CanOpenUrl || IsPasswordList(states);
        }

        private static bool CloneEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Requires a single selection of a data entry or password list. Data entries also need
            // a non-empty DataEntry.Url, which is read only after IsSingle has passed. Password
            // lists skip that URL test. For example, a single data entry with an empty Url that is
            // not a password list yields false. The checkout and offline rules must also pass.
            return (states.IsDataEntry || IsPasswordList(states)) && states.IsSingle
                   && (string.IsNullOrEmpty(states.SingleConnection.DataEntry.Url) == false || IsPasswordList(states))
                   && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states)
                   && ConnectionStateManager.IsRequiredCheckOutFulfilled(states.Engine, states.CheckoutInfos, states.CheckoutInfo, states.IsGroupSelected);
        }

        /// <summary>
        /// Despite the name, this executes the current entry rather than duplicating it.
        /// </summary>
        private static void Clone(ConnectionEngine engine, IConnectionSource source)
        {
            var connection = source.CurrentConnection;
            if (connection == null)
            {
                return;
            }

            // The role's execute right is checked here, at run time. Failing it shows an error
            // instead of executing.
            if (!engine.Role.CanExecute(connection))
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);
                return;
            }
            // The open mode comes from the entry's display mode: Session maps to Embedded, and
            // every other value maps to External.
            ActionManager.ExecuteEntry(engine, connection, DataEntryConnectionTypeService.GetDataEntryDisplayMode(connection.DisplayMode) == ConnectionDisplayMode.Session ? OpenConnectionMode.Embedded : OpenConnectionMode.External);
        }

        private static bool CopySerialEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return states.CanCopySerial && AllowEnabledEvenOffline(states);
        }

        private static void CopySerial(ConnectionEngine engine, IConnectionSource source)
        {
            // Unlike most handlers here, this passes CurrentConnectionWithGroup.
            ActionManager.CopySerial(engine, source.CurrentConnectionWithGroup);
        }

        private static bool DataSourcePermissionsVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Shown only to administrators, and only when both security support and data-source
            // permissions are available.
            return SupportSecurity(states) && states.Engine.Context.IsAdministrator && states.Engine.DataSource.Security.IsDataSourcePermissionsSupported;
        }

        private static bool DataSourcePermissionsEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabled(states) && IsNotReadOnlyMode(states);
        }

        private static void DataSourcePermissions(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.DataSourceSystemPermissions();
        }

        private static bool CreateRDMOAccountVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // The create and sign-in items are shown only while signed out. The sign-out and edit
            // items below use the opposite test, so the two pairs never show together.
            return CloudManager.IsLogged == false;
        }

        private static void CreateRDMOAccount(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.CreateRDMOAccount();
        }

        private static bool SignInRDMOAccountVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return CloudManager.IsLogged == false;
        }

        /// <summary>
        /// The flag set at the start is reset in the finally, so it holds only for the duration of
        /// the sign-in, whether that returns, fails or throws.
        /// </summary>
        private static void SignInRDMOAccount(ConnectionEngine engine, IConnectionSource source)
        {
            try
            {
                CloudManager.DisableGoOfflineFromLucidLogin = true;
                // A false result means the sign-in failed and shows a connection error. A
                // UserCancelConnectionException is swallowed with no message. Any other exception
                // propagates after the flag is reset.
                if (!ActionManager.SignInRDMOAccount(engine))
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);
                }
            }
            catch (UserCancelConnectionException)
            {
            }
            finally
            {
                CloudManager.DisableGoOfflineFromLucidLogin = false;
            }
        }

        private static bool SignOutRDMOAccountVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return CloudManager.IsLogged;
        }

        private static void SignOutRDMOAccount(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.SignOutRDMOAccount();
        }

        private static bool EditRDMOAccountVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return CloudManager.IsLogged;
        }

        private static void EditRDMOAccount(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.EditRDMOAccount();
        }

        private static bool EditEntryEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Same support test as the visibility rule, but disabled while a favorite folder is
            // the source.
            return IsEditSupported(states) && !IsFavoriteFolder(source);
        }

        private static bool EditEntryVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Hidden when the vault is locked, in limited mode, or when the engine is read-only.
            return states.Engine.IsVaultLocked == false && IsNotLimitedMode(states) && !states.Engine.IsReadOnly && IsEditSupported(states);
        }

        private static bool VaultManagementVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // DataSource is tested for null before its Security is read, so a missing data source
            // just hides the item.
            return SupportRepository(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageRepository) && states.Engine.DataSource != null && states.Engine.DataSource.Security.IsRepositoryManagementSupported;
        }

        private static bool VaultManagementEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states);
        }

        private static void VaultManagement(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.VaultsManagement(engine);
        }

        private static bool ManageLicensesVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return RegistrationManager.CanShowLicenses(states.Engine);
        }

        private static bool ManageLicensesEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Licenses stay visible under RegistrationManager's rule, but are disabled in
            // read-only mode or while the vault is locked.
            return IsNotReadOnlyMode(states) && states.Engine.IsVaultLocked == false;
        }

        private static void ManageLicenses(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ManageLicenses(engine);
        }

        private static bool UsersManagementVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return SupportUsers(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageUser);
        }

        private static bool UsersManagementEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Users, user groups and vault management share one enabling rule. Each has its own
            // visibility right: ManageUser, ManageRole or ManageRepository.
            return AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states);
        }

        private static void UsersManagement(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.UsersManagement(engine);
        }

        private static bool UserGroupsManagementVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return SupportRoles(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageRole);
        }

        private static bool UserGroupsManagementEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states);
        }

        private static void UserGroupsManagement(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.UserGroupsManagement(engine);
        }

        private static bool DeleteEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // A PAM entry can be deleted only if its data source supports PAM deletion. Pam is not
            // read for non-PAM entries because of the short-circuit. Delete is never enabled in
            // the favorites vault.
            return (states.IsPam == false || states.Engine.DataSource.Pam.IsDeleteSupported) && states.Feature.Delete.IsSupported && IsFavoritesVault == false;
        }

        private static bool DeleteVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Visibility needs three groups to hold. First, something is selected. Second, delete
            // is permitted and the engine is writable with no cross-department group. Third, comes
            // the checkout rule.
            return states.IsRDMUsableEvenOffline && IsFavoritesVault == false && (states.CurrentConnections.Length != 0 || source.CurrentGroupConnection != null) &&
                   (states.Engine.Security.EnableDelete(states.ConnectionWithGroup) && states.Engine.IsReadOnly == false && states.HasCrossDepartmentGroup == false) &&
                   (states.CheckoutInfos.All(c => c.IsCheckedOutByOtherUser(states.Engine.Context.User.UserID) == false) || states.IsGroupSelected ||
                    states.IsRootSelected || states.Engine.IsAdminOrVaultOwner);
        }

        private static void Delete(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.DeleteConnections(engine, source);
        }

        public static void ShowBlog(ConnectionEngine engine, IConnectionSource source)
        {
            // These Show handlers ignore both arguments and call the matching ActionManager
            // method.
            ActionManager.ShowBlog();
        }

        public static void ShowAcademy(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ShowAcademy();
        }

        public static void ShowForum(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ShowForum();
        }

        public static void ShowHelp(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ShowHelp();
        }

        public static void ShowHome(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ShowHome();
        }

        public static bool OpenedConnectionsVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // The opened-connections, favorites and SELROVIA tabs are never shown in launcher mode, or
            // when only the shared vault is shown. Each also needs its layout option.
            return LauncherManager.IsLauncher == false && OptionManager.Options.UILayoutOption.ShowTabOpenedConnections && !ActionStateManager.ShowOnlySharedVault(states);
        }

        static void ShowOpenedConnections(ConnectionEngine engine, IConnectionSource source)
        {
            // Switches the global UIManager.ViewMode. The engine and source are not used.
            UIManager.ViewMode = ViewMode.OpenedConnections;
        }

        public static bool FavoritesVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Same rule as the opened-connections tab, but favorites also need
            // FavoriteManager.AllowLocalFavorites.
            return LauncherManager.IsLauncher == false && OptionManager.Options.UILayoutOption.ShowTabFavorites && FavoriteManager.AllowLocalFavorites && !ActionStateManager.ShowOnlySharedVault(states);
        }

        static void ShowFavorites(ConnectionEngine engine, IConnectionSource source)
        {
            UIManager.ViewMode = ViewMode.Favorites;
        }

        public static bool SelroviaVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return LauncherManager.IsLauncher == false && OptionManager.Options.UILayoutOption.ShowTabSELROVIA && !ActionStateManager.ShowOnlySharedVault(states);
        }

        static void SelroviaShow(ConnectionEngine engine, IConnectionSource source)
        {
            UIManager.ViewMode = ViewMode.SELROVIA;
        }

        public static bool OpenConnectionVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Adds CurrentConnectionSupported on top of the states-only overload of the same name.
            return ActionStateManager.OpenConnectionVisible(states) && states.CurrentConnectionSupported;
        }

        public static bool OpenConnectionEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.OpenConnectionEnabled(states);
        }

        public static void OpenConnection(ConnectionEngine engine, IConnectionSource source)
        {
            // Opens through ExternalApp mode, the same call JumpToSession makes without its extra
            // flags.
            ActionManager.OpenConnections(engine, OpenConnectionMode.ExternalApp, source);
        }

        public static bool OpenConnectionWithParameterVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Hidden when policy disables open-with-parameters, when the entry is sealed, or when
            // checkout or offline rules forbid it.
            return states.SupportOpen && IsActionAllowedByCheckOut(states) && !PolicyManager.Policy.DisableOpenWithParameters && AllowEnabledEvenOffline(states) && !states.IsSealed;
        }

        public static bool OpenWithNewCredentialsVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Governed by the same policy flag as open-with-parameters. Also hidden in the global
            // vault and for non-session entries.
            return states.IsSessionType && !PolicyManager.Policy.DisableOpenWithParameters && !ActionStateManager.IsGlobalVault(states);
        }

        public static bool JumpToSessionVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // All three jump flags and non-limited mode must hold.
            return states.JumpVisible && states.JumpEnabled && states.HasJumpSession && ActionStateManager.IsNotLimitedMode(states);
        }

        public static void JumpToSession(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.OpenConnections(engine, OpenConnectionMode.ExternalApp, source, false, true);
        }

        public static bool OpenVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // && binds tighter than ||, so CanViewPam alone makes this true. The document-type
            // lookup runs only for a non-group document selection, and its SupportView decides
            // that branch.
            return states.IsDocument && !states.IsGroupSelected && DocumentTypeManager.Find(states.Engine, states.CurrentConnection.Document.DocumentType, states.CurrentConnection.Document.ConnectionSubType).SupportView || states.CanViewPam;
        }

        public static bool OpenEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Needs a single document, group or viewable PAM entry. Then either branch suffices:
            // online with AllowEnabled, or the offline-capable checks. The second branch is tried
            // whenever the first is false, online or not.
            return (states.IsDocument || states.IsGroupSelected || states.CanViewPam) && states.IsSingle &&
                   (!states.Engine.IsOffline && ActionStateManager.AllowEnabled(states) ||
                    (ActionStateManager.IsActionAllowedInOfflineMode(states) && OfflineManager.CanOpenDocumentInOfflineMode(states.Engine, states.CurrentConnection) && AllowEnabledEvenOffline(states)));
        }

        public static void Open(ConnectionEngine engine, IConnectionSource source)
        {
            // PAM entries are viewed through PamVaultManager. Everything else opens in
            // ViewDocument mode, with the group-selected flag passed along.
            if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                PamVaultManager.ViewDocument(engine, source.CurrentConnection);
            else
                ActionManager.OpenConnections(engine, OpenConnectionMode.ViewDocument, source, source.IsGroupSelected);
        }

        public static bool CodeEditorVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Requires the right to view the embedded script and the edit right, along with the
            // offline rule.
            return AllowEnabledEvenOffline(states) && states.CanViewEmbeddedScript && states.CanEdit;
        }

        public static void CodeEditor(ConnectionEngine engine, IConnectionSource source)
        {
            // PAM entries take the same path as Open. Other entries show their embedded script in
            // a read-only editor, so nothing is written back.
            if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                PamVaultManager.ViewDocument(engine, source.CurrentConnection);
            else
            {
                using (var win = new Client.Windows.CodeEditorWindow(ImageResources.GetSvgLargeImage(SvgNames.TextCode), UIResources.gbEditor))
                {
                    win.Editor.Source = source.CurrentConnection.Script.EmbeddedScript;
                    win.ReadOnly = true;
                    win.Run();
                }
            }
        }

        public static bool CloseConnectionVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Never shown for data entries; the other three conditions must also hold.
            return states.IsDataEntry == false && states.CanCloseConnection && ActionStateManager.IsNotLimitedMode(states) && states.CurrentConnectionSupported;
        }

        public static bool FullScreenVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // HasValidConnection is checked before Connection's type is used for the full-screen
            // lookup.
            return ActionStateManager.IsNotLimitedMode(states) && states.IsSingle && states.HasValidConnection
                   && ConnectionTypeManager.SupportFullScreen(states.Engine, states.Connection.ConnectionType, states.Connection.ConnectionSubType)
                   && ActionStateManager.IsActionAllowedByCheckOut(states);
        }

        public static bool OpenConnectionCloseTabWhenDoneVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // This item, the VDI new-session item and the embedded and external enabled rules all
            // defer to CanOpen.
            return CanOpen(states);
        }

        public static void OpenConnectionCloseTabWhenDone(ConnectionEngine engine, IConnectionSource source)
        {
            // Uses ExternalNative mode, unlike OpenConnection's ExternalApp.
            ActionManager.OpenConnections(engine, OpenConnectionMode.ExternalNative, source);
        }

        public static bool OpenConnectionOptionVDIMultipleModeVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.IsNotLimitedMode(states) && states.IsSingle && states.HasValidConnection && states.IsSessionType && states.SupportOpen &&
                   IsActionAllowedByCheckOut(states);
        }

        public static bool OpenConnectionOptionVDINewSessionVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return CanOpen(states);
        }

        public static void OpenConnectionOptionVDINewSession(ConnectionEngine engine, IConnectionSource source)
        {
            // Does nothing when the source is null or its CurrentConnections list is null.
            if (source?.CurrentConnections != null)
            {
                var c = source.CurrentConnection;
                // Continues only when ProcessStatus returns true for the current entry.
                if (ConnectionStatusUIManager.ProcessStatus(engine, c, true))
                {
                    // The user picks a template. A null result ends the action with nothing
                    // opened.
                    var newCon = TemplateService.SelectTemplate(engine, false, null, false, true);

                    if (newCon != null)
                    {
                        // Copies settings from the selected entry onto the new template-based
                        // entry. The boolean arguments choose which groups are copied.
                        TemplateService.ApplySpecificSettingsToTemplate(engine, newCon, c, true, true, true, true, false, true, false, true, false, true, true, true, false, true, true);

                        // The new entry is marked as allowing multiple connections, and both
                        // template flags are cleared on it before it is opened in ExternalApp
                        // mode.
                        newCon.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;

                        newCon.SharedTemplate = false;
                        newCon.LocalTemplate = false;

                        ActionManager.OpenConnection(engine, newCon, new OpenConnectionParameter(OpenConnectionMode.ExternalApp));
                    }
                }
            }
        }

        public static bool EditVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Hidden for entries from an external repository even when editing is supported.
            return !states.IsExternalRepository && IsEditSupported(states);
        }

        public static bool EditEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Defers to the overload that takes the source too, so source-dependent rules are
            // applied there.
            return ActionStateManager.IsEditEnabled(states, source);
        }

        public static void Edit(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.EditConnection(engine, source);
        }

        public static bool EditRootSettingsVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Hidden in the Clipboard and MultiTab view modes, while favorites are current, and
            // without the ManageRootFolder right. DataSource is checked for null before its
            // Feature is read.
            return UIManager.ViewMode != ViewMode.Clipboard && UIManager.ViewMode != ViewMode.MultiTab && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageRootFolder) && !FavoriteManager.IsCurrent && states.Engine.DataSource != null && states.Engine.DataSource.Feature.Root.IsSupported;
        }

        public static bool EditRootSettingsEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Visibility uses the ManageRootFolder right, while enabling uses the role's
            // CanEditRoot, so the item can appear yet stay disabled.
            return AllowEnabledEvenOffline(states) && states.Engine.Role.CanEditRoot;
        }

        public static void EditRootSettings(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.EditRootSettings(engine);
        }

        public static bool OpenEmbeddedVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // The embedded and external items differ only in which support flag they test. Both
            // also require non-limited mode and checkout permission.
            return ActionStateManager.IsNotLimitedMode(states) && states.SupportOpenEmbedded && ActionStateManager.IsActionAllowedByCheckOut(states);
        }

        public static bool OpenEmbeddedEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return CanOpen(states);
        }

        public static void OpenEmbedded(ConnectionEngine engine, IConnectionSource source)
        {
            // Opens the selection in Embedded mode.
            ActionManager.OpenConnections(engine, OpenConnectionMode.Embedded, source);
        }

        public static bool OpenExternalVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.IsNotLimitedMode(states) && states.SupportOpenExternal && ActionStateManager.IsActionAllowedByCheckOut(states);
        }

        public static bool OpenExternalEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return CanOpen(states);
        }
    }
}
