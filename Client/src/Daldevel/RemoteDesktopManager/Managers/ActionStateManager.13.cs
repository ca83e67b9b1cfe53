/*
 * Groups, for each user command, the static predicates that gate it and the action that runs it,
 * as one part of a partial class. Most commands pair a bool "Execute" predicate, which reads the
 * connection source and a ConnectionControlStates snapshot, with a void "Execute" action that
 * takes the engine and source; some also have a "CanExecute" predicate. The predicates combine
 * checks with short-circuiting &&, so later checks run only once earlier ones pass. Actions mostly
 * delegate to ActionManager, PamVaultManager, ConnectionTypeManager and similar managers. Copy
 * actions for credentials resolved from an outside source run on a thread-pool task and log
 * failures instead of raising them.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Daldevel.Pam.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.PAM;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.DataSources;
using Daldevel.RemoteDesktopManager.Modules.Fusion;
using Daldevel.RemoteDesktopManager.Modules.Send;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Error;
using Daldevel.RemoteDesktopManager.View.Tools.PamVault;
using Daldevel.RemoteDesktopManager.View.Utils;
using Daldevel.RemoteDesktopManager.View.View;
using Daldevel.Send.Dotnet.Api.Authentication;
using Daldevel.Send.Dotnet.Utils;
using Daldevel.Utils;
using Newtonsoft.Json;
using PasswordManagerAccess.Identity.Authenticators;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        #region Seal

        /// <summary>
        /// True only when the snapshot reports a valid connection and the focused connection is
        /// sealed; the seal state is read only after HasValidConnection passes.
        /// </summary>
        public static bool CanExecuteUnsealEntry(IConnectionSource source, ConnectionControlStates states)
        {
            return states.HasValidConnection
                && states.CurrentFocusedConnection.SealState == SealState.Sealed;
        }

        /// <summary>
        /// Same test as CanExecuteUnsealEntry with an extra offline check first, so a sealed entry
        /// cannot be unsealed while the engine is offline.
        /// </summary>
        public static bool ExecuteUnsealEntry(IConnectionSource source, ConnectionControlStates states)
        {
            return !states.Engine.IsOffline
                && states.HasValidConnection
                && states.CurrentFocusedConnection.SealState == SealState.Sealed;
        }

        /// <summary>
        /// Asks the user to confirm before unsealing, using a warning built from the current
        /// connection's name; any answer other than Yes returns without calling the connection
        /// manager.
        /// </summary>
        public static void ExecuteUnsealEntry(ConnectionEngine engine, IConnectionSource source)
        {
            if (UIManager.ShowYesNoWarningMessage(string.Format(MsgResources.SealedEntryXIsAboutToBeUnsealedAndNotifyAllAdministratorsAreYouSureYouWantToProceed, source.CurrentConnection.Name)) != DialogResult.Yes)
                return;

            // The view is refreshed only when the unseal reports success; on false nothing visible
            // changes.
            if (ConnectionManager.UnsealEntry(engine, source.CurrentConnection))
                UIManager.RefreshView();
        }

        #endregion Seal

        #region Advanced search

        /// <summary>
        /// Advanced search is hidden or disabled whenever the PAM vault is the current view.
        /// </summary>
        public static bool CanExecuteAdvancedSearch(IConnectionSource source, ConnectionControlStates states) => !PamVaultManager.IsCurrent;

        public static bool ExecuteAdvancedSearch(IConnectionSource source, ConnectionControlStates states) => AllowEnabled(states);

        public static void ExecuteAdvancedSearch(ConnectionEngine engine, IConnectionSource source) => ActionManager.ShowAdvancedSearch(engine);

        /// <summary>
        /// Offline mode is offered only while the engine is online, and online mode only while it
        /// is offline. Because both share AllowOffline, at most one of the two is true for a given
        /// engine.
        /// </summary>
        public static bool CanExecuteOfflineMode(IConnectionSource source, ConnectionControlStates states) => AllowOffline(states) && !states.Engine.IsOffline;

        public static bool ExecuteOfflineMode(IConnectionSource source, ConnectionControlStates states) => IsNotLimitedMode(states);

        public static void ExecuteOfflineMode(ConnectionEngine engine, IConnectionSource source) => OfflineManager.GoOffline(engine, true);

        public static bool CanExecuteOnlineMode(IConnectionSource source, ConnectionControlStates states) => AllowOffline(states) && states.Engine.IsOffline;

        public static bool ExecuteOnlineMode(IConnectionSource source, ConnectionControlStates states) => IsNotLimitedMode(states);

        public static void ExecuteOnlineMode(ConnectionEngine engine, IConnectionSource source) => OfflineManager.GoOnline(engine);

        #endregion Advanced search

        #region Multi-vault search

        /// <summary>
        /// Needs data source support in every case. Beyond that, it is rejected only when there is
        /// at most one repository and the engine is not a PAM session. Example: one repository and
        /// no PAM session gives false; two repositories, or one repository with a PAM session,
        /// gives true.
        /// </summary>
        public static bool CanExecuteMultiVaultSearch(IConnectionSource source, ConnectionControlStates states)
        {
            bool onlyOneEngine = RepositoryManager.Repositories.Length <= 1;
            bool isPamSession = PrivateConnectionManager.IsSupported(states.Engine);
            bool dataSourceIsSupportingMultiVaultSearch = ConnectionManager.DataSource.SupportMultiVaultSearch;
            // The negated pair is equivalent to "more than one repository OR a PAM session".
            return dataSourceIsSupportingMultiVaultSearch && !(onlyOneEngine && !isPamSession);
        }

        public static bool ExecuteMultiVaultSearch(IConnectionSource source, ConnectionControlStates states)
        {
            // Limited mode disables multi-vault search. So does a current favorites or SELROVIA view.
            bool isSessionOnlySupported = RegistrationManager.IsLimitedMode(states.Engine);
            return !isSessionOnlySupported && !FavoriteManager.IsCurrent && !SELROVIAConnectionManager.IsCurrent;
        }

        public static void ExecuteMultiVaultSearch(ConnectionEngine engine, IConnectionSource source) => ActionManager.ShowMultiVaultSearch(engine);

        #endregion Multi-vault search

        #region Session

        /// <summary>
        /// Session commands are gated entirely by AreSessionAvailable.
        /// </summary>
        public static bool ExecuteSessions(IConnectionSource source, ConnectionControlStates states) => AreSessionAvailable(states);

        #endregion Session

        #region Entries

        /// <summary>
        /// Adding an entry needs the engine to be enabled (also offline), writable, the selection
        /// to allow adds, and the private vault credential policy to pass.
        /// </summary>
        public static bool ExecuteAddEntry(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabledEvenOffline(states)
                && states.Engine.IsOnlineOrWritableOffline
                && states.CanAdd
                && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);
        }

        public static void ExecuteAddEntry(ConnectionEngine engine, IConnectionSource source)
        {
            // Entry, data entry, folder, credential, data entry credential and document creation
            // all go through ActionManager.AddEntry and differ only in the AddConnectionType
            // passed.
            ActionManager.AddEntry(engine, source, AddConnectionType.ConnectionEntry);
        }

        /// <summary>
        /// Data entries are offered outside external repositories and the favorites vault, and only
        /// where adding is supported.
        /// </summary>
        public static bool ExecuteDataEntries(IConnectionSource source, ConnectionControlStates states) => !states.IsExternalRepository && IsAddSupported(states) && !IsFavoritesVault;

        #endregion Entries

        #region Data entries

        /// <summary>
        /// Unlike ExecuteAddEntry, this skips the private vault credential policy and instead
        /// refuses when a child, legacy or sub-connection is selected.
        /// </summary>
        public static bool ExecuteAddDataEntry(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabledEvenOffline(states)
                && states.Engine.IsOnlineOrWritableOffline
                && states.CanAdd
                && !states.IsChildLegacyOrSubConnectionSelected;
        }

        public static void ExecuteAddDataEntry(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.AddEntry(engine, source, AddConnectionType.ConnectionDataEntry);
        }

        /// <summary>
        /// Inverts AreDataEntriesAvailable, so it is true exactly when data entries are reported
        /// unavailable.
        /// </summary>
        public static bool ExecuteDataEntryCredentialEntries(IConnectionSource source, ConnectionControlStates states) => !AreDataEntriesAvailable(states);

        #endregion Data entries

        #region Folders

        public static bool ExecuteFolders(IConnectionSource source, ConnectionControlStates states) => AreFoldersAvailable(states);

        /// <summary>
        /// Same rule as ExecuteAddDataEntry: enabled or offline, writable, add allowed, and no
        /// child, legacy or sub-connection selected.
        /// </summary>
        public static bool ExecuteAddFolder(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabledEvenOffline(states)
                && states.Engine.IsOnlineOrWritableOffline
                && states.CanAdd
                && !states.IsChildLegacyOrSubConnectionSelected;
        }

        public static void ExecuteAddFolder(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.AddEntry(engine, source, AddConnectionType.ConnectionFolder);
        }

        #endregion Folders

        #region Approve PAM

        /// <summary>
        /// Approval and cancellation of a PAM request are gated by flags already computed on the
        /// snapshot; the actions act on the source's current connection.
        /// </summary>
        public static bool ExecuteApprovePam(IConnectionSource source, ConnectionControlStates states) => states.CanApprovePam;

        public static void ExecuteApprovePam(ConnectionEngine engine, IConnectionSource source) => PamVaultManager.Approve(engine, source.CurrentConnection);

        #endregion Approve PAM

        #region ShortCuts

        public static bool ExecuteShortCutTarget(IConnectionSource source, ConnectionControlStates states) => IsShortcutType(states);

        /// <summary>
        /// Jumps to the shortcut's target by selecting the connection whose ID is the shortcut's
        /// SourceID.
        /// </summary>
        public static void ExecuteShortCutTarget(ConnectionEngine engine, IConnectionSource source) => ActionManager.SelectConnection(engine, source.CurrentConnection.Shortcut.SourceID);

        #endregion ShortCuts

        #region About

        public static void ExecuteAbout(ConnectionEngine engine, IConnectionSource source)
        {
            // The About, update and feature-request actions each record an analytics feature event
            // under Settings before showing their UI.
            AnalyticsManager.AddFeatureEvent(FeatureType.Settings, "About");
            UIManager.ShowAbout();
        }

        #endregion About

        #region Update

        public static void ExecuteCheckForUpdates(ConnectionEngine engine, IConnectionSource source)
        {
            AnalyticsManager.AddFeatureEvent(FeatureType.Settings, "CheckForUpdates");
            // Passes false to CheckForUpdate.
            ActionManager.CheckForUpdate(false);
        }

        #endregion Update

        #region Feature request

        public static void ExecuteRequestFeature(ConnectionEngine engine, IConnectionSource source)
        {
            AnalyticsManager.AddFeatureEvent(FeatureType.Settings, "RequestFeature");
            ActionManager.ShowRequestFeature();
        }

        #endregion Feature request

        #region AppvPassword

        public static void ExecuteAddApplicationPassword(ConnectionEngine engine, IConnectionSource source) => ActionManager.AddApplicationPassword();

        /// <summary>
        /// Removal is offered only when both the account username and application password options
        /// are non-blank; a value made only of whitespace counts as blank.
        /// </summary>
        public static bool ExecuteRemoveApplicationPassword(IConnectionSource source, ConnectionControlStates states) => !string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername) && !string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountApplicationPassword);

        public static void ExecuteRemoveApplicationPassword(ConnectionEngine engine, IConnectionSource source) => ActionManager.ClearApplicationPasswordState();

        #endregion AppvPassword

        #region Add Credential Entry

        /// <summary>
        /// True exactly when AreCredentialsAvailable reports false.
        /// </summary>
        public static bool ExecuteCredentialEntries(IConnectionSource source, ConnectionControlStates states) => !ActionStateManager.AreCredentialsAvailable(states);

        /// <summary>
        /// Has the same checks as the start of ExecuteAddEntry but omits the private vault
        /// credential policy.
        /// </summary>
        public static bool ExecuteCredentialEntry(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabledEvenOffline(states)
                && states.Engine.IsOnlineOrWritableOffline
                && states.CanAdd;
        }

        /// <summary>
        /// Passes AddConnectionType.ConnectionHost to AddEntry.
        /// </summary>
        public static void ExecuteCredentialEntry(ConnectionEngine engine, IConnectionSource source) => ActionManager.AddEntry(engine, source, AddConnectionType.ConnectionHost);

        #endregion Add Credential Entry

        #region Add DataEntry Credential Entry

        /// <summary>
        /// Same four checks as ExecuteAddEntry, including the private vault credential policy.
        /// </summary>
        public static bool ExecuteDataEntryCredentialEntry(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabledEvenOffline(states)
                && states.Engine.IsOnlineOrWritableOffline
                && states.CanAdd
                && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);
        }

        public static void ExecuteDataEntryCredentialEntry(ConnectionEngine engine, IConnectionSource source) => ActionManager.AddEntry(engine, source, AddConnectionType.CredentialEntry);

        #endregion Add DataEntry Credential Entry

        #region Add Document

        /// <summary>
        /// Stricter than the other add rules: uses AllowEnabled rather than AllowEnabledEvenOffline
        /// and also requires the checkout state to allow the action.
        /// </summary>
        public static bool ExecuteAddDocument(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabled(states)
                && states.Engine.IsOnlineOrWritableOffline
                && ActionStateManager.IsActionAllowedByCheckOut(states)
                && states.CanAdd
                && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);
        }

        public static void ExecuteAddDocument(ConnectionEngine engine, IConnectionSource source) => ActionManager.AddEntry(engine, source, AddConnectionType.Document);

        /// <summary>
        /// True exactly when AreDocumentsAvailable reports false.
        /// </summary>
        public static bool ExecuteDocuments(IConnectionSource source, ConnectionControlStates states) => !AreDocumentsAvailable(states);

        #endregion Add Document

        #region Details View

        /// <summary>
        /// Switches the shared view mode to Detail; the engine and source are not used.
        /// </summary>
        public static void ExecuteDetailsView(ConnectionEngine engine, IConnectionSource source) => UIManager.ViewMode = ViewMode.Detail;

        #endregion Details View

        #region Checkout

        public static bool ExecuteCancelCheckOutPam(IConnectionSource source, ConnectionControlStates states) => states.CanCancelPam;

        public static void ExecuteCancelCheckOutPam(ConnectionEngine engine, IConnectionSource source) => PamVaultManager.CancelRequest(engine, source.CurrentConnection);

        #endregion Checkout

        #region Clipboard

        /// <summary>
        /// Clipboard and paste commands are unavailable whenever the snapshot is a PAM one.
        /// </summary>
        public static bool CanExecuteClipboard(IConnectionSource source, ConnectionControlStates states) => !states.IsPam;

        /// <summary>
        /// Offered only for a valid connection with a non-empty first custom clipboard text. A
        /// password-type text also needs ClipboardCustomCanCopyPassword. Example: text set, marked
        /// as password, copy not permitted gives false; the same text not marked as password falls
        /// through to the limited mode check.
        /// </summary>
        public static bool ExecuteClipboardCustom1(IConnectionSource source, ConnectionControlStates states)
        {
            if (states.HasValidConnection && !string.IsNullOrEmpty(states.CustomClipboard1Text))
            {
                if (!states.CustomClipboard1IsPassword || ActionStateManager.ClipboardCustomCanCopyPassword(states))
                    return IsNotLimitedMode(states);
            }
            return false;
        }

        /// <summary>
        /// The connection type is looked up for the current connection; when none is found the
        /// null-conditional call does nothing. Index 0 selects the first custom clipboard slot.
        /// </summary>
        public static void ExecuteClipboardCustom1(ConnectionEngine engine, IConnectionSource source) => ConnectionTypeManager.Find(engine, source.CurrentConnection)?.ExecuteCustomClipboard(source.CurrentConnection, 0);

        public static bool ExecuteClipboard(IConnectionSource source, ConnectionControlStates states) => AllowEnabledEvenOffline(states);

        public static bool ExecuteClipboardCustom2(IConnectionSource source, ConnectionControlStates states)
        {
            if (states.HasValidConnection && !string.IsNullOrEmpty(states.CustomClipboard2Text))
            {
                if (!states.CustomClipboard2IsPassword || ActionStateManager.ClipboardCustomCanCopyPassword(states))
                    return IsNotLimitedMode(states);
            }
            return false;
        }

        /// <summary>
        /// Index 1 selects the second custom clipboard slot.
        /// </summary>
        public static void ExecuteClipboardCustom2(ConnectionEngine engine, IConnectionSource source) => ConnectionTypeManager.Find(engine, source.CurrentConnection)?.ExecuteCustomClipboard(source.CurrentConnection, 1);

        public static bool ExecuteClipboardCustom3(IConnectionSource source, ConnectionControlStates states)
        {
            if (states.HasValidConnection && !string.IsNullOrEmpty(states.CustomClipboard3Text))
            {
                if (!states.CustomClipboard3IsPassword || ActionStateManager.ClipboardCustomCanCopyPassword(states))
                    return IsNotLimitedMode(states);
            }
            return false;
        }

        /// <summary>
        /// Index 2 selects the third custom clipboard slot.
        /// </summary>
        public static void ExecuteClipboardCustom3(ConnectionEngine engine, IConnectionSource source) => ConnectionTypeManager.Find(engine, source.CurrentConnection)?.ExecuteCustomClipboard(source.CurrentConnection, 2);

        /// <summary>
        /// Custom commands 4 to 6 use the connection's custom fields 1 to 3 instead of clipboard
        /// texts. A hidden field needs ClipboardCustomFieldCanCopy, just as a password text needs
        /// ClipboardCustomCanCopyPassword.
        /// </summary>
        public static bool ExecuteClipboardCustom4(IConnectionSource source, ConnectionControlStates states)
        {
            if (states.HasValidConnection && !string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.GetCustomField1ValueOrSensitive()))
            {
                if (!states.CurrentConnection.MetaInformation.CustomField1Hidden || ActionStateManager.ClipboardCustomFieldCanCopy(states))
                    return IsNotLimitedMode(states);
            }
            return false;
        }

        /// <summary>
        /// Custom commands 4, 5 and 6 copy custom fields at indices 0, 1 and 2.
        /// </summary>
        public static void ExecuteClipboardCustom4(ConnectionEngine engine, IConnectionSource source) => ActionManager.CopyCustomField(engine, source.CurrentConnection, 0);

        public static bool ExecuteClipboardCustom5(IConnectionSource source, ConnectionControlStates states)
        {
            if (states.HasValidConnection && !string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.GetCustomField2ValueOrSensitive()))
            {
                if (!states.CurrentConnection.MetaInformation.CustomField2Hidden || ActionStateManager.ClipboardCustomFieldCanCopy(states))
                    return IsNotLimitedMode(states);
            }
            return false;
        }

        public static void ExecuteClipboardCustom5(ConnectionEngine engine, IConnectionSource source) => ActionManager.CopyCustomField(engine, source.CurrentConnection, 1);

        public static bool ExecuteClipboardCustom6(IConnectionSource source, ConnectionControlStates states)
        {
            if (states.HasValidConnection && !string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.GetCustomField3ValueOrSensitive()))
            {
                if (!states.CurrentConnection.MetaInformation.CustomField3Hidden || ActionStateManager.ClipboardCustomFieldCanCopy(states))
                    return IsNotLimitedMode(states);
            }
            return false;
        }

        public static void ExecuteClipboardCustom6(ConnectionEngine engine, IConnectionSource source) => ActionManager.CopyCustomField(engine, source.CurrentConnection, 2);

        public static bool CanExecuteClipboardDomain(IConnectionSource source, ConnectionControlStates states) => ActionStateManager.StatesCanCopyDomain(states);

        /// <summary>
        /// Domain copy needs a supported current connection that is not sealed;
        /// CanExecuteClipboardDomain defers to StatesCanCopyDomain.
        /// </summary>
        public static bool ExecuteClipboardDomain(IConnectionSource source, ConnectionControlStates states)
        {
            return states.CurrentConnectionSupported
                && !states.IsSealed;
        }

        public static void ExecuteClipboardDomain(ConnectionEngine engine, IConnectionSource source) => ActionManager.CopyDomain(engine, source.CurrentConnection);

        /// <summary>
        /// Type exclusions run first. The host name is read only after HasValidConnection passes.
        /// CanCopyHostName runs last, after the collection is known to be non-empty and checkout
        /// and enabled checks succeed.
        /// </summary>
        public static bool CanExecuteClipboardHostName(IConnectionSource source, ConnectionControlStates states)
        {
            return !states.IsDataEntry
                && !states.IsRootSelected
                && !states.IsDocument
                && !states.IsContact
                && !states.IsSessionScriptTools
                && states.HasValidConnection
                && !string.IsNullOrEmpty(states.Connection.Host)
                && !states.IsPlayList
                && !states.CurrentConnections.IsNullOrEmpty()
                && ActionStateManager.IsActionAllowedByCheckOut(states)
                && ActionStateManager.AllowEnabledEvenOffline(states)
                && ActionManager.CanCopyHostName(states.CurrentConnections);
        }

        public static bool ExecuteClipboardHostName(IConnectionSource source, ConnectionControlStates states) => states.CurrentConnectionSupported;

        public static void ExecuteClipboardHostName(ConnectionEngine engine, IConnectionSource source) => ActionManager.CopyHostName(engine, source.CurrentConnections);

        /// <summary>
        /// The PAM copy flag alone is enough. Otherwise both DualCopyAction and
        /// StatesCanCopyPassword must hold.
        /// </summary>
        public static bool CanExecuteClipboardPassword(IConnectionSource source, ConnectionControlStates states) => (ActionStateManager.DualCopyAction && ActionStateManager.StatesCanCopyPassword(states)) || states.CanCopyPasswordPam;

        public static bool ExecuteClipboardPassword(IConnectionSource source, ConnectionControlStates states) => AllowEnabledEvenOffline(states);

        /// <summary>
        /// Chooses between three copy paths: PAM entries go to the PAM vault manager with the
        /// group-qualified connection, and credentials from an outside source are copied on a
        /// background task. Any other connection, or a null one, is copied synchronously.
        /// </summary>
        public static void ExecuteClipboardPassword(ConnectionEngine engine, IConnectionSource source)
        {
            Connection c = source.CurrentConnection;

            if (ConnectionDefinitionManager.IsPamType(c))
            {
                PamVaultManager.CopyPassword(engine, source.CurrentConnectionWithGroup);
            }
            else if (c?.Credentials.CredentialType == CredentialResolverConnectionType.CredentialFromOutsideSource)
            {
                // The task is not awaited, so the command returns immediately. The connection is
                // captured in a local first, so a later selection change does not alter what is
                // copied.
                _ = Task.Run(() =>
                {
                    try
                    {
                        ActionManager.CopyPassword(engine, c);
                    }
                    catch (Exception ex)
                    {
                        // Failures on the background path are only logged at debug level and never
                        // reach the caller.
                        LogManager.LogDebug(ex);
                    }
                });
            }
            else
            {
                ActionManager.CopyPassword(engine, c);
            }
        }

        /// <summary>
        /// Requires a single valid selection that either can open a URL or has a non-empty web
        /// browser URL, plus checkout permission. ActionManager.CanCopyUrl makes the final decision
        /// for that connection.
        /// </summary>
        public static bool CanExecuteClipboardUrl(IConnectionSource source, ConnectionControlStates states)
        {
            if (states.IsSingle && states.HasValidConnection)
            {
                if (states.CanOpenUrl || !string.IsNullOrEmpty(states.Connection.WebBrowserUrl))
                {
                    if (ActionStateManager.IsActionAllowedByCheckOut(states))
                        return ActionManager.CanCopyUrl(states.Engine, states.SingleConnection);
                }
            }
            return false;
        }

        public static bool ExecuteClipboardUrl(IConnectionSource source, ConnectionControlStates states) => states.CurrentConnectionSupported;

        public static void ExecuteClipboardUrl(ConnectionEngine engine, IConnectionSource source) => ActionManager.CopyUrl(engine, source.CurrentConnection);

        /// <summary>
        /// Unlike password copy, username copy has no PAM alternative and always needs
        /// DualCopyAction.
        /// </summary>
        public static bool CanExecuteClipboardUsername(IConnectionSource source, ConnectionControlStates states) => DualCopyAction && ActionStateManager.StatesCanCopyUsername(states);

        /// <summary>
        /// Needs the engine to be ready or offline, outside limited mode, with an unlocked vault;
        /// the selection itself is not inspected here.
        /// </summary>
        public static bool ExecuteClipboardUsername(IConnectionSource source, ConnectionControlStates states)
        {
            return states.Engine.IsReadyOrOffline
                && IsNotLimitedMode(states)
                && !states.Engine.IsVaultLocked;
        }

        /// <summary>
        /// Uses the same background and synchronous split as password copy, without the PAM branch,
        /// and uses CurrentConnection rather than the group-qualified connection.
        /// </summary>
        public static void ExecuteClipboardUsername(ConnectionEngine engine, IConnectionSource source)
        {
            Connection c = source.CurrentConnection;

            if (c?.Credentials.CredentialType == CredentialResolverConnectionType.CredentialFromOutsideSource)
            {
                _ = Task.Run(() =>
                {
                    try
                    {
                        ActionManager.CopyUserName(engine, c);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                    }
                });
            }
            else
            {
                ActionManager.CopyUserName(engine, c);
            }
        }

        /// <summary>
        /// Returns false for every input; the Execute predicate below is evaluated separately.
        /// </summary>
        public static bool CanExecuteClipboardUsernameAndPassword(IConnectionSource source, ConnectionControlStates states) => false;

        public static bool ExecuteClipboardUsernameAndPassword(IConnectionSource source, ConnectionControlStates states)
        {
            return states.CurrentConnectionSupported
                && states.Engine.IsReadyOrOffline
                && IsNotLimitedMode(states)
                && !states.Engine.IsVaultLocked;
        }

        /// <summary>
        /// Works on the group-qualified connection, so a credential from an outside source is
        /// resolved off the calling thread with failures logged.
        /// </summary>
        public static void ExecuteClipboardUsernameAndPassword(ConnectionEngine engine, IConnectionSource source)
        {
            Connection c = source.CurrentConnectionWithGroup;

            if (c?.Credentials.CredentialType == CredentialResolverConnectionType.CredentialFromOutsideSource)
            {
                _ = Task.Run(() =>
                {
                    try
                    {
                        ActionManager.CopyUserNameAndPassword(engine, c);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                    }
                });
            }
            else
            {
                ActionManager.CopyUserNameAndPassword(engine, c);
            }
        }

        #endregion Clipboard

        #region Paste

        public static bool CanExecutePaste(IConnectionSource source, ConnectionControlStates states) => !states.IsPam;

        public static bool ExecutePaste(IConnectionSource source, ConnectionControlStates states)
        {
            // Paste is gated by the import permission, but the private vault may paste without it.
            // Paste is also unavailable offline and in the favorites, SELROVIA and opened-connections
            // views.
            return (states.Engine.Role.CanImport || PrivateConnectionManager.IsCurrent)
                && IsNotLimitedMode(states)
                && ConnectionManager.IsReady
                && !FavoriteManager.IsCurrent
                && !SELROVIAConnectionManager.IsCurrent
                && !OpenedConnectionManager.IsCurrent
                && !states.Engine.IsOffline
                && states.Engine.Security.EnableAdd(states.ConnectionWithGroup, states.IsRootSelected)
                && (!states.Engine.IsNoneRepository || PrivateConnectionManager.IsCurrent)
                && !(PolicyManager.Policy.DisableImportInPrivateVault && PrivateConnectionManager.IsCurrent)
                && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);
        }

        /// <summary>
        /// Pastes into the current group and refreshes the engine's connections only when Paste
        /// returns a non-null result; a null result leaves the list untouched.
        /// </summary>
        public static void ExecutePaste(ConnectionEngine engine, IConnectionSource source)
        {
            if (ClipboardManager.Paste(engine, source.CurrentGroup) != null)
                ActionManager.RefreshConnections(engine);
        }

        #endregion Paste

        #region History

        /// <summary>
        /// Requires both the role's permission for this connection and version history support in
        /// the engine's data source log.
        /// </summary>
        public static bool CanExecuteViewHistory(IConnectionSource source, ConnectionControlStates states) => states.Engine.Role.CanViewConnectionHistory(states.Connection) && states.Engine.DataSource.Log.IsVersionHistorySupported;

        public static bool ExecuteViewHistory(IConnectionSource source, ConnectionControlStates states)
        {
            // && binds tighter than ||, so the first term reads as (single and valid) or group
            // selected or root selected. In the private vault, history is also refused when the
            // private vault engine's log lacks version history support.
            return (states.IsSingle && states.HasValidConnection || states.IsGroupSelected || states.IsRootSelected)
                && !states.Engine.IsOffline
                && !(IsPrivateVault(states) && !EngineCurrencyManager.PrivateVaultEngine.DataSource.Log.IsVersionHistorySupported)
                && IsNotLimitedMode(states);
        }

        public static void ExecuteViewHistory(ConnectionEngine engine, IConnectionSource source)
        {
            // With the root selected, the engine's root connection is passed with false; otherwise
            // the group-qualified current connection is passed with no extra argument.
            if (source.IsConnectionRootSelected)
            {
                ActionManager.ViewConnectionHistory(engine, engine.RootConnection, false);
            }
            else
            {
                ActionManager.ViewConnectionHistory(engine, source.CurrentConnectionWithGroup);
            }
        }

        #endregion History

        #region Send

        public static bool CanExecuteSendConnectionAttachments(IConnectionSource source, ConnectionControlStates states) => !states.IsPam;

        /// <summary>
        /// Sending attachments reuses the export rule for the selected entry, together with the
        /// checkout and limited mode checks.
        /// </summary>
        public static bool ExecuteSendConnectionAttachments(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExportSelectedEntry(states) && ActionStateManager.IsActionAllowedByCheckOut(states) && ActionStateManager.IsNotLimitedMode(states);
        }

        #endregion Send
    }
}
