/*
 * Turns internal links that use the "rdm" scheme into actions inside the running client and builds
 * such links for connections. Navigate is the single entry point: it ignores any other scheme,
 * reads the action name from the URI host, and dispatches on it. Some actions are handled inline,
 * while longer ones go to private Process helpers that pull their own query parameters from the
 * URI. Most branches end by refreshing or reloading a view so the effect is visible. Any host that
 * names no known action falls to the default branch, which does nothing outside a development
 * computer.
 */
using Client.Interfaces;
using Client.Tools.SystemTrayNotifier;
using Client.Views.Controls;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.RepositoryAccess;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Internal;
using Daldevel.RemoteDesktopManager.Business.PasswordManager;
using Daldevel.RemoteDesktopManager.Business.Rdm;
using Daldevel.RemoteDesktopManager.Business.Shared.Dashboard;
using RemoteDesktopManager.Business.Shared.Dashboard;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class NavigationInternalManager
    {
        /// <summary>
        /// Dashboard names compared against the default URI parameter in the ViewDashboard case;
        /// any other value loads the root dashboard.
        /// </summary>
        internal const string Administration = "Administration";
        internal const string PamVault = "PamVault";

        /// <summary>
        /// Generates a "rdm://"-style url for the specified connection
        /// </summary>
        public static string GenerateOpenConnectionUri(ConnectionEngine engine, Connection connection)
        {
            // Delegates building to ProtocolHandlerManager with the Open action fixed, so the
            // engine and connection alone decide the rest of the link.
            return ProtocolHandlerManager.GenerateUri(engine, connection, ProtocolHandlerAction.Open);
        }

        /// <summary>
        /// Returns TRUE if the url refers to RDM protocol. Otherwise will return FALSE if it's a web navigation.
        /// </summary>
        public static bool IsInternal(Uri uri)
        {
            // Ordinal comparison against lowercase "rdm"; System.Uri normalises the scheme to
            // lowercase, so a link typed as "RDM:" also counts as internal.
            if (uri.Scheme == "rdm")
                return true;

            return false;
        }

        public static void Navigate(ConnectionEngine engine, Uri uri)
        {
            // Web links and any other scheme are ignored without error, so callers can pass every
            // clicked URI here.
            if (!IsInternal(uri)) 
                return;

            ProtocolHandlerAction action = GetProtocolHandlerAction(uri.Host);
            
            switch (action)
            {
                case ProtocolHandlerAction.Open:
                {
                        ProcessOpen(uri, engine);
                        break;
                }

                // These three actions share one handler that resolves the checkout once and then
                // switches on the action again.
                case ProtocolHandlerAction.PAMCheckoutRequest:
                case ProtocolHandlerAction.PAMCheckInRequest:
                case ProtocolHandlerAction.PAMCancelCheckoutRequest:
                {
                    ProcessPam(uri, action);
                    break;
                }

                case ProtocolHandlerAction.ExecuteAction:
                {
                    ProcessExecuteAction(engine, uri);
                    break;
                }

                case ProtocolHandlerAction.ClipboardCopyText:
                {
                    // The default parameter is URL-decoded before copying, so escaped characters
                    // such as %20 reach the clipboard as a space.
                    ClipboardManager.Copy(engine, uri.ExtractUrlDefaultParameter().UrlDecode());
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.ContentCopiedToClipboard, SvgNames.Copy);
                    break;
                }

                case ProtocolHandlerAction.ViewDashboard:
                {
                    switch (uri.ExtractUrlDefaultParameter())
                    {
                        // For the administration dashboard the logs view, when it exists, is given
                        // the engine before the overview is saved, so it shows that engine's data.
                        case Administration:
                            EmbeddedViewManager.AdministrationLogsView?.LoadEngine(engine);
                            ActionManager.SaveAsAdministrationDashboardOverView();
                            break;
                        case PamVault:
                            ActionManager.SaveAsRootPamDashboardOverview();
                            break;
                        default:
                            ActionManager.SaveAsRootDashboardOverView();
                            break;
                    }
                    break;
                }

                case ProtocolHandlerAction.ChangeRepository:
                {
                    ActionManager.ChangeCurrentRepository(engine);
                    break;
                }
                
                case ProtocolHandlerAction.ManageAccessRequestForPendingList:
                {
                    ActionManager.ShowAccessRequestList(AccessRequestStatus.Pending);
                    break;
                }
                case ProtocolHandlerAction.ManageAccessRequestForHistory:
                {
                    ActionManager.ShowAccessRequestList(AccessRequestStatus.History);
                    break;
                }
                

                case ProtocolHandlerAction.AccessRequestApprove:
                {
                    ProcessApproveAccessRequest(uri, engine);
                    break;
                }

                case ProtocolHandlerAction.AccessRequestDeny:
                {
                    ProcessDenyAccessRequest(uri, engine);
                    break;
                }
                case ProtocolHandlerAction.AccessRequestView:
                {
                    ProcessViewRepositoryAccessRequest(engine);
                    break;
                }
                case ProtocolHandlerAction.VaultAccessRequestApprove:
                {
                    ProcessApproveVaultAccessRequest(uri, engine);
                    break;
                }
                case ProtocolHandlerAction.VaultAccessRequestDeny:
                {
                    ProcessDenyVaultAccessRequest(uri, engine);
                    break;
                }

                case ProtocolHandlerAction.ViewMainWindow:
                {
                    EmbeddedViewManager.RefreshDashboard(engine, UIManager.FrmMain);
                    break;
                }
                
                case ProtocolHandlerAction.ManageLicenses:
                {
                    // Shown only when the registration check passes; otherwise the link does
                    // nothing and shows no message.
                    if (RegistrationManager.CanShowLicenses(engine))
                        ActionManager.ManageLicenses(true);

                    break;
                }

                case ProtocolHandlerAction.DataSourceSystemSettings:
                {
                    // Gated on the role's ManageDataSources right, so a user without it gets no
                    // effect from the link.
                    if (engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageDataSources))
                        ActionManager.DataSourceSystemSettings(engine);

                    break;
                }

                case ProtocolHandlerAction.RegisterVersion:
                {
                    ActionManager.RegisterVersion();
                    break;
                }
                case ProtocolHandlerAction.ReviveGoToUrl:
                {
                    // Split always returns at least one element, so parameters[0] exists even
                    // without a ';'. For "a;b" the URL is "a" and the analytics value "b"; for "a"
                    // the analytics value stays empty.
                    string[] parameters = uri.ExtractUrlDefaultParameter().Split(';');
                    string analytics = string.Empty;
                    if (parameters.Length >= 2)
                        analytics = parameters[1];
                    TrackingManager.OpenUrl(parameters[0], analytics);
                    break;
                }
                case ProtocolHandlerAction.ExecuteWebAction:
                {
                    // The parameter must hold "template;connectionId". The first part is a URL
                    // with variables and the second is looked up in the data source engine. With
                    // fewer than two parts nothing opens.
                    string[] parameters = uri.ExtractUrlDefaultParameter().Split(';');

                    if (parameters.Length >= 2)
                    {
                        var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(parameters[1]);
                        // Variables in the template are resolved against the engine and the found
                        // connection, which may be null if the ID matched nothing.
                        string url = VariableManager.ReplaceVariables(engine, parameters[0], connection);
                        WebBrowserService.OpenBrowser(url);
                    }
                    break;
                }
                case ProtocolHandlerAction.DashboardWarningRemove:
                {
                    // The warning key is stored as hidden before the dashboard refresh, so the
                    // refreshed dashboard no longer shows it; the temporary variant below follows
                    // the same order.
                    DashboardWarningManager.AddHiddenWarning(uri.ExtractUrlDefaultParameter());
                    UIManager.FrmMain.RefreshDashboard();
                    break;
                }
                case ProtocolHandlerAction.DashboardWarningRemoveTemporarily:
                {
                    DashboardWarningManager.AddTemporaryHiddenWarning(uri.ExtractUrlDefaultParameter());
                    UIManager.FrmMain.RefreshDashboard();
                    break;
                }
                case ProtocolHandlerAction.DashboardSortSecurity:
                {
                    string parameter = uri.ExtractUrlDefaultParameter();
                    string[] parameters = parameter.Split(';');
                    // Only the first ';' segment is used. int.Parse throws FormatException on
                    // non-numeric text, and the enum cast accepts any integer without a range
                    // check.
                    int val = int.Parse(parameters[0]);

                    OptionManager.OptionExtension.SecurityDashboardSortOrder = (SecurityDashboardSortOrder)val;

                    // The content is redrawn only when the current embedded view is a report
                    // viewer; otherwise the new sort order is saved and applied on a later load.
                    if (EmbeddedViewManager.CurrentEmbeddedView is IReportViewer view)
                        view.RefreshContent();

                    break;
                }
                
                case ProtocolHandlerAction.UsersManagement:
                {
                    ActionManager.UsersManagement();
                    break;
                }
                case ProtocolHandlerAction.UserGroupsManagement:
                {
                    ActionManager.UserGroupsManagement();
                    break;
                }
                case ProtocolHandlerAction.RepositoriesManagement:
                {
                    ActionManager.RepositoriesManagement();
                    break;
                }
                case ProtocolHandlerAction.AccountSettings:
                {
                    // Same registration gate as ManageLicenses, but this overload is given the
                    // engine instead of a flag.
                    if (RegistrationManager.CanShowLicenses(engine))
                        ActionManager.ManageLicenses(engine);

                    break;
                }

                case ProtocolHandlerAction.AdministrationLog:
                {
                    ActionManager.ViewAdministrationLogs();
                    break;
                }

                case ProtocolHandlerAction.DashboardCustomizeWidget:
                {
                    CustomizeDashboardWidgets(engine);
                    break;
                }

                case ProtocolHandlerAction.DaldevelSend:
                {
                    ProcessDaldevelSend(engine, uri);
                    break;
                }

                case ProtocolHandlerAction.ViewCertificate:
                {
                    ActionManager.ViewConnections(ConnectionContent.Certificate, SvgNames.Certificate, UIResources.lblCertificate);
                    break;
                }

                case ProtocolHandlerAction.ViewSSHKeys:
                {
                    ActionManager.ViewConnections(ConnectionContent.SshKey, SvgNames.PrivateKey, UIResources.lblSSHKeys);
                    break;
                }

                case ProtocolHandlerAction.Search:
                {
                    // Looks in the data source engine first, then the private vault; selection
                    // happens only if one of them returns a connection.
                    var connection = FindConnection(uri.ExtractSessionUrlOpenParameter());

                    if (connection is not null)
                        UIService.FrmMain.SelectConnection(connection);

                    break;
                }

                case ProtocolHandlerAction.MountSharedDriveUpgrade:
                {
                    UIManager.ShowMessage(MsgResources.SharingNetWorkDrivesIsNotSupportedForFreeVersionUsers);
                    break;
                }
                case ProtocolHandlerAction.AccessRequestCheckIn:
                {
                    ProcessCheckIn(uri, engine);
                }
                // This break sits outside the case block but still ends the AccessRequestCheckIn
                // case.
                break;
                default:
                {
                    // Unregistered actions, including None from a failed parse, are silent for
                    // users and only flagged on development machines.
                    if (SystemService.IsDevelopmentComputer)
                        UIManager.ShowMessage("ProtocolAction not registered");
                    break;
                }
            }
        }

        private static void CustomizeDashboardWidgets(ConnectionEngine engine)
        {
            // Changes are applied only when the dialog returns Ok; any other response, including
            // closing it, leaves the layout untouched. The using block disposes the window on
            // every path.
            using (var window = new CustomizeWidgetsWindow())
            {
                var dialogResult = window.Run();

                if (dialogResult != (int)Gtk.ResponseType.Ok)
                    return;

                var layout = DashboardWidgetManager.CurrentDashboardWidgetLayout;
                // The layout's configurations are copied into a new list, and a missing layout or
                // array gives an empty list, so entries can be added without touching the stored
                // array.
                var configs = layout?.DashboardWidgetConfigurations?.ToList() ?? new List<DashboardWidgetConfiguration>();

                foreach (var dashboardWidgetBasicInformation in window.CustomizedWidgets)
                {
                    var visibility = dashboardWidgetBasicInformation.Visibility;

                    // A choice equal to the widget's default is stored as VisibleByDefault instead
                    // of the concrete value. For example, picking the widget's default visibility
                    // saves VisibleByDefault, so the widget keeps following its default.
                    if (visibility == DashboardWidgetManager.GetDefaultWidgetDefaultVisibility(dashboardWidgetBasicInformation.ID.ToString()))
                        visibility = DashboardWidgetVisibility.VisibleByDefault;

                    // An existing entry with the same ID is updated in place; otherwise a new
                    // entry is appended, so each customised widget ends up with one entry.
                    if (configs.Any(c => c.ID == dashboardWidgetBasicInformation.ID))
                    {
                        var widgetConfig = configs.FirstOrDefault(c => c.ID == dashboardWidgetBasicInformation.ID);
                        
                        if (widgetConfig is not null)
                            widgetConfig.Visibility = visibility;
                    }
                    else
                    {
                        configs.Add(new DashboardWidgetConfiguration()
                        {
                            ID = dashboardWidgetBasicInformation.ID,
                            Visibility = visibility
                        });
                    }
                }

                // Saved once after all widgets are merged, as an array of the old and new entries.
                DashboardWidgetManager.SaveConfigurationAsCurrentLayout(configs.ToArray());
            }
        }

        private static Connection FindConnection(string parameterSession)
        {
            // The data source engine takes priority; the private vault is searched only when the
            // first lookup returns null, and null comes back if neither finds the ID.
            return EngineCurrencyManager.DataSourceEngine.FindConnection(parameterSession) ??
                   EngineCurrencyManager.PrivateVaultEngine.FindConnection(parameterSession);
        }
        private static ProtocolHandlerAction GetProtocolHandlerAction(string action)
        {
            // Case-insensitive parse, so "open", "Open" and "OPEN" map to the same action; text
            // that matches no member gives None.
            if (!Enum.TryParse(action, true, out ProtocolHandlerAction parsed))
                return ProtocolHandlerAction.None;

            return parsed;
        }

        private static void ProcessApproveAccessRequest(Uri uri, ConnectionEngine engine)
        {
            // Approve and deny share one pattern: a missing ID, an unknown request or a failed
            // approval each end the method with no refresh.
            var accessRequestId = uri.ExtractAccessRequestIDParameter();

            if (String.IsNullOrEmpty(accessRequestId))
                return;

            AccessRequestEntity accessRequest = TemporaryAccessManager.GetAccessRequest(engine, accessRequestId.ToGuid());
     
            if (accessRequest == null)
                return;

            // The engine passed in is whatever TemporaryAccessManager.Engine returns for this
            // request and the current engine, not necessarily the current engine itself.
            if (!TemporaryAccessManager.ApproveRequest(TemporaryAccessManager.Engine(accessRequest, engine), accessRequest))
                return;

            // Connection states are refreshed before the view, so the redrawn view reflects the
            // new access state.
            ConnectionStateManager.RefreshConnectionStates(engine);
            UIManager.RefreshView();
        }

        private static void ProcessApproveVaultAccessRequest(Uri uri, ConnectionEngine engine)
        {
            var accessRequestId = uri.ExtractAccessRequestIDParameter();

            if (String.IsNullOrEmpty(accessRequestId))
                return;

            // Vault requests use RepositoryAccessRequestManager with the current engine directly,
            // with no per-request engine choice.
            RepositoryAccessRequestEntity accessRequest = RepositoryAccessRequestManager.GetAccessRequest(engine, accessRequestId.ToGuid());

            if (accessRequest == null)
                return;

            if (!RepositoryAccessRequestManager.ApproveRequest(engine, accessRequest))
                return;

            // On success the root dashboard overview is reloaded instead of refreshing connection
            // states.
            UIManager.LoadRootDashboardOverView();
        }

        private static void ProcessDenyAccessRequest(Uri uri, ConnectionEngine engine)
        {
            var accessRequestId = uri.ExtractAccessRequestIDParameter();

            if (String.IsNullOrEmpty(accessRequestId))
                return;

            AccessRequestEntity accessRequest = TemporaryAccessManager.GetAccessRequest(engine, accessRequestId.ToGuid());

            if (accessRequest == null)
                return;

            // Mirrors ProcessApproveAccessRequest; state and view are refreshed only when the deny
            // call returns true.
            if (!TemporaryAccessManager.DenyRequest(TemporaryAccessManager.Engine(accessRequest, engine), accessRequest))
                return;

            ConnectionStateManager.RefreshConnectionStates(engine);
            UIManager.RefreshView();
        }

        private static void ProcessDenyVaultAccessRequest(Uri uri, ConnectionEngine engine)
        {
            var accessRequestId = uri.ExtractAccessRequestIDParameter();

            if (String.IsNullOrEmpty(accessRequestId))
                return;

            RepositoryAccessRequestEntity accessRequest = RepositoryAccessRequestManager.GetAccessRequest(engine, accessRequestId.ToGuid());

            if (accessRequest == null)
                return;

            if (!RepositoryAccessRequestManager.DenyRequest(engine, accessRequest))
                return;

            // Same reload as the vault approve path, and only after a successful deny.
            UIManager.LoadRootDashboardOverView();
        }


        private static void ProcessCheckIn(Uri uri, ConnectionEngine engine)
        {
            var parameter = uri.ExtractSessionUrlOpenParameter();
            var datasource = uri.ExtractDataSourceUrlOpenParameter();
            var repository = uri.ExtractRepositoryUrlOpenParameter();
            var userId = uri.ExtractUserIDUrlOpenParameter();


            // The session parameter is required; the data source, repository and user ID values
            // are optional, and the user ID is read but not used below.
            if (String.IsNullOrEmpty(parameter))
                return;

            // When a repository is given, the repository change runs before the connection lookup
            // and the check-in, so both happen after the switch.
            if (!string.IsNullOrEmpty(repository))
            {               

                RepositoryManager.ChangeRepository(engine, repository.ToGuid());
            }


            Connection connection = engine.FindConnection(parameter);
            // The data source is selected before the check-in runs.
            UIManager.FrmMain.SelectDataSource(datasource.ToGuid());
            ActionManager.CheckIn(connection, false, engine);
        }

        private static void ProcessOpen(Uri uri, ConnectionEngine engine)
        {
            var parameter = uri.ExtractSessionUrlOpenParameter();
            var datasource = uri.ExtractDataSourceUrlOpenParameter();

            // Without a session parameter nothing happens, not even data source selection.
            if (String.IsNullOrEmpty(parameter))
                return;
            
            Connection connection = engine.FindConnection(parameter);
            // new Guid throws FormatException when the data source text is not a valid GUID; an
            // empty value skips selection and keeps the current data source.
            if (!String.IsNullOrEmpty(datasource))
                UIService.FrmMain.SelectDataSource(new Guid(datasource));
            UIService.FrmMain.SelectConnection(connection);
        }

        private static void ProcessViewRepositoryAccessRequest(ConnectionEngine engine)
        {
            // The window is modal through Run and disposed when it returns; the URI carries no
            // parameters for this action.
            using (var window = new ViewRepositoryAccessRequestsWindow(engine))
            {
                window.Run();
            }
        }

        private static void ProcessExecuteAction(ConnectionEngine engine, Uri uri)
        {
            // Called before the engine is read, so the rest of the method uses the engine it
            // checks or replaces by reference.
            EngineCurrencyManager.AssertNotNull(ref engine, true);

            var parameter = uri.ExtractUrlDefaultParameter();
            var params2 = uri.ExtractIDParameter();
            var connectionSource = UIManager.FrmMain;

            ActionState actionState;

            // RevealItem is matched by exact name before the enum parse and is the only action
            // that uses the ID parameter; it acts on the main form's current connection.
            switch (parameter)
            {
                case nameof(ProtocolHandlerExecuteAction.RevealItem):
                {
                    RevealItemManager.RevealItem(engine, connectionSource.CurrentConnection, params2);
                    return;
                }
            }

            // Unlike the host parse, this parse is case-sensitive, so "copypassword" is rejected
            // and the method returns without acting.
            if (!Enum.TryParse(parameter, out ProtocolHandlerExecuteAction actionType))
                return;
            // Each supported action maps to a shared action state; the command runs against the
            // main form, so it acts on what that form currently has selected rather than on a
            // connection named in the URI.
            switch (actionType)
                {
                    case ProtocolHandlerExecuteAction.CopyUsername:
                        actionState = ActionStateManager.ClipboardUserNameState;
                        break;

                    case ProtocolHandlerExecuteAction.CopyDomain:
                        actionState = ActionStateManager.ClipboardDomainState;
                        break;

                    case ProtocolHandlerExecuteAction.CopyPassword:
                        actionState = ActionStateManager.ClipboardPasswordState;
                        break;

                    case ProtocolHandlerExecuteAction.CopyHost:
                        actionState = ActionStateManager.ClipboardHostState;
                        break;

                    case ProtocolHandlerExecuteAction.CopySerial:
                        actionState = ActionStateManager.DataEntryCopySerialState;
                        break;

                    case ProtocolHandlerExecuteAction.ViewCustomFields:
                        actionState = ActionStateManager.ViewCustomFieldsState;
                        break;

                    case ProtocolHandlerExecuteAction.ViewPassword:
                        actionState = ActionStateManager.ViewPasswordState;
                        break;

                    case ProtocolHandlerExecuteAction.CopyCustomField1:
                        actionState = ActionStateManager.ClipboardCustomField1State;
                        break;

                    case ProtocolHandlerExecuteAction.CopyCustomField2:
                        actionState = ActionStateManager.ClipboardCustomField2State;
                        break;

                    case ProtocolHandlerExecuteAction.CopyCustomField3:
                        actionState = ActionStateManager.ClipboardCustomField3State;
                        break;
                    case ProtocolHandlerExecuteAction.CopyTOTP:
                        actionState = ActionStateManager.ClipboardOTPState;
                        break;
                    case ProtocolHandlerExecuteAction.CopyUrl:
                        // CopyUrl, CopyUserName2 and CopyExternalKey map to the generic custom
                        // clipboard states 1 to 3, not to the CopyCustomField states above.
                        actionState = ActionStateManager.ClipboardCustom1State;
                        break;
                    case ProtocolHandlerExecuteAction.CopyUserName2:
                        actionState = ActionStateManager.ClipboardCustom2State;
                        break;
                    case ProtocolHandlerExecuteAction.CopyExternalKey:
                        actionState = ActionStateManager.ClipboardCustom3State;
                        break;

                    // Enum members with no state mapping here, including RevealItem if it were
                    // parsed, end the method without effect.
                    default:
                        return;
                }
            

            // The null-conditional call skips execution when the chosen state property returns
            // null.
            actionState?.ExecuteCommand(engine, connectionSource);
        }

        private static void ProcessPam(Uri uri, ProtocolHandlerAction action)
        {
            var parameterPAMCheckout = uri.ExtractPAMCredentialOpenParameter();

            if (String.IsNullOrEmpty(parameterPAMCheckout))
                return;

            // The pending checkout is resolved from the current data source's Pam object, which is
            // also passed to each operation below.
            var pam = ConnectionManager.DataSource.Pam;

            // Matching compares the ID's string form with the URI text using exact, case-sensitive
            // equality; a checkout that is no longer active and pending is not found, and the link
            // does nothing.
            var checkout = pam.GetActivePendingPamCheckouts().FirstOrDefault(p=> p.ID.ToString() == parameterPAMCheckout);

            if (checkout == null)
                return;

            switch (action)
            {
                case ProtocolHandlerAction.PAMCheckoutRequest:
                {
                    PAMManager.ProcessCheckoutRequest(checkout, pam);
                    break;
                }
                case ProtocolHandlerAction.PAMCheckInRequest:
                {
                    PAMManager.CheckInPAM(checkout, pam);
                    break;
                }
                case ProtocolHandlerAction.PAMCancelCheckoutRequest:
                {
                    // Cancel is given the checkout's ID and vault ID instead of the checkout
                    // object used by the other two branches.
                    PAMManager.CancelCheckout(checkout.ID, checkout.VaultId, pam);
                    break;
                }
            }
        }

        private static void ProcessDaldevelSend(ConnectionEngine engine, Uri uri)
        {
            // All four values come from the URI through out parameters and are passed on
            // unchanged; which ones are empty depends on the link.
            uri.ExtractDaldevelSendParameter(out string connectionID, out string propertyName, out string passwordListID, out string pamAccountID);

            DaldevelSendManager.ShowDialog(connectionID, propertyName, passwordListID, pamAccountID);
        }
    }
}
