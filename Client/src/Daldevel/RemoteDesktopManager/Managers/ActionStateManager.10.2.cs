/*
 * Defines the ActionState entries behind a group of menu and toolbar commands, from VPN open and
 * close through issue reporting, repository switching, images, recordings, edit-lock release and
 * PAM checkouts. Each entry pairs optional Visible and Enabled predicates, which read the source
 * view and a states snapshot, with a Command that acts on the source view. Each property builds
 * its ActionState on first read with ??= and keeps it in a backing field, so later reads return
 * that same instance. Shared predicates such as AllowEnabled, AllowEnabledEvenOffline and
 * IsNotReadOnlyMode decide most enabled rules, so changing one affects many commands.
 */
using Client;
using Client.Views.Controls;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.ImageManagement;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionStateManager
    {
        /// <summary>
        /// Enabled only when a connection with its group is resolved and its VPN mode is anything
        /// but VPNNone, so a selection with no VPN configured greys the command out even where
        /// Visible is true.
        /// </summary>
        public static ActionState OpenVPNState => openVPNState ??=
        new ActionState
        {
            Visible = (source, states) => IsVpnVisible(states) && states.IsVPNOpenVisible,
            Enabled = (source, states) => states.HasConnection && states.ConnectionWithGroup is not null && states.ConnectionWithGroup.VPN.Mode is not VPNMode.VPNNone && AllowEnabledEvenOffline(states),
            Command = source =>
            {
                var connection = source.CurrentConnectionWithGroup;

                // The third Prepare flag is the negation of AlternalteHostVPNBefore, so an entry
                // with that flag set prepares with false there; the other flags are fixed for both
                // VPN commands.
                VPNManager.OpenVPN(ConnectionManager.Prepare(connection,
                    true,
                    !connection.AlternalteHostVPNBefore,
                    true,
                    true,
                    true,
                    false), null);
            }
        };

        public static ActionState CloseVPNState => closeVPNState ??=
        new ActionState
        {
            Visible = (source, states) => IsVpnVisible(states) && states.IsVPNCloseVisible,
            Enabled = (source, states) => states.HasConnection && states.ConnectionWithGroup is not null && states.ConnectionWithGroup.VPN.Mode is not VPNMode.VPNNone && AllowEnabledEvenOffline(states),
            Command = source =>
            {
                var connection = source.CurrentConnectionWithGroup;
                // Unlike the open command, the close command stops quietly when no connection with
                // group is resolved.
                if (connection is null)
                    return;

                // CloseVPN receives the same prepared connection as OpenVPN would, plus a trailing
                // true.
                VPNManager.CloseVPN(ConnectionManager.Prepare(connection,
                    true,
                    !connection.AlternalteHostVPNBefore,
                    true,
                    true,
                    true,
                    false), true);
            }
        };

        public static ActionState EditCertificates => editCertificates ??=
        new ActionState
        {
            Command = (_) => UIManager.ShowCertificateFiles(StoreName.My, StoreLocation.CurrentUser)
        };

        public static ActionState ViewPamDashboard => viewPamDashboard ??=
        new ActionState
        {
            Visible = (origin, states) => ShouldShowPamDashboard(states),
            Command = (_) =>
            {
                // The PAM license is checked on every execution, not only when computing
                // visibility; on failure the message filled by the check is shown and the
                // dashboard is not opened.
                if (!LicenseManager.HasValidPAMLicense(ConnectionManager.DataSource, out string message))
                {
                    UIManager.ShowErrorMessage(message);
                    return;
                }

                ActionManager.ViewPamDashboard();
            }
        };

        /// <summary>
        /// Visible requires a single, non-broken connection in a data source that supports issue
        /// reports, with the engine online, outside an external repository, a private vault and
        /// PAM.
        /// </summary>
        public static ActionState ReportAnIssueState => reportAnIssueState ??=
        new ActionState() { 
            Visible = (origin, states) => AllowEnabled(states) && states.Connection is not null && !states.IsExternalRepository && states.IsSingle && !states.Connection.IsBroken && states.Engine.DataSource.SupportReportAnIssue && !states.Engine.IsOffline && !IsPrivateVault(states) && !states.IsPam,
            Command = (source) =>
            {
                var connection = source.CurrentConnection;
                // The current connection is read again at execution time; if it is gone, an
                // entry-not-found error is shown instead of opening the dialog.
                if (connection is null)
                {
                    UIManager.ShowErrorMessage(MsgResources.EntryNotFound);
                    return;
                }

                using var window = new ConnectionReportAnIssueWindow(connection.ID);

                // Only an Ok response records the analytics event and submits the issue;
                // cancelling skips both, but RefreshView still runs.
                if (window.Run() == (int)Gtk.ResponseType.Ok)
                {
                    AnalyticsManager.AddFeatureEvent(FeatureType.ReportAnIssue);
                    ConnectionManager.DataSource.ReportAnIssue(window.Issue, connection);
                }
                UIManager.RefreshView();
            } 
        };

        public static ActionState SelectConnectionVaultState => selectConnectionVaultState ??=
        new ActionState()
        {
            Visible = (_, states) => !states.IsPam && states.IsExternalRepository,
            Enabled = (_, states) => AllowEnabledEvenOffline(states),
            Command = (source) => ActionManager.SwitchToConnectionRepository(source.CurrentConnection),
        };

        public static ActionState SelectAndOpenState => selectAndOpenState ??=
        new ActionState()
        {
            Visible = (source, states) => !states.IsPam && states.IsExternalRepository && states.IsSingle && states.Connection is not null && ConnectionTypeManager.SupportOpen(states.Connection.ConnectionType, states.Connection.ConnectionSubType),
            Enabled = (_, states) => AllowEnabledEvenOffline(states),
            Command = ActionManager.SelectAndOpen,
        };

        public static ActionState SwitchToConnectionRepositoryState => switchToConnectionRepositoryState ??=
        new ActionState()
        {
            Visible = (source, states) => !states.IsPam && states.IsExternalRepository,
            Enabled = (_, states) => AllowEnabledEvenOffline(states),
            Command = (source) => ActionManager.SwitchToConnectionRepository(source.CurrentConnection, true),
        };

        public static ActionState ImagesState => imagesState ??=
        new ActionState()
        {
            Visible = (_, _) => CustomImageManager.IsImageManagementAvailable,
            Enabled = (_, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
            Command = (_) =>
            {
                using var window = new EntryImageManagementWindow();
                window.Run();
            }
        };

        public static ActionState MoveToAnotherGroupState => moveToAnotherGroupState ??=
        new ActionState()
        {
            Visible = (_, states) => !states.IsPam && states.Feature.SessionMenu.IsSupported && !IsFavoritesVault,
            Enabled = (source, states) => AllowEnabledEvenOffline(states) && !IsFavoritesVault && (states.CurrentConnections.Any() || source.CurrentGroupConnection is not null) && states.CanEdit && states.Engine.Role.CanMove(states.CurrentConnection) && !source.IsConnectionRootSelected && !states.IsChildLegacyOrSubConnectionSelected && !ConnectionStateManager.ContainsCheckedOutByOtherUser(states.CurrentConnections, states.Engine) && IsActionAllowedByCheckOut(states) && !states.IsPam && !states.Engine.IsReadOnly,
            Command = SessionMenuManager.MoveToAnotherGroup,
        };

        public static ActionState DiagnosticState => diagnosticState ??= 
        new ActionState()
        { 
            Command = (_) => ActionManager.ShowDiagnostic(),
        };

        public static ActionState ProfilerState => profilerState ??= 
        new ActionState()
        { 
            Command = (_) => ActionManager.ShowProfiler(),
        };

        public static ActionState ViewKeyAgentManager => viewKeyAgentManager ??= 
        new ActionState()
        {
            Enabled = (_, states) => IsNotReadOnlyMode(states),
            Command = (source) => ActionManager.ShowKeyAgentManager()
        };

        public static ActionState ViewHandbook => viewHandbook ??=
        new ActionState()
        {
            Visible = (source, states) => states.CurrentConnection.Document.DocumentType != DocumentConnectionType.Deleted && states.Engine.DataSource.Handbook.IsSupported && !states.IsExternalRepository && (states.Engine.DataSource is not RDMSConnectionDataSource || !states.HasConnection || !states.Connection.IsChildLegacy) && (states.CurrentConnection.ConnectionType != ConnectionType.Document),
            Enabled = (source, states) => (states.IsSingle || states.IsGroupSelected || states.IsRootSelected) && !states.IsSessionScriptTools && states.Engine.DataSource.Handbook.IsSupported && states.Engine.Role.HasAccess(states.Connection, SecurityRoleRight.OpenHandbook) && (((!states.Engine.IsOffline && AllowEnabled(states)) || (IsActionAllowedInOfflineMode(states) && OfflineManager.GetSynchronizeDocumentationToOfflineMode(states.Engine, states.CurrentConnection) != SynchronizeDocumentationToOfflineMode.NotSynchronized && AllowEnabledEvenOffline(states)))),
            Command = source => ActionManager.OpenDocumentation(source.CurrentConnectionWithGroup)
        };

        public static ActionState NetworkScanState => networkScanState ??=
        new ActionState()
        {
            Enabled = (_, states) => IsNotReadOnlyMode(states),
            Command = (_) => ActionManager.ShowNetworkScan()
        };

        public static ActionState ImportNetworkScanState => importNetworkScanState ??= 
        new ActionState()
        {
            Visible = (origin, states) => !IsGlobalVault(states),
            Enabled = (source, states) => CanImport(states) && !IsGlobalVault(states),
            Command = (_) => ActionManager.ImportFromNetworkScan()
        };

        public static ActionState MigrateCustomImagesState => migrateCustomImagesState ??=
        new ActionState()
        {
            Visible = (_, states) => CustomImageManager.IsImageManagementAvailable && states.Engine.Context.IsAdministrator,
            Enabled = (_, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
            Command = (_) => CustomImageManager.MigrateCustomImages(),
        };

        public static ActionState EditTemplates => editTemplatesState ??=
        new ActionState()
        {
            Visible = (_, states) => states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.OpenTemplateManager),
            Enabled = (_, states) => AllowEnabled(states),
            Command = (_) => ActionManager.EditTemplate(),
        };

        public static ActionState TerminalPlaybackTrpState => terminalPlaybackTrpState ??=
        new ActionState()
        {
            Enabled = (_, states) => AllowEnabled(states),
            Command = (_) =>
            {
                using var window = new TerminalPlaybackTRPWindow();
                window.Run();
            }
        };

        public static ActionState ViewConnectionRecordingState => viewConnectionRecordingState ??=
        new ActionState()
        {
            Visible = (_, states) => SessionRecordingManager.IsSupported(states.Engine.DataSource) && !states.Engine.IsOffline && states.ConnectionWithGroup is not null && !states.ConnectionWithGroup.GroupDetails.IsVirtual && !IsPrivateVault(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.OpenSessionRecordingViewer) && IsNotLimitedMode(states) && !states.IsRootSelected,
            Command = source =>
            {
                if (source.CurrentConnection is null)
                    return;

                // When the source reports the connection root selected, the shared root connection
                // is used instead of the current connection with group.
                var connection = source.IsConnectionRootSelected ? RootConnectionManager.RootConnection : source.CurrentConnectionWithGroup;
                EmbeddedViewManager.Open(connection, new EmbeddedRecordingView(connection), false);
                // Pumps pending UI events right after opening, so the embedded view can render
                // before the handler returns.
                ApplicationManager.DoEvents();
            }
        };

        public static ActionState UnlockConnectionState => unlockConnectionState ??=
        new ActionState()
        {
            Visible = (_, states) => !SystemService.IsDevelopmentComputer ? false : states.CurrentConnection is Connection connection && ConnectionManager.DataSource.State.GetLockEdit(connection.ID.ToString()) is ConnectionStateInformation info && info.State is ConnectionStateType.LockEdit && info.UserID == states.Engine.Context.User?.UserID,
            Command = source =>
            {
                Connection connection = source.CurrentConnection;
                if (connection == null)
                {
                    return;
                }

                ConnectionStateInformationDetail info = ConnectionManager.DataSource.State.GetLockEdit(connection.ID.ToString());
                // The lock is fetched and checked again at execution, against the engine resolved
                // for the connection, so a lock released or taken by someone else since the menu
                // was built is left alone.
                if (info == null || info.State != ConnectionStateType.LockEdit || info.UserID != EngineCurrencyManager.EngineOrDefault(connection).Context.User?.UserID)
                {
                    return;
                }

                // After release, connection states are refreshed before the dashboard, so the
                // dashboard reads the updated lock state.
                ConnectionManager.DataSource.State.ReleaseLockEdit(info.ConnectionID);
                ConnectionStateManager.RefreshConnectionStates();
                EmbeddedViewManager.RefreshDashboard(source);

                // Only a tree view source gets its node for this connection updated; other sources
                // rely on the refreshes above.
                if (source is ConnectionTreeView cnx)
                {
                    cnx.UpdateDisconnectedConnection(connection.ID, connection.GroupMain, connection.RemoteAppName);
                }

            }
        };

        public static ActionState PendingCheckoutsState => pendingCheckoutsState ??=
        new ActionState()
        {
            Visible = (source, states) => states.IsPam && states.CanApprovePam,
            Command = (source) =>
            {
                if (source.CurrentConnection == null)
                {
                    return;
                }

                ActionManager.ViewPamConnectionPendingCheckouts(source.CurrentConnection);
            }

        };


    }
}
