/*
 * Lists the twelve actions and two dashboard options a PAM vault view allows, assigning both
 * get-only overriding properties once in the constructor after the base constructor runs.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardPamVaultView : IBaseDashoardView
    {
        /// <summary>
        /// As a get-only auto-property it can be assigned only during construction, though callers
        /// can still change the list it returns.
        /// </summary>
        public override List<DashboardActionType> AllowedActions { get; }
        
        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardPamVaultView() : base()
        {
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.APPROVE,
                DashboardActionType.PENDING_CHECKOUTS,
                DashboardActionType.CANCEL_REQUEST,
                DashboardActionType.CONNECT,
                DashboardActionType.VIEW_DOCUMENT,
                DashboardActionType.VIEW_PASSWORD,
                DashboardActionType.VIEW_OTP,
                DashboardActionType.COPY_PASSWORD,
                DashboardActionType.COPY_OTP,
                DashboardActionType.CHECK_OUT,
                DashboardActionType.CHECK_IN,
                DashboardActionType.GRANT_CHECK_OUT,
            };
            
            // Two options, OVERVIEW and PERMISSIONS, in that order.
            AllowedDashboards = new List<DashboardViewsOption>()
            {
                DashboardViewsOption.OVERVIEW,
                DashboardViewsOption.PERMISSIONS
            };
        }
    }
}
