/*
 * Carries out actions requested through internal "rdm" URIs by turning the URI host into a
 * protocol-handler action and dispatching on it. Navigate ignores any other scheme. A host that is
 * not an action name becomes ActionNone, which no case handles, so nothing happens. Most cases
 * read one parameter from the URI, stop quietly when it is missing or unresolved, then call the
 * relevant manager and, for access requests and warnings, refresh the dashboards.
 * GenerateOpenConnectionUri produces the ActionOpen form of such a URI for a connection.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Server.Pam.Dto;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class NavigationInternalManager
    {
        /// <summary>
        /// Delegates to ProtocolHandlerManager with ActionOpen, the same action Navigate's
        /// connection-selecting case dispatches on.
        /// </summary>
        public static string GenerateOpenConnectionUri(Connection connection)
        {
            return ProtocolHandlerManager.GenerateUri(connection, ProtocolHandlerAction.ActionOpen);
        }
        
        public static bool IsInternal(Uri uri)
        {
            if (uri.Scheme == "rdm")
                return true;

            return false;
        }

        public static void Navigate(Uri uri)
        {
            if (!IsInternal(uri))
                return;

            // The action name travels as the URI host, which System.Uri lowercases. This is why
            // GetAction must parse without regard to case.
            var action = GetAction(uri.Host);
            switch (action)
            {
                case ProtocolHandlerAction.ActionOpen:
                {
                    string connectionId = ProtocolHandlerManager.ExtractSessionUrlOpenParameter(uri);
                    string sourceId = ProtocolHandlerManager.ExtractDataSourceUrlOpenParameter(uri);
                    // Only the connection id is required; a missing or invalid data source id
                    // leaves the current data source selected.
                    if (string.IsNullOrEmpty(connectionId))
                        break;
                    
                    // The lookup tries the data source engine and then the private vault. The
                    // result goes to SelectConnection even when neither engine knows the id.
                    var con = FindConnection(connectionId);
                    
                    if (Guid.TryParse(sourceId, out var sourceGuid))
                        UIService.FrmMain.SelectDataSource(sourceGuid);
                    ((IConnectionSource)UIService.FrmMain).SelectConnection(con);
                    
                    break;
                }
                case ProtocolHandlerAction.ActionApprovePAM:
                case ProtocolHandlerAction.ActionCheckInPAM:
                {
                    string credentialId = ProtocolHandlerManager.ExtractPAMCredentialOpenParameter(uri);
                    if (string.IsNullOrEmpty(credentialId))
                        break;

                    // The match compares each checkout's ID.ToString() with the raw parameter, so
                    // the parameter must be formatted exactly that way. With no match, the manager
                    // below receives null.
                    var credential = RootDashboardOverviewManager.PamCheckouts.FirstOrDefault(_ => _.ID.ToString() == credentialId);
                    
                    // Only ApprovePAM and CheckInPAM reach this block, so the else-if branch
                    // always handles the check-in case.
                    if(action == ProtocolHandlerAction.ActionApprovePAM)
                        PAMManager.ApprovePAM(credential);
                    else if (action == ProtocolHandlerAction.ActionCheckInPAM)
                    {
                        PAMManager.CheckInPAM(credential);
                    }
                    
                    break;
                }
                case ProtocolHandlerAction.ActionShowAccessRequestList:
                {
                    // The URI carries no parameter for this action, and the list always opens
                    // filtered to pending requests.
                    ActionManager.ShowAccessRequestList(AccessRequestStatus.Pending);
                    break;
                }
                case ProtocolHandlerAction.ActionApproveAccessRequest:
                {
                    string accessRequestId = ProtocolHandlerManager.ExtractAccessRequestIDParameter(uri);
                    if (string.IsNullOrEmpty(accessRequestId))
                        break;
                    
                    var accessRequest = TemporaryAccessManager.GetAccessRequest(accessRequestId.ToGuid());

                    if (accessRequest == null)
                        break;
                    
                    // Connection states are refreshed before either dashboard reloads. Both reload
                    // calls are null-conditional, so they are skipped when the main form or the
                    // embedded dashboard does not exist.
                    TemporaryAccessManager.ApproveRequest(accessRequest);
                    ConnectionStateManager.RefreshConnectionStates();
                    
                    UIService.FrmMain?.RefreshDashboard();
                    EmbeddedViewManager.FreEmbeddedDashboard?.LoadHtml();

                    break;
                }
                case ProtocolHandlerAction.ActionDenyAccessRequest:
                {
                    // The flow matches the approval case and differs only in calling DenyRequest.
                    string accessRequestId = ProtocolHandlerManager.ExtractAccessRequestIDParameter(uri);
                    if (string.IsNullOrEmpty(accessRequestId))
                        break;
                    
                    var accessRequest = TemporaryAccessManager.GetAccessRequest(accessRequestId.ToGuid());

                    if (accessRequest == null)
                        break;
                    
                    TemporaryAccessManager.DenyRequest(accessRequest);
                    ConnectionStateManager.RefreshConnectionStates();
                    
                    UIService.FrmMain?.RefreshDashboard();
                    EmbeddedViewManager.FreEmbeddedDashboard?.LoadHtml();
	                break;
                }
                case ProtocolHandlerAction.ActionSaveAsRootDashboard:
                {
                    ActionManager.SaveAsRootDashboardOverView();
                    break;
                }
                case ProtocolHandlerAction.ActionChangeRepository:
                {
                    ActionManager.ChangeCurrentRepository();
	                break;
                }
                case ProtocolHandlerAction.ActionShowPasswordAnalyzer:
                {
                    string report = ProtocolHandlerManager.ExtractUrlDefaultParameter(uri);
                    
                    // Only the exact, case-sensitive value "PasswordReport" opens the analyzer.
                    // Any other value, or a missing one, does nothing.
                    if (report == "PasswordReport")
                        ActionManager.ShowPasswordAnalyzer();
                    
                    break;
                }
                case ProtocolHandlerAction.ActionRefreshDashboard:
                {
                    // Only the embedded dashboard's root view reloads, with false as the argument.
                    // Either link in the chain may be null, which makes this a no-op.
                    EmbeddedViewManager.FreEmbeddedDashboard?.DashboardRootView?.LoadHtml(false);
                    break;
                }
                case ProtocolHandlerAction.ActionManageLicenses:
                {
                    // License management opens only when RegistrationManager allows showing
                    // licenses. The call passes true and a null second argument.
                    if (!RegistrationManager.CanShowLicenses())
                        break;
                    
                    ActionManager.ManageLicenses(true, null);
	                break;
                }
                case ProtocolHandlerAction.ActionAddHiddenWarning:
                {
                    // Unlike most cases, the parameter goes to the warning manager without an
                    // empty check.
                    string warning = ProtocolHandlerManager.ExtractUrlDefaultParameter(uri);
                    DashboardWarningManager.AddHiddenWarning(warning);
                    
                    UIService.FrmMain.RefreshDashboard();
	                break;
                }
                case ProtocolHandlerAction.ActionAddTemporaryHiddenWarning:
                {
                    string warning = ProtocolHandlerManager.ExtractUrlDefaultParameter(uri);
                    // The flow matches the permanent hidden-warning case and differs only in
                    // calling the temporary variant.
                    DashboardWarningManager.AddTemporaryHiddenWarning(warning);
                    
                    UIService.FrmMain.RefreshDashboard();
	                break;
                }
                case ProtocolHandlerAction.ActionRegisterProduct:
                {
                    // The policy flag suppresses product registration entirely.
                    if (PolicyManager.Policy.DisableRegisterProduct)
                        break;

                    ActionManager.RegisterVersion();
                    
                    break;
                }
            }
        }

        /// <summary>
        /// The current data source engine is searched first, and the private vault only on a miss.
        /// The result is null when neither engine has the id.
        /// </summary>
        private static Connection FindConnection(string id)
        {
            var with1 = EngineCurrencyManager.DataSourceEngine;
            Connection res = with1.FindConnection(id);

            if (res == null)
            {
                with1 = EngineCurrencyManager.PrivateVaultEngine;
                res = with1.FindConnection(id);
            }

            return res;
        }
        
        /// <summary>
        /// Parsing ignores case, so a lowercased host such as "actionopen" yields ActionOpen. A
        /// name that is not defined, for example "unknown", falls back to ActionNone.
        /// </summary>
        private static ProtocolHandlerAction GetAction(string action)
        {
            if (!Enum.TryParse(action, true, out ProtocolHandlerAction result))
                return ProtocolHandlerAction.ActionNone;

            return result;
        }
    }
}
