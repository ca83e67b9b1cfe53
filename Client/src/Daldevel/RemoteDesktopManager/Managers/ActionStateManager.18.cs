/*
 * Defines one group of menu or command entries as static delegate fields, mostly in pairs: a
 * predicate of type Func<IConnectionSource, ConnectionControlStates, bool> that reads flags from
 * the states object and the engine, and an Action<ConnectionEngine, IConnectionSource> that runs
 * the command through ActionManager, UIManager, ViewLocator and other managers. Many predicates
 * are built from shared class helpers such as AllowEnabled, AllowEnabledEvenOffline,
 * IsActionAllowedByCheckOut and IsNotReadOnlyMode, so changing a helper changes every entry that
 * uses it. Several actions repeat a check themselves (a null current connection, enterprise
 * registration, a PAM license, the lock owner), so they behave the same whether or not a predicate
 * was consulted first. Some predicates ignore their arguments and return a constant false.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Storage;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using Daldevel.RemoteDesktopManager.Business.PasswordLists;
using Daldevel.RemoteDesktopManager.Business.PasswordLists.PasswordGenerator;
using Daldevel.RemoteDesktopManager.Business.ProxyServers;
using Daldevel.RemoteDesktopManager.Business.Refactoring;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Import;
using Daldevel.RemoteDesktopManager.Business.Sync;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Client.CynoNor;
using Client.CynoNor.Pages;
using Client.Tools;
using Client.Windows;
using Client.Windows.ImageManagement;
using Client.Windows.ReportCenter;
using Client.Windows.SelectUserAndGroup;
using Newtonsoft.Json;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using Client.Windows.ManagementConsole;
using Client.Views.Controls;
using Client.Views.Embedded;
using Daldevel.Rpc;
using Newtonsoft.Json.Linq;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Kce.Models;
using Daldevel.RemoteDesktopManager.Business.Sessions;
using Client.AvailabilityAndRoles;
using Client.CredentialLibrary;
using RDM.Native.Windows;
using RDM.Native.Linux;
using RDM.Native.Mac;
using Client.IPC;
using Client.SessionActions;
using Daldevel.PasswordManagerAccess.Load;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business.Fips;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Rpc;
using Client.NewUtilities;
using Daldevel.CLI;
using Webauthn.net.src.com.yubico.webauthn.extension.uvm;
using FileConnectorFactory = Daldevel.RemoteDesktopManager.Business.FileConnectorFactory;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static partial class ActionStateManager
    {
        /// <summary>
        /// Ignores both arguments and yields false in every case.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditDataSourcePassword = (source, states) =>
        {
            return false;
        };

        /// <summary>
        /// The engine argument is unused; only the source is forwarded to
        /// ActionManager.ChangeSavedHostName.
        /// </summary>
        public static readonly Action<ConnectionEngine, IConnectionSource> EditDataSourcePasswordAction = (engine, source) =>
        {
            ActionManager.ChangeSavedHostName(source);
        };

        /// <summary>
        /// Constant false, like the other data source edit predicates below; neither argument is
        /// read.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditDataSourceCredential = (source, states) =>
        {
            return false;
        };

        /// <summary>
        /// Only the source is forwarded; the engine argument plays no part.
        /// </summary>
        public static readonly Action<ConnectionEngine, IConnectionSource> EditDataSourceCredentialAction = (engine, source) =>
        {
            ActionManager.ChangeSavedCredential(source);
        };

        /// <summary>
        /// Constant false regardless of the selection.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditDataSourceEntry = (source, states) =>
        {
            return false;
        };

        /// <summary>
        /// Constant false regardless of the selection.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditUser = (source, states) =>
        {
            return false;
        };

        /// <summary>
        /// Shares its whole rule with EditCopyOnBatch through CanUseBatchEdit, so a change there
        /// enables or disables both batch commands together.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditEntryOnBatch = (source, states) =>
        {
            return CanUseBatchEdit(states);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditCopyOnBatch = (source, states) =>
        {
            return CanUseBatchEdit(states);
        };

        /// <summary>
        /// Does not consult CanUseBatchEdit; any selection that is not a data entry gives true, so
        /// this can be true where EditCopyOnBatch is false.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditCopyOnBatchWD = (source, states) =>
        {
            return !states.IsDataEntry;
        };

        /// <summary>
        /// Constant false.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditDataSourceEntryEdited = (source, states) =>
        {
            return false;
        };

        /// <summary>
        /// Constant false, the same as EditDataSourceEntryEdited despite the extra data entry
        /// wording.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditDataSourceEntryEditedEvenIfDataEntry = (source, states) =>
        {
            return false;
        };

        /// <summary>
        /// Constant false.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditDataSourceSettings = (source, states) =>
        {
            return false;
        };

        /// <summary>
        /// Constant false.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditDataSourceSettingsEdited = (source, states) =>
        {
            return false;
        };

        /// <summary>
        /// Reads Engine and DataSource without a null test, so both must be set when this is
        /// evaluated; the answer is the data source's own enterprise flag.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> MyAccountSettings = (source, states) =>
        {
            return states.Engine.DataSource.IsEnterpriseDataSource;
        };

        /// <summary>
        /// Result comes entirely from AllowEnabledEvenOffline, so being offline does not by itself
        /// disable the entry.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> MyAccountSettingsEvenOffline = (source, states) =>
        {
            return AllowEnabledEvenOffline(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> MyAccountSettingsAction = (engine, source) =>
        {
            // Enterprise registration is validated again when the command runs; on failure the
            // method returns without opening any window.
            if (!RegistrationManager.ValidateEnterprise(null))
            {
                return;
            }

            // Opens the user-specific page of the account settings for the engine that was passed
            // in.
            UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.UserSpecificSettings);
        };

        /// <summary>
        /// All four conditions must hold; unlike MyAccountSettings, the enterprise test goes
        /// through DataSourceManager with the engine rather than through the data source's own
        /// flag.
        /// </summary>
        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditDataSourceMfa = (source, states) =>
        {
            // The null test on DataSource must stay first, because Security is read from it. BRAROVAN
            // data sources are excluded even when they are enterprise data sources.
            return states.Engine.DataSource != null && states.Engine.DataSource.Security.IsSupported
                   && DataSourceManager.IsEnterpriseDataSource(states.Engine) && !states.Engine.DataSource.IsBrarovan;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> EditDataSourceMfaAction = (engine, source) =>
        {
            // Same enterprise gate as MyAccountSettingsAction; nothing is edited when validation
            // fails.
            if (!RegistrationManager.ValidateEnterprise(null))
            {
                return;
            }

            // The MFA editor receives the engine's data source, not anything taken from the
            // selected source.
            ActionManager.EditDataSourceMFA(engine.DataSource);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> UnparentEntry = (source, states) =>
        {
            // Needs a valid connection that is either a legacy child or a sub-connection, plus
            // rights to add in the parent group and to edit the parent; for example, a
            // sub-connection whose parent the user cannot edit gives false.
            return states.HasValidConnection
                   && (states.Connection.IsChildLegacy || states.Connection.IsSubConnection)
                   && states.CanAddInParentGroup
                   && states.CanEditParent;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> UnparentEntryEdited = (source, states) =>
        {
            // Same body as ParentEntryEdited: enabled state, valid connection, check-out, offline
            // mode and edit right must all pass.
            return AllowEnabled(states) && states.HasValidConnection && IsActionAllowedByCheckOut(states)
                   && IsActionAllowedInOfflineMode(states) && states.CanEdit;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> UnparentEntryAction = (engine, source) =>
        {
            // A new refactoring object is created for each call, so no state carries over between
            // runs.
            ActionManager.ExecuteRefactoring(engine, source, new UnParentConnectionRefactoring(), null);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> ParentEntry = (source, states) =>
        {
            // Root and group selections are excluded; the entry must be able to become a
            // sub-connection, sub-connections must be supported, the vault must not be global and
            // the user must be able to edit.
            return states.HasValidConnection && !states.IsRootSelected && !states.IsGroupSelected
                   && states.IsSubConnectionable && SubConnectionManager.IsSupported(null)
                   && !IsGlobalVault(states) && states.CanEdit;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> ParentEntryEdited = (source, states) =>
        {
            return AllowEnabled(states) && states.HasValidConnection && IsActionAllowedByCheckOut(states)
                   && IsActionAllowedInOfflineMode(states) && states.CanEdit;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> ParentEntryAction = (engine, source) =>
        {
            // Mirror of UnparentEntryAction with the parenting refactoring.
            ActionManager.ExecuteRefactoring(engine, source, new ParentConnectionRefactoring(), null);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> RenameCustomFolder = (source, states) =>
        {
            // Visible for any tree source; whether a custom folder is actually selected is decided
            // by the Edited predicate.
            return source is ITreeConnectionSource;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> RenameCustomFolderEdited = (source, states) =>
        {
            // Online or writable offline state is read from the engine in the states, while the
            // read-only flag is read from ConnectionManager's current data source, not from
            // states.Engine.
            if (states.Engine.IsOnlineOrWritableOffline && !RegistrationManager.IsLimitedMode(states.Engine) && !ConnectionManager.DataSource.IsReadOnly)
            {
                // The pattern match both tests and casts, so a non-tree source gives false.
                return source is ITreeConnectionSource tree && tree.IsCustomFolderSelected;
            }

            return false;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> RenameCustomFolderAction = (engine, source) =>
        {
            // The as cast yields null for a non-tree source, and that null is what gets passed on.
            ActionManager.BeginCustomFavoriteFolderRename(engine, source as ITreeConnectionSource);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> DeleteCustomFolder = (source, states) =>
        {
            // Same visibility rule as RenameCustomFolder.
            return source is ITreeConnectionSource;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> DeleteCustomFolderEdited = (source, states) =>
        {
            // Unlike RenameCustomFolderEdited, the online state here comes from OfflineManager
            // instead of states.Engine.
            if (OfflineManager.IsOnlineOrWritableOffline && !RegistrationManager.IsLimitedMode(states.Engine) && !ConnectionManager.DataSource.IsReadOnly)
            {
                return source is ITreeConnectionSource tree && tree.IsCustomFolderSelected;
            }

            return false;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> DeleteCustomFolderAction = (engine, source) =>
        {
            // The engine argument is not passed on; deletion works from the tree source alone.
            ActionManager.DeleteFavoriteCustomFolder(source as ITreeConnectionSource);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> OpenWithoutVpn = (source, states) =>
        {
            // Requires VPN visibility and check-out permission.
            return IsVpnVisible(states) && IsActionAllowedByCheckOut(states);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> OpenWithoutVpnEdited = (source, states) =>
        {
            // ConnectionWithGroup is null-tested before its VPN is read; for example, an entry
            // whose own VPN mode is None gives false even when the group-resolved mode is set.
            return states.HasValidConnection && states.ConnectionWithGroup != null
                   && states.ConnectionWithGroup.VPN.Mode != VPNMode.Inherited
                   && states.Connection.VPN.Mode != VPNMode.None;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> OpenWithoutVpnAction = (engine, source) =>
        {
            // Opens the selected connections in the WithoutVPN mode; the two trailing flags are
            // fixed at false.
            ActionManager.OpenConnections(engine, OpenConnectionMode.WithoutVPN, source, false, false);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> OpenVpn = (source, states) =>
        {
            // Differs from CloseVpn only in the visibility flag it checks.
            return IsVpnVisible(states) && states.IsVPNOpenVisible;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> OpenVpnEdited = (source, states) =>
        {
            // Same body as CloseVpnEdited: a resolved VPN mode other than None and the
            // even-offline enable rule.
            return states.HasValidConnection && states.ConnectionWithGroup != null
                   && states.ConnectionWithGroup.VPN.Mode != VPNMode.None
                   && AllowEnabledEvenOffline(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> OpenVpnAction = (engine, source) =>
        {
            // The connection is read without a null test, so a current connection with group must
            // exist before this runs.
            var connection = source.CurrentConnectionWithGroup;
            // The only argument taken from the entry is the negation of AlternalteHostVPNBefore;
            // the other flags and the null arguments are fixed, and the same call appears in
            // CloseVpnAction.
            var prepared = ConnectionManager.Prepare(engine, connection, true, !connection.AlternalteHostVPNBefore, true, true, true, false,
                CredentialResolveMode.Default, null, null, null, false);
            // The VPN is opened from the prepared result rather than the raw entry.
            VPNManager.OpenVPN(engine, prepared, null);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> CloseVpn = (source, states) =>
        {
            return IsVpnVisible(states) && states.IsVPNCloseVisible;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> CloseVpnEdited = (source, states) =>
        {
            return states.HasValidConnection && states.ConnectionWithGroup != null
                   && states.ConnectionWithGroup.VPN.Mode != VPNMode.None
                   && AllowEnabledEvenOffline(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> CloseVpnAction = (engine, source) =>
        {
            var connection = source.CurrentConnectionWithGroup;
            // Without a current connection nothing is prepared and no VPN is closed.
            if (connection == null)
            {
                return;
            }

            var prepared = ConnectionManager.Prepare(engine, connection, true, !connection.AlternalteHostVPNBefore, true, true, true, false,
                CredentialResolveMode.Default, null, null, null, false);
            // Uses the same preparation as OpenVpnAction, so both resolve the entry identically
            // before acting.
            VPNManager.CloseVPN(engine, prepared, true);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> ShowCertificatesAction = (engine, source) =>
        {
            // Shows the personal certificate store of the current user; the engine and source are
            // not used.
            UIManager.ShowCertificateFiles(StoreName.My, StoreLocation.CurrentUser);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> PamDashboard = (source, states) =>
        {
            // Result comes entirely from ShouldShowPamDashboard.
            return ShouldShowPamDashboard(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> PamDashboardAction = (engine, source) =>
        {
            // The PAM license is checked on every run; on failure the message returned through the
            // out parameter is shown and the dashboard stays closed.
            if (!LicenseManager.HasValidPAMLicense(engine, out var message, null))
            {
                UIManager.ShowErrorMessage(message);
                return;
            }

            ActionManager.ViewPamDashboard(engine);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> ReportAnIssue = (source, states) =>
        {
            // Connection is null-tested before IsBroken is read; also needs a single selection, an
            // engine that is not offline, and a data source that supports reporting, and excludes
            // external repositories, private vaults and PAM entries.
            return AllowEnabled(states) && (states.Connection != null) && !states.IsExternalRepository && states.IsSingle && !states.Connection.IsBroken
                && states.Engine.DataSource.SupportReportAnIssue && !states.Engine.IsOffline && !IsPrivateVault(states) && !states.IsPam;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> ReportAnIssueAction = (engine, source) =>
        {
            var connection = source.CurrentConnection;
            if (connection == null)
            {
                // A missing entry is reported to the user rather than silently ignored.
                UIManager.ShowErrorMessage(MsgResources.EntryNotFound);
                return;
            }

            // The window is bound to the entry by its ID.
            ConnectionReportAnIssueWindow win = new ConnectionReportAnIssueWindow(connection.ID);
            try
            {
                // Only an OK response sends the report; the feature event is recorded before
                // ReportAnIssue, so it is logged even if that call throws.
                if (win.Run() == (int)Gtk.ResponseType.Ok)
                {
                    AnalyticsManager.AddFeatureEvent(FeatureType.ReportAnIssue);
                    ConnectionManager.DataSource.ReportAnIssue(engine, win.Issue, connection);
                }

                // Runs on both OK and cancel, but is skipped if ReportAnIssue throws.
                UIManager.RefreshView();
            }
            finally
            {
                // The finally block disposes the window on every path, including exceptions.
                win.Dispose();
            }
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> SwitchToConnectionRepository = (source, states) =>
        {
            // Same rule as OpenRepository: an external repository that is not a PAM entry.
            return !states.IsPam && states.IsExternalRepository;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> SwitchToConnectionRepositoryEvenOffline = (source, states) =>
        {
            // Only the even-offline enable rule applies.
            return AllowEnabledEvenOffline(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> SwitchToConnectionRepositoryAction = (engine, source) =>
        {
            // The null-conditional also covers a null source, so either case returns without
            // switching.
            if (source?.CurrentConnection == null)
            {
                return;
            }

            // A source that implements IConnectionSourceEx supplies its own engine and connection
            // pair, which replace the engine argument.
            if (source is IConnectionSourceEx sourceEx)
            {
                var (currentEngine, connection) = sourceEx.CurrentConnectionEx;
                // Calls SwitchConnectionRepository, a different method from the one used in the
                // else branch; both receive false as the last argument.
                ActionManager.SwitchConnectionRepository(currentEngine, connection, false);
            }
            else
            {
                // OpenRepositoryAction makes the same call with true instead of false.
                ActionManager.SwitchToConnectionRepository(engine, source.CurrentConnection, false);
            }
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> NewSessionFromRepository = (source, states) =>
        {
            // Needs a single, non-null external repository entry whose connection type and subtype
            // ConnectionTypeManager reports as openable.
            return !states.IsPam && states.IsExternalRepository && states.IsSingle && states.Connection != null && ConnectionTypeManager.SupportOpen(states.Engine, states.Connection.ConnectionType, states.Connection.ConnectionSubType);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> NewSessionFromRepositoryEvenOffline = (source, states) =>
        {
            // Only the even-offline enable rule applies.
            return AllowEnabledEvenOffline(states);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> OpenRepository = (source, states) =>
        {
            // Identical to SwitchToConnectionRepository.
            return !states.IsPam && states.IsExternalRepository;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> OpenRepositoryEvenOffline = (source, states) =>
        {
            // Only the even-offline enable rule applies.
            return AllowEnabledEvenOffline(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> OpenRepositoryAction = (engine, source) =>
        {
            // Unlike SwitchToConnectionRepositoryAction, there is no null test and no
            // IConnectionSourceEx branch; the last argument is true.
            ActionManager.SwitchToConnectionRepository(engine, source.CurrentConnection, true);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> UploadImages = (source, states) =>
        {
            // ManageCustomImages uses the same availability test and also requires an
            // administrator.
            return CustomImageManager.IsImageManagementAvailable(states.Engine);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> UploadImagesEdited = (source, states) =>
        {
            // Same body as ManageOpenIdUploadedImages.
            return AllowEnabled(states) && IsNotReadOnlyMode(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> UploadImagesAction = (engine, source) =>
        {
            // The window runs modally and is disposed after Run returns.
            var win = new EntryImageManagementWindow(engine);
            win.Run();
            win.Dispose();
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> SessionMenu = (source, states) =>
        {
            // IsFavoritesVault takes no arguments, so it does not depend on the states passed in.
            return !states.IsPam && states.Feature.SessionMenu.IsSupported && !IsFavoritesVault;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> AddToSessionMenu = (source, states) =>
        {
            // Needs at least one selected connection or a current group connection; All over an
            // empty check-out list is true, so having no check-out records passes, while one
            // record held by another user blocks the command.
            return AllowEnabledEvenOffline(states) && !IsFavoritesVault
                                                   && (states.CurrentConnections.Length > 0 || source.CurrentGroupConnection != null)
                                                   && states.CanEdit
                                                   && states.Engine.Role.CanMove(states.CurrentConnection)
                                                   && !source.IsConnectionRootSelected
                                                   && !states.IsChildLegacyOrSubConnectionSelected
                                                   && IsActionAllowedByCheckOut(states)
                                                   && states.CheckoutInfos.All(c => !c.IsCheckedOutByOtherUser(states.Engine.Context.User.UserID))
                                                   && !states.IsPam
                                                   && !states.Engine.IsReadOnly;
        };

        /// <summary>
        /// Despite its name this is an action; it opens the diagnostic view for the engine.
        /// </summary>
        public static readonly Action<ConnectionEngine, IConnectionSource> OpenDiagnosticEdited = (engine, source) =>
        {
            ActionManager.ShowDiagnostic(engine);
        };

        /// <summary>
        /// Opens the profiler; both arguments are ignored.
        /// </summary>
        public static readonly Action<ConnectionEngine, IConnectionSource> OpenProfilerEdited = (engine, source) =>
        {
            ActionManager.ShowProfiler();
        };


        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> OpenSshKeyAgentManager = (source, states) =>
        {
            // Result comes only from IsNotReadOnlyMode.
            return IsNotReadOnlyMode(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> OpenSshKeyAgentManagerAction = (engine, source) =>
        {
            // Opens the key agent manager without using the engine or source.
            ActionManager.ShowKeyAgentManager();
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> OpenDocumentation = (source, states) =>
        {
            // states.CurrentConnection is read first without a null test, so it must be set; the
            // outer test needs a non-legacy document type, Handbook support and no external
            // repository.
            if (states.CurrentConnection.Document.DocumentType != DocumentConnectionType.Legacy
                && states.Engine.DataSource.Handbook.IsSupported
                && !states.IsExternalRepository)
            {
                // On an RDMSConnectionDataSource, a valid legacy child entry is excluded even when
                // the outer test passes; on other data sources it is not.
                if(states.Engine.DataSource is RDMSConnectionDataSource && states.HasValidConnection && states.Connection.IsChildLegacy)
                {
                    return false;
                }

                // EasyHandbook entries are excluded as well.
                if(states.CurrentConnection.ConnectionType == ConnectionType.EasyHandbook)
                {
                    return false;
                }

                return true;
            }

            return false;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> OpenDocumentationWD = (source, states) =>
        {
            // Only single, group or root selections can qualify; a multiple selection gives false.
            if (states.IsSingle || states.IsGroupSelected || states.IsRootSelected)
            {
                if (!states.IsSessionScriptTools && states.Engine.DataSource.Handbook.IsSupported
                                                 && states.Engine.Role.HasAccess(states.Connection, SecurityRoleRight.Documentation))
                {
                    // Online, this needs only AllowEnabled; offline, it also needs offline-mode
                    // permission, a documentation sync mode other than None and the even-offline
                    // rule. For example, offline with sync mode None gives false.
                    return (!states.Engine.IsOffline && AllowEnabled(states)) || (IsActionAllowedInOfflineMode(states)
                            && OfflineManager.GetSynchronizeDocumentationToOfflineMode(states.Engine,
                                states.CurrentConnection) != SynchronizeDocumentationToOfflineMode.None
                                && AllowEnabledEvenOffline(states));
                }
            }

            return false;
        };


        public static readonly Action<ConnectionEngine, IConnectionSource> OpenDocumentationAction = (engine, source) =>
        {
            // Documentation opens for the group-resolved form of the current connection.
            ActionManager.OpenDocumentation(engine, source.CurrentConnectionWithGroup);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> SessionScript = (source, states) =>
        {
            // Result comes only from IsNotReadOnlyMode.
            return IsNotReadOnlyMode(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> SessionScriptEdited = (engine, source) =>
        {
            // The action shows the network scan window; both arguments are ignored.
            ActionManager.ShowNetworkScan();
        };


        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> ImportEntries = (source, states) =>
        {
            // True everywhere except in the global vault.
            return !IsGlobalVault(states);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> ImportEntriesEdited = (source, states) =>
        {
            // Adds the CanImport rule to the global vault exclusion.
            return CanImport(states) && !IsGlobalVault(states);
        };


        public static readonly Action<ConnectionEngine, IConnectionSource> ImportEntriesAction = (engine, source) =>
        {
            // The import starts from the network scan with no engine or source passed.
            ActionManager.ImportFromNetworkScan();
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> ManageCustomImages = (source, states) =>
        {
            // Needs image management to be available and an administrator context.
            return CustomImageManager.IsImageManagementAvailable(states.Engine) && states.Engine.Context.IsAdministrator;
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> ManageOpenIdUploadedImages = (source, states) =>
        {
            // Same body as UploadImagesEdited.
            return AllowEnabled(states) && IsNotReadOnlyMode(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> ManageOpenIdUploadedImagesAction = (engine, source) =>
        {
            // Custom images of the given engine are migrated; the source is unused.
            CustomImageManager.MigrateCustomImages(engine);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditTemplate = (source, states) =>
        {
            // Depends only on the role's TemplateManagement right, not on the selection.
            return states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.TemplateManagement);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> EditTemplateEdited = (source, states) =>
        {
            // Only the general enable rule applies.
            return AllowEnabled(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> EditTemplateAction = (engine, source) =>
        {
            // No engine or source is passed to the template editor.
            ActionManager.EditTemplate();
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> PlaybackTrp = (source, states) =>
        {
            // Only the general enable rule applies.
            return AllowEnabled(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> PlaybackTrpEdited = (engine, source) =>
        {
            // The using block disposes the playback window even if Run throws.
            using (var win = new TerminalPlaybackTRPWindow())
            {
                win.Run();
            }
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> TlsHandshake = (source, states) =>
        {
            // Only the general enable rule applies.
            return AllowEnabled(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> TlsHandshakeAction = (engine, source) =>
        {
            var vm = new TlsDiagnosticViewModel(engine);
            // A null source, connection or host all collapse to an empty domain.
            string domain = source?.CurrentConnection?.Host ?? string.Empty;
            // The diagnostic starts only for a non-empty host; otherwise the window still opens,
            // with no domain set and nothing started.
            if (!String.IsNullOrEmpty(domain))
            {
                vm.Domain = domain;
                vm.Start();
            }

            // Shown modelessly on every path, so the call returns without waiting for the window.
            ViewLocator.ShowModeless(vm);
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> PortGenerator = (source, states) =>
        {
            // Only the general enable rule applies.
            return AllowEnabled(states);
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> PortGeneratorAction = (engine, source) =>
        {
            // Shown modelessly, so the call returns at once.
            ViewLocator.ShowModeless(new PortGeneratorViewModel(engine));
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> StartSessionRecord = (source, states) =>
        {
            // ConnectionWithGroup is null-tested before GroupDetails is read; virtual groups,
            // private vaults, offline engines, limited mode and root selection are all excluded,
            // and the role must hold the start/stop right.
            return SessionRecordingManager.IsSupported(states.Engine.DataSource)
                                                 && !states.Engine.IsOffline &&
                                                 states.ConnectionWithGroup != null
                                                 && !states.ConnectionWithGroup.GroupDetails.IsVirtual &&
                                                 !IsPrivateVault(states)
                                                 && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.SessionRecordingStartStop)
                                                 && IsNotLimitedMode(states)
                                                 && !states.IsRootSelected;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> StartSessionRecordEdited = (engine, source) =>
        {
            // When no current connection exists, nothing opens, even if the root is selected.
            if (source.CurrentConnection == null)
            {
                return;
            }

            // A root selection records the engine's root connection; otherwise the group-resolved
            // current connection is used.
            var connection = source.IsConnectionRootSelected ? engine.RootConnection : source.CurrentConnectionWithGroup;
            EmbeddedViewManager.Open(engine, connection, new EmbeddedRecordingView(connection), false);
            // Pumps pending UI events right after the embedded view is opened.
            ApplicationManager.DoEvents();
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> UnlockEntry = (source, states) =>
        {
            // Off development computers this is false before any lock state is read.
            if (!SystemService.IsDevelopmentComputer)
            {
                return false;
            }

            // Locks are keyed by the connection ID as a string; CurrentConnection must be non-null
            // here.
            var lockInfo = ConnectionManager.DataSource.State.GetLockEdit(states.CurrentConnection.ID.ToString());
            // True only for an edit-in-progress lock held by the current user; a lock held by
            // another user gives false.
            return lockInfo != null && lockInfo.State == ConnectionStateType.EditInProgress
                                    && lockInfo.UserID == states.Engine.Context.User.UserID;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> UnlockEntryAction = (engine, source) =>
        {
            var connection = source.CurrentConnection;
            if (connection == null)
            {
                return;
            }

            var lockInfo = ConnectionManager.DataSource.State.GetLockEdit(connection.ID.ToString());
            // Repeats the predicate's lock test, so the command cannot release another user's lock
            // even when called directly.
            if (lockInfo != null && lockInfo.State == ConnectionStateType.EditInProgress
                                 && lockInfo.UserID == engine.Context.User.UserID)
            {
                // The lock is released first so that the refreshes below see the entry as
                // unlocked.
                ConnectionManager.DataSource.State.ReleaseLockEdit(lockInfo.ConnectionID);
                ConnectionStateManager.RefreshConnectionStates(engine);
                EmbeddedViewManager.RefreshDashboard(engine, source);
                if (source is ConnectionTreeView tree)
                {
                    // Only a ConnectionTreeView source gets its row updated; other sources rely on
                    // the dashboard refresh.
                    tree.UpdateDisconnectedConnection(connection.ID, connection.GroupMain, connection.RemoteAppName);
                }
            }
        };

        public static readonly Func<IConnectionSource, ConnectionControlStates, bool> ApprovePamCheckout = (source, states) =>
        {
            // Needs a PAM entry and the right to approve PAM check-outs.
            return states.IsPam && states.CanApprovePam;
        };

        public static readonly Action<ConnectionEngine, IConnectionSource> ApprovePamCheckoutAction = (engine, source) =>
        {
            // Without a current connection no pending check-outs are shown.
            if (source.CurrentConnection == null)
            {
                return;
            }

            ActionManager.ViewPamConnectionPendingCheckouts(engine, source.CurrentConnection);
        };
    }
}
