/*
 * Defines the cached action descriptors for VPN open and close, application tools, network scans,
 * custom images, templates, terminal playback, TLS diagnostics and port generation. Each property
 * builds its ActionState on first read and stores it in its backing field, so later reads return
 * that same instance. Visible and Enabled are predicates over the two lambda arguments and mostly
 * read the second, state-like argument. Command performs the action. Most predicates combine
 * shared gates such as AllowEnabled, AllowEnabledEvenOffline and IsNotReadOnlyMode with
 * feature-specific checks.
 */
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Windows.ImageManagement;
using Client.Windows;
using Client.Views.Controls;
using Client.Views;
using Daldevel.RemoteDesktopManager.CynoNor;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        #region VPN

        /// <summary>
        /// Shown only when both the general VPN visibility helper and the state's open flag agree.
        /// Enabled only for a valid connection that has a grouped form whose VPN mode is not None.
        /// </summary>
        internal static ActionState OpenVPNState => openVPNState ?? (openVPNState = new ActionState()
        {
            Visible = (_, s) => IsVpnVisible(s) && s.IsVPNOpenVisible,
            Enabled = (_, s) => s.HasValidConnection && s.ConnectionWithGroup is not null && s.ConnectionWithGroup.VPN.Mode != VPNMode.None && AllowEnabledEvenOffline(s),
            Command = (e, s) =>
            {
                var conn = s.CurrentConnectionWithGroup;
                // This version's Prepare takes the same values as the close command: credentials
                // applied, the alternate host unless the entry's AlternalteHostVPNBefore flag is set.
                var connection = ConnectionManager.Prepare(conn, true, !conn.AlternalteHostVPNBefore, true, true, true, false);

                // The prepared connection is passed rather than the raw grouped entry, so the VPN
                // opens with the credentials and host chosen by Prepare.
                VPNManager.OpenVPN(e, connection);
            }
        });

        internal static ActionState CloseVPNState => closeVPNState ?? (closeVPNState = new ActionState()
        {
            Visible = (_, s) => IsVpnVisible(s) && s.IsVPNCloseVisible,
            Enabled = (_, s) => s.HasValidConnection && s.ConnectionWithGroup is not null && s.ConnectionWithGroup.VPN.Mode != VPNMode.None && AllowEnabledEvenOffline(s),
            Command = (e, s) =>
            {
                var conn = s.CurrentConnectionWithGroup;

                // The command can run without going through the Enabled check, so a missing
                // current entry ends it quietly.
                if (conn == null) return;

                // Uses the same Prepare arguments as the open command, so open and close resolve
                // the entry to the same prepared connection.
                var connection = ConnectionManager.Prepare(conn, true, !conn.AlternalteHostVPNBefore, true, true, true, false);

                VPNManager.CloseVPN(e, connection, true);
            }
        });

        #endregion

        #region APP
        /// <summary>
        /// Has no Visible or Enabled predicate, so only the command is set. It opens the personal
        /// certificate store of the current user.
        /// </summary>
        internal static ActionState EditCertificates => editCertificates ?? (editCertificates = new ActionState()
        {
            Command = (_, _) => UIManager.ShowCertificateFiles(StoreName.My, StoreLocation.CurrentUser)
        });

        internal static ActionState ViewPamDashboard => viewPamDashboard ?? (viewPamDashboard = new ActionState()
        {
            Visible = (_, s) => ShouldShowPamDashboard(s),
            Command = (e, _) =>
            {
                string errorMessage;

                // The license check fills errorMessage through its out parameter. On failure that
                // message is shown and the dashboard is not opened.
                if (!LicenseManager.HasValidPAMLicense(e, out errorMessage, null))
                {
                    UIManager.ShowErrorMessage(errorMessage);
                    return;
                }

                ActionManager.ViewPamDashboard(e);
            }
        });

        /// <summary>
        /// Shows the Report an issue window and report the issue to the connection repository
        /// </summary>
        internal static ActionState ReportAnIssueState => reportAnIssueState ?? (reportAnIssueState = new ActionState()
        {
            Visible = (_, s) => AllowEnabled(s) && s.Connection is not null && !s.IsExternalRepository && s.IsSingle && !s.Connection.IsBroken && s.Engine.DataSource.SupportReportAnIssue && !s.Engine.IsOffline && !IsPrivateVault(s) && !s.IsPam,
            Command = (e, s) =>
            {
                // Visible already requires a single, non-broken entry, but the entry is read again
                // here and checked for null, because it can be gone by the time the command runs.
                var conn = s.CurrentConnection;

                if (conn == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.EntryNotFound);
                    return;
                }

                // The using block disposes the window even when the dialog is cancelled.
                using (var window = new ConnectionReportAnIssueWindow(conn.ID))
                {
                    // The analytics event and the report happen only when the dialog returns Ok.
                    // The view refresh below runs for every response.
                    if (window.Run() == (int) Gtk.ResponseType.Ok)
                    {
                        AnalyticsManager.AddFeatureEvent(FeatureType.ReportAnIssue, "", "", "");
                        ConnectionManager.DataSource.ReportAnIssue(window.Issue, conn);
                    }
                    UIManager.RefreshView();
                }
            }
        });

        internal static ActionState SelectConnectionVaultState =>
           selectConnectionVaultState ?? (selectConnectionVaultState = new()
           {
               Visible = (_, s) => !s.IsPam && s.IsExternalRepository,
               Enabled = (_, s) => AllowEnabledEvenOffline(s),
               Command = (e, s) =>
               {
                   // Visible dereferences s directly, but the command uses null-conditional
                   // access, so a null state or missing entry does nothing.
                   if (s?.CurrentConnection is null)
                       return;

                   // When the state can supply a richer connection, the tuple's first item
                   // replaces e, and the entry goes through SwitchConnectionRepository. Other
                   // states fall back to SwitchToConnectionRepository with the plain current
                   // entry. Both pass false, whereas SwitchToConnectionRepositoryState passes
                   // true.
                   if (s is IConnectionSourceEx source)
                   {
                       (e, var conn) = source.CurrentConnectionEx;
                       ActionManager.SwitchConnectionRepository(e, conn, false);
                   }
                   else
                       ActionManager.SwitchToConnectionRepository(e, s.CurrentConnection, false);
               }
           });

        /// <summary>
        /// Offered only for one non-PAM entry in an external repository whose type and subtype
        /// ConnectionTypeManager reports as openable. The command is the ActionManager method
        /// itself.
        /// </summary>
        internal static ActionState SelectAndOpenState =>
            selectAndOpenState ?? (selectAndOpenState = new()
            {
                Visible = (_, s) =>  !s.IsPam && s.IsExternalRepository && s.IsSingle && s.Connection is not null && ConnectionTypeManager.SupportOpen(s.Connection.ConnectionType, s.Connection.ConnectionSubType),
                Enabled = (_, s) => AllowEnabledEvenOffline(s),
                Command = ActionManager.SelectAndOpen
            });

        internal static ActionState SwitchToConnectionRepositoryState =>
            switchToConnectionRepositoryState ?? (switchToConnectionRepositoryState = new()
            {
                Visible = (_, s) => !s.IsPam && s.IsExternalRepository,
                Enabled = (_, s) => AllowEnabledEvenOffline(s),
                Command =  (e, s) => ActionManager.SwitchToConnectionRepository(e, s.CurrentConnection, true)
            });


        /// <summary>
        /// Visible depends only on whether the engine offers image management. Enabled also
        /// requires that read-only mode is off.
        /// </summary>
        internal static ActionState ImagesState => imagesState ?? (imagesState = new ActionState()
        {
            Visible = (_, s) => CustomImageManager.IsImageManagementAvailable(s.Engine),
            Enabled = (_, s) => AllowEnabled(s) && IsNotReadOnlyMode(s),
            Command = (e, _) =>
            {
                // The window is run modally, then disposed explicitly after Run returns.
                var window = new EntryImageManagementWindow();
                window.Run();
                window.Dispose();
            }
        });

        /// <summary>
        /// Visible and Enabled both exclude PAM and the favorites vault, so a change to one
        /// predicate may need the same change in the other.
        /// </summary>
        internal static ActionState MoveToAnotherGroupState => moveToAnotherGroupState ?? (moveToAnotherGroupState = new ActionState()
        {
            Visible = (_, s) => !s.IsPam && s.Feature.SessionMenu.IsSupported && !IsFavoritesVault,
            Enabled = (source, s) => AllowEnabledEvenOffline(s) &&
                                     !IsFavoritesVault &&
                                     (s.CurrentConnections.Length > 0 || source.CurrentGroupConnection != null) &&
                                     s.CanEdit &&
                                     s.Engine.Role.CanMove(s.CurrentConnection) &&
                                     !source.IsConnectionRootSelected &&
                                     !s.IsChildLegacyOrSubConnectionSelected &&
                                     IsActionAllowedByCheckOut(s) && s.CheckoutInfos.All(c => !c.IsCheckedOutByOtherUser(s.Engine.Context.User.UserID)) &&
                                     !s.IsPam &&
                                     !s.Engine.IsReadOnly,
            Command = SessionMenuManager.MoveToAnotherGroup
        });

        internal static ActionState DiagnosticState => diagnosticState ?? (diagnosticState = new ActionState()
        {
            Command = (e, _) => ActionManager.ShowDiagnostic(e)
        });

        /// <summary>
        /// Uses ??=, which caches in the same way as the ?? pattern used by the other properties.
        /// </summary>
        internal static ActionState ProfilerState => profilerState ??= new ActionState()
        {
            Command = (_, _) => ActionManager.ShowProfiler()
        };


        internal static ActionState ViewKeyAgentManager => viewKeyAgentManager ?? (viewKeyAgentManager = new ActionState()
        {
            Enabled = (_, s) => IsNotReadOnlyMode(s),
            Command = (_, _) => ActionManager.ShowKeyAgentManager()
        });

        internal static ActionState ViewHandbook => viewHandbook ?? (viewHandbook = new ActionState()
        {
            Visible = (source, s) => s.CurrentConnection.Document.DocumentType != DocumentConnectionType.Handbook &&
                                     s.Engine.DataSource.Handbook.IsSupported &&
                                     !s.IsExternalRepository &&
                                     !(s.Engine.DataSource is RDMSConnectionDataSource && (s.HasValidConnection && s.Connection.IsChildLegacy) ||
                                     s.CurrentConnection.ConnectionType == ConnectionType.QuickConnect),
            Enabled = (source, s) => (s.IsSingle || s.IsGroupSelected || s.IsRootSelected) && 
                                     !s.IsSessionScriptTools && 
                                     s.Engine.DataSource.Handbook.IsSupported && 
                                     s.Engine.Role.HasAccess(s.Connection, SecurityRoleRight.ViewRead) && 
                                     ((!s.Engine.IsOffline && AllowEnabled(s)) ||
                                      (IsActionAllowedInOfflineMode(s) && OfflineManager.GetSynchronizeDocumentationToOfflineMode(s.Engine, s.CurrentConnection) != SynchronizeDocumentationToOfflineMode.Never &&  AllowEnabledEvenOffline(s))),
            Command = (e, source) => ActionManager.OpenDocumentation(e, source.CurrentConnectionWithGroup)
        });

        #endregion

        #region Scan
        internal static ActionState NetworkScanState => networkScanState ?? (networkScanState = new ActionState()
        {
            Enabled = (_, s) => IsNotReadOnlyMode(s),
            Command = (_, _) => ActionManager.ShowNetworkScan()
        });

        /// <summary>
        /// Both Visible and Enabled exclude the global vault. Enabled also needs CanImport.
        /// </summary>
        internal static ActionState ImportNetworkScanState => importNetworkScanState ?? (importNetworkScanState = new ActionState()
        {
            Visible = (_, s) => !IsGlobalVault(s),
            Enabled = (_, s) => CanImport(s) && !IsGlobalVault(s),
            Command = (_, _) => ActionManager.ImportFromNetworkScan()
        });
        #endregion

        /// <summary>
        /// Shown only to administrators, and only where image management is available.
        /// </summary>
        internal static ActionState MigrateCustomImagesState => migrateCustomImagesState ?? (migrateCustomImagesState = new ActionState()
        {
            Visible = (_, s) =>
                CustomImageManager.IsImageManagementAvailable(s.Engine) && s.Engine.Context.IsAdministrator,
            Enabled = (_, s) => AllowEnabled(s) && IsNotReadOnlyMode(s),
            Command = (e, _) => CustomImageManager.MigrateCustomImages(e)
        });

        /// <summary>
        /// Visibility follows the role's SecurityRolesRead data source right. Enabled uses only the
        /// general AllowEnabled gate.
        /// </summary>
        internal static ActionState EditTemplates => editTemplatesState ?? (editTemplatesState = new ActionState()
        {
            Visible = (_, s) => s.Engine.Role.HasAccess(SecurityRoleDataSourceRight.SecurityRolesRead),
            Enabled = (_, s) => AllowEnabled(s),
            Command = (_, _) => ActionManager.EditTemplate(),
        });

        #region Terminal Services Player

        internal static ActionState TerminalPlaybackTrpState => terminalPlaybackTrpState ?? (terminalPlaybackTrpState = new ActionState()
        {
            Enabled = (_, s) => AllowEnabled(s),
            Command = (_, _) =>
            {
                // Disposal through using happens even if Run throws.
                using (TerminalPlaybackTRPWindow window = new TerminalPlaybackTRPWindow())
                {
                    window.Run();
                }
            }
        });
        #endregion

        #region TLS Diagnostics
        internal static ActionState TlsDiagnosticsState => tlsDiagnosticsState ?? (tlsDiagnosticsState = new()
        {
            Enabled = (_, s) => AllowEnabled(s),
            Command = (e, source) =>
            {
                // A null source, entry or host collapses to an empty string.
                var host = source?.CurrentConnection?.Host ?? string.Empty;
                var vm = new TlsDiagnosticViewModel(e);
                // The diagnostic starts at once only when a host is known. With no host, the view
                // still opens, but idle and with no domain set.
                if (!string.IsNullOrEmpty(host))
                {
                    vm.Domain = host;
                    vm.Start();
                }
                // Shown modeless, so the command returns without waiting for the diagnostic view
                // to close.
                ViewLocator.ShowModeless(vm);
            }
        });
        #endregion

        /// <summary>
        /// Enabled uses only the general AllowEnabled gate. The command opens the generator view
        /// modeless and passes null and false to its constructor.
        /// </summary>
        internal static ActionState PortGeneratorState => portGeneratorState ?? (portGeneratorState = new ActionState()
        {
            Enabled = (_, s) => AllowEnabled(s),
            Command = (e, _)
                => ViewLocator.ShowModeless(new PortGeneratorViewModel(e, null, false))
        });
    }
}
