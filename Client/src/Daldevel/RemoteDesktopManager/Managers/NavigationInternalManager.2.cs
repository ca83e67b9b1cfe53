/*
 * Handles in-app navigation for "rdm" URIs. Navigate rejects other schemes, turns the URI host
 * into a ProtocolHandlerAction and dispatches it. Each action goes either to an inline call on
 * another manager or to a private Process helper that pulls its parameters from the URI through
 * ProtocolHandlerManager. Most helpers return quietly when a parameter is empty or the referenced
 * item cannot be found. GenerateOpenConnectionUri builds the open-action link that Navigate routes
 * to ProcessOpen.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Interfaces;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Shared;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class NavigationInternalManager
    {
        #region Properties

        /// <summary>
        /// Values of the dashboard action's default parameter that select the administration or PAM
        /// vault overview. Any other value selects the root overview.
        /// </summary>
        internal const string Administration = "Administration";
        internal const string PamVault = "PamVault";

        #endregion

        #region Methods

        /// <summary>
        /// Delegates to ProtocolHandlerManager with the open action, so a navigated link of this
        /// kind is handled by ProcessOpen.
        /// </summary>
        public static string GenerateOpenConnectionUri(Connection connection)
        {
            return ProtocolHandlerManager.GenerateUri(connection, ProtocolHandlerAction.open);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// string.Equals here is an ordinal, case-sensitive match on the scheme. Any scheme other
        /// than "rdm" makes Navigate a no-op.
        /// </summary>
        public static bool IsInternal(Uri uri)
        {
            if (uri.Scheme.Equals("rdm"))
                return true;

            return false;
        }

        public static void Navigate(Uri uri, ConnectionEngine engine)
        {
            if (!IsInternal(uri))
                return;

            // The host carries the action name. An unknown host parses to None and ends in the
            // default branch.
            ProtocolHandlerAction action = GetProtocolHandlerAction(uri.Host);

            switch (action)
            {
                case ProtocolHandlerAction.open:
                    ProcessOpen(uri, engine);
                    break;
                case ProtocolHandlerAction.pamcheckout:
                case ProtocolHandlerAction.pamcheckin:
                case ProtocolHandlerAction.pamcheckoutcancel:
                    ProcessPam(uri, action);
                    break;
                case ProtocolHandlerAction.executeaction:
                    ProcessExecuteAction(uri);
                    break;
                case ProtocolHandlerAction.copypassword:
                    // The default parameter holds URL-encoded text, which is decoded before
                    // copying. The tray tooltip then confirms the copy.
                    ClipboardManager.Copy(HtmlUtils.UrlDecode(ProtocolHandlerManager.ExtractUrlDefaultParameter(uri)));
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.ContentCopiedToClipboard, SvgNames.Copy);
                    break;
                case ProtocolHandlerAction.dashboard:
                    switch (ProtocolHandlerManager.ExtractUrlDefaultParameter(uri))
                    {
                        case Administration:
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
                case ProtocolHandlerAction.setdatasource:
                    ActionManager.ChangeCurrentRepository(engine);
                    break;
                case ProtocolHandlerAction.requestdetail:
                    ActionManager.ShowAccessRequestList(AccessRequestStatus.Pending);
                    break;
                case ProtocolHandlerAction.requestoverview:
                    ActionManager.ShowAccessRequestList(AccessRequestStatus.View);
                    break;
                case ProtocolHandlerAction.approveaccessrequest:
                    ProcessApproveAccessRequest(uri, engine);
                    break;
                case ProtocolHandlerAction.denyaccessrequest:
                    ProcessDenyAccessRequest(uri, engine);
                    break;
                case ProtocolHandlerAction.viewrepositoryaccessrequests:
                    ProcessViewRepositoryAccessRequest(engine);
                    break;
                case ProtocolHandlerAction.approvevaultaccessrequest:
                    ProcessApproveVaultAccessRequest(uri, engine);
                    break;
                case ProtocolHandlerAction.denyvaultaccessrequest:
                    ProcessDenyVaultAccessRequest(uri, engine);
                    break;
                case ProtocolHandlerAction.refreshdashboard:
                    EmbeddedViewManager.RefreshDashboard(UIManager.FrmMain);
                    break;
                case ProtocolHandlerAction.managelicense:
                    // managelicense and managemylicense differ only in the flag passed to
                    // ManageLicenses, true here and false below. Both are gated by
                    // CanShowLicenses.
                    if (RegistrationManager.CanShowLicenses(null))
                        ActionManager.ManageLicenses(true);
                    break;
                case ProtocolHandlerAction.managedsetting:
                    // System settings open only when the engine's role grants the Settings right;
                    // otherwise the link is ignored.
                    if (engine.Role.HasAccess(SecurityRoleDataSourceRight.Settings))
                        ActionManager.DataSourceSystemSettings(engine, DataSourceSettingsSections.General);
                    break;
                case ProtocolHandlerAction.registerversion:
                    ActionManager.RegisterVersion();
                    break;
                case ProtocolHandlerAction.url:
                    // The parameter has the form "url;connectionID" and the ID is optional. "a;b"
                    // opens a with ID b, while "a" alone passes an empty ID.
                    string[] urlParameters = ProtocolHandlerManager.ExtractUrlDefaultParameter(uri).Split(';');
                    string connectionID = string.Empty;
                    if(urlParameters.Length >= 2)
                    {
                        connectionID = urlParameters[1];
                    }
                    TrackingManager.OpenUrl(urlParameters[0], connectionID);
                    break;
                case ProtocolHandlerAction.webbrowser:
                    string[] webBrowserParameters = ProtocolHandlerManager.ExtractUrlDefaultParameter(uri).Split(';');
                    // Unlike url, a missing connection ID means nothing opens. With both parts,
                    // the connection is looked up in the data source engine so its variables can
                    // be substituted into the URL before the browser opens it.
                    if (webBrowserParameters.Length >= 2 )
                    {
                        var macroConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(webBrowserParameters[1]);
                        var macroUrl = VariableManager.ReplaceVariables(webBrowserParameters[0], macroConnection);
                        WebBrowserService.OpenBrowser(macroUrl);
                    }
                    break;
                case ProtocolHandlerAction.dismisswarning:
                    // Permanent and today-only dismissals differ only in the
                    // DashboardWarningManager call. Both refresh the dashboard so the hidden
                    // warning disappears.
                    DashboardWarningManager.AddHiddenWarning(ProtocolHandlerManager.ExtractUrlDefaultParameter(uri));
                    ((IMainForm)UIManager.FrmMain).RefreshDashboard();
                    break;
                case ProtocolHandlerAction.dismisswarningfortoday:
                    DashboardWarningManager.AddTemporaryHiddenWarning(ProtocolHandlerManager.ExtractUrlDefaultParameter(uri));
                    ((IMainForm)UIManager.FrmMain).RefreshDashboard();
                    break;
                case ProtocolHandlerAction.reportsortorder:
                    // The first ';' segment is parsed as an integer and cast to the sort-order
                    // enum; int.Parse throws FormatException when that segment is not numeric. The
                    // report is refreshed only when the current embedded view is a report viewer.
                    var sortValue = int.Parse(ProtocolHandlerManager.ExtractUrlDefaultParameter(uri).Split(';')[0]);
                    OptionManager.OptionExtension.SecurityDashboardSortOrder = (SecurityDashboardSortOrder)sortValue;
                    if (EmbeddedViewManager.CurrentEmbeddedView is IReportViewer reportViewer)
                    {
                        reportViewer.RefreshContent();
                    }
                    break;
                case ProtocolHandlerAction.usersmanagement:
                    ActionManager.UsersManagement();
                    break;
                case ProtocolHandlerAction.usergroupsmanagement:
                    ActionManager.UserGroupsManagement();
                    break;
                case ProtocolHandlerAction.repositoriesmanagement:
                    ActionManager.RepositoriesManagement();
                    break;
                case ProtocolHandlerAction.managemylicense:
                    if (RegistrationManager.CanShowLicenses(null))
                        ActionManager.ManageLicenses(false);
                    break;
                case ProtocolHandlerAction.viewadministrationlogs:
                    ActionManager.ViewAdministrationLogs();
                    break;
                case ProtocolHandlerAction.customizedashboardwidgets:
                    CustomizeDashboardWidgets();
                    break;
                case ProtocolHandlerAction.send:
                    ProcessDaldevelSend(uri);
                    break;
                case ProtocolHandlerAction.viewcertificates:
                    ActionManager.ViewConnections(ConnectionContent.Certificate, SvgNames.Certificate, UIResources.lblCertificate);
                    break;
                case ProtocolHandlerAction.viewprivatekeys:
                    ActionManager.ViewConnections(ConnectionContent.PrivateKeys, SvgNames.PrivateKey, UIResources.lblSSHKeys);
                    break;
                case ProtocolHandlerAction.showconnection:
                    // Looks in the data source first and then in the private vault. If neither has
                    // the connection, Navigate returns without selecting anything.
                    var connection = FindConnection(ProtocolHandlerManager.ExtractSessionUrlOpenParameter(uri));
                    if (connection == null)
                    {
                        return;
                    }
                    ((IConnectionSource)UIService.FrmMain).SelectConnection(connection);
                    break;
                case ProtocolHandlerAction.sendwarning:
                    UIManager.ShowMessage(MsgResources.SharingNetWorkDrivesIsNotSupportedForFreeVersionUsers);
                    break;
                default:
                    // Unregistered actions are silent for users; only a development computer shows
                    // a message.
                    if (SystemService.IsDevelopmentComputer)
                    {
                        UIManager.ShowMessage("ProtocolAction not registered");
                    }
                    break;
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the GTK widget customization window. On Ok, it merges the chosen visibilities into
        /// a copy of the current layout's configurations, or into an empty list when there is no
        /// layout, then saves the merged array as the current layout. Cancelling leaves the layout
        /// unchanged.
        /// </summary>
        private static void CustomizeDashboardWidgets()
        {
            using (var customizeDashboardWidgetsForm = new Client.Windows.CustomizeWidgetsWindow())
            {
                if (customizeDashboardWidgetsForm.Run() != (int)Gtk.ResponseType.Ok)
                    return;

                var dashboardWidgetConfigurations = DashboardWidgetManager.CurrentDashboardWidgetLayout?.DashboardWidgetConfigurations?.ToList()
                                           ?? new System.Collections.Generic.List<global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetConfiguration>();

                foreach (var dashboardWidgetBasicInformation in customizeDashboardWidgetsForm.CustomizedWidgets)
                {
                    var visibility = dashboardWidgetBasicInformation.Visibility;
                    var defaultVale = DashboardWidgetManager.GetDefaultWidgetDefaultVisibility(dashboardWidgetBasicInformation.ID.ToString());

                    //Take in consideration corner case where setting default value, in this case we should not save it since it's already the current value.
                    if (visibility == defaultVale)
                    {
                        visibility = DashboardWidgetVisibility.Inherited;
                    }

                    // An existing entry with the same ID is updated in place; otherwise a new
                    // entry is appended. Each widget ID therefore gains at most one entry from
                    // this loop.
                    if (dashboardWidgetConfigurations.Any(c => c.ID == dashboardWidgetBasicInformation.ID))
                    {
                        var dashboardWidgetConfiguration = dashboardWidgetConfigurations.FirstOrDefault(c => c.ID == dashboardWidgetBasicInformation.ID);
                        if (dashboardWidgetConfiguration != null)
                        {
                            dashboardWidgetConfiguration.Visibility = visibility;
                        }
                    }
                    else
                    {
                        dashboardWidgetConfigurations.Add(new global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetConfiguration()
                        {
                            ID = dashboardWidgetBasicInformation.ID,
                            Visibility = visibility
                        });
                    }
                }
                DashboardWidgetManager.SaveConfigurationAsCurrentLayout(dashboardWidgetConfigurations.ToArray());
            }
        }

        /// <summary>
        /// Data source results take priority. The private vault is searched only when the data
        /// source has no match.
        /// </summary>
        private static Connection FindConnection(string parameterSession)
        {
            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(parameterSession);

            return connection ?? EngineCurrencyManager.PrivateVaultEngine.FindConnection(parameterSession);
        }

        private static ProtocolHandlerAction GetProtocolHandlerAction(string action)
        {
            // ignoreCase is true, so the hosts "OPEN" and "open" both yield open. A failed parse
            // maps to None.
            var enumResult = Enum.TryParse(action, true, out ProtocolHandlerAction actionResult);
            if (!enumResult)
                return ProtocolHandlerAction.None;

            return actionResult;
        }

        /// <summary>
        /// Approve and deny for temporary access share the same steps. Each extracts the request
        /// ID, fetches the request from the default engine's data source and acts on it. Connection
        /// states and the view are refreshed only if the action reports success. A missing ID or
        /// request ends silently.
        /// </summary>
        private static void ProcessApproveAccessRequest(Uri uri, ConnectionEngine engine)
        {
            string accessRequestId = ProtocolHandlerManager.ExtractAccessRequestIDParameter(uri);
            if (string.IsNullOrEmpty(accessRequestId))
                return;

            var accessRequest = TemporaryAccessManager.GetAccessRequest(accessRequestId.ToGuid(), engine.DefaultEngine.DataSource);
            if (accessRequest == null)
                return;

            if (!TemporaryAccessManager.ApproveRequest(accessRequest, engine.DefaultEngine))
                return;

            ConnectionStateManager.RefreshConnectionStates();
            UIManager.RefreshView();
        }

        /// <summary>
        /// Vault access requests follow the same steps but use the engine's own data source and
        /// RepositoryAccessRequestManager. On success they reload the root dashboard overview
        /// instead of refreshing states.
        /// </summary>
        private static void ProcessApproveVaultAccessRequest(Uri uri, ConnectionEngine engine)
        {
            string accessRequestId = ProtocolHandlerManager.ExtractAccessRequestIDParameter(uri);
            if (string.IsNullOrEmpty(accessRequestId))
                return;

            var accessRequest = RepositoryAccessRequestManager.GetAccessRequest(accessRequestId.ToGuid(), engine.DataSource);
            if (accessRequest == null)
                return;

            if (!RepositoryAccessRequestManager.ApproveRequest(accessRequest, engine))
                return;

            UIManager.LoadRootDashboardOverView();
        }

        private static void ProcessDenyAccessRequest(Uri uri, ConnectionEngine engine)
        {
            string accessRequestId = ProtocolHandlerManager.ExtractAccessRequestIDParameter(uri);
            if (string.IsNullOrEmpty(accessRequestId))
                return;

            var accessRequest = TemporaryAccessManager.GetAccessRequest(accessRequestId.ToGuid(), engine.DefaultEngine.DataSource);
            if (accessRequest == null)
                return;

            if (!TemporaryAccessManager.DenyRequest(accessRequest, engine.DefaultEngine))
                return;

            ConnectionStateManager.RefreshConnectionStates();
            UIManager.RefreshView();
        }

        private static void ProcessDenyVaultAccessRequest(Uri uri, ConnectionEngine engine)
        {
            string accessRequestId = ProtocolHandlerManager.ExtractAccessRequestIDParameter(uri);
            if (string.IsNullOrEmpty(accessRequestId))
                return;

            var accessRequest = RepositoryAccessRequestManager.GetAccessRequest(accessRequestId.ToGuid(), engine.DataSource);
            if (accessRequest == null)
                return;

            if (!RepositoryAccessRequestManager.DenyRequest(accessRequest, engine))
                return;

            UIManager.LoadRootDashboardOverView();
        }

        /// <summary>
        /// A session ID is required; without one nothing is looked up or selected. The connection
        /// is searched only in the engine passed to Navigate.
        /// </summary>
        private static void ProcessOpen(Uri uri, ConnectionEngine engine)
        {
            string sessionID = ProtocolHandlerManager.ExtractSessionUrlOpenParameter(uri);
            string dataSourceID = ProtocolHandlerManager.ExtractDataSourceUrlOpenParameter(uri);

            if (string.IsNullOrEmpty(sessionID))
                return;

            var connection = engine.FindConnection(sessionID);

            // The data source ID is optional. When it parses as a Guid, that data source is
            // selected in the main form before the connection is selected; any other value skips
            // straight to the connection.
            if (Guid.TryParse(dataSourceID, out var dataSourceGuid))
                UIService.FrmMain.SelectDataSource(dataSourceGuid);
            ((IConnectionSource)UIService.FrmMain).SelectConnection(connection);
        }

        private static void ProcessViewRepositoryAccessRequest(ConnectionEngine engine)
        {
            using (var form = new Client.Windows.RepositoryAccess.ViewRepositoryAccessRequestsWindow(engine))
            {
                form.Run();
            }
        }

        /// <summary>
        /// The default parameter names the action and is matched case-sensitively against
        /// ProtocolHandlerExecuteAction names, unlike the case-insensitive host parse. The ID
        /// parameter is used only by revealbutton, as the node to reveal.
        /// </summary>
        private static void ProcessExecuteAction(Uri uri)
        {
            string actionExcutionString = ProtocolHandlerManager.ExtractUrlDefaultParameter(uri);

            var nodeId = ProtocolHandlerManager.ExtractIDParameter(uri);

            var sessionMenu = SessionMenuManager.GetSessionMenu();

            // Action buttons are refreshed first so that each menu item's Sensitive state is
            // current when it is tested below.
            sessionMenu.RefreshActionButtons();

            Gtk.MenuItem executeActionMenuItem = null;

            if (actionExcutionString == ProtocolHandlerExecuteAction.copyusername.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardUsername;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copyuserdomain.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardDomain;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copypassword.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardPassword;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copypasswordhost.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardHost;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copyserialnumber.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuDataEntryCopySerial;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copyotp.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardOTP;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copycustom1.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardCustom1;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copycustom2.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardCustom2;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copycustom3.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardCustom3;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.showcustomfields.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuViewCustomFields;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.showpassword.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuViewPassword;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.revealbutton.ToString())
            {
                // Reveal goes straight through RevealItemManager with the extracted node ID
                // instead of through a menu item, then returns.
                RevealItemManager.RevealItem(sessionMenu.Source.CurrentConnection, nodeId, sessionMenu);
                return;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copycustomfields1.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardCustomField1;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copycustomfields2.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardCustomField2;
            }
            else if (actionExcutionString == ProtocolHandlerExecuteAction.copycustomfields3.ToString())
            {
                executeActionMenuItem = sessionMenu.MnuClipboardCustomField3;
            }

            // Unmatched names leave the item null, and a disabled item is not activated, so such
            // links do nothing.
            if (executeActionMenuItem != null && executeActionMenuItem.Sensitive)
            {
                executeActionMenuItem.Activate();
            }
        }

        /// <summary>
        /// The PAM parameter is matched as a string against the IDs of the active pending
        /// checkouts. An empty parameter or no match ends without action. Otherwise the action
        /// selects checkout processing, check-in (with false), or cancellation by checkout and
        /// vault ID.
        /// </summary>
        private static void ProcessPam(Uri uri, ProtocolHandlerAction action)
        {
            var parameterPAMCheckout = ProtocolHandlerManager.ExtractPAMCredentialOpenParameter(uri);
            if (string.IsNullOrEmpty(parameterPAMCheckout))
                return;

            var pamCheckout = ConnectionManager.DataSource.Pam.GetActivePendingPamCheckouts().FirstOrDefault(p => p.ID.ToString() == parameterPAMCheckout);
            if (pamCheckout == null)
                return;

            var pam = ConnectionManager.DataSource.Pam;

            switch (action)
            {
                case ProtocolHandlerAction.pamcheckout:
                    PAMManager.ProcessCheckoutRequest(pamCheckout, pam);
                    break;
                case ProtocolHandlerAction.pamcheckin:
                    PAMManager.CheckInPAM(pamCheckout, pam, false);
                    break;
                case ProtocolHandlerAction.pamcheckoutcancel:
                    PAMManager.CancelCheckout(pamCheckout.ID, pamCheckout.VaultId, pam);
                    break;
                
            }
        }

        private static void ProcessReport(Uri uri)
        {
        }

        private static void ProcessDaldevelSend(Uri uri)
        {
            // Four values come out of the URI through out parameters and are passed unchanged to
            // the dialog.
            ProtocolHandlerManager.ExtractDaldevelSendParameter(uri, out var sendUrl, out var sendPassword, out var name, out var fileName);

            DaldevelSendManager.ShowDialog(sendUrl, sendPassword, name, fileName);

        }

        #endregion
    }
}
