/*
 * Sets which dashboard actions and which dashboard tabs a connection entry offers, as two fixed
 * lists that override the members of IBaseDashoardView. Nothing is computed here. Each instance
 * builds its own lists once, and every get returns those same list objects.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardConnectionView : IBaseDashoardView
    {
        /// <summary>
        /// Among the shown views, only this one lists the VPN actions, DIRECT_NO_JUMP and
        /// SELECT_ENTRY_IN_NAVIGATION_PANE. CLOSE_SESSION also appears in the group view. A List
        /// keeps the order written here.
        /// </summary>
        public override List<DashboardActionType> AllowedActions { get; } = new List<DashboardActionType>(){
            DashboardActionType.OPEN_SESSION,
            DashboardActionType.DIRECT_NO_JUMP,
            DashboardActionType.CLOSE_SESSION,
            DashboardActionType.OPEN_WITHOUT_VPN,
            DashboardActionType.OPEN_VPN,
            DashboardActionType.CLOSE_VPN,
            DashboardActionType.CHECK_IN,
            DashboardActionType.CHECK_OUT,
            DashboardActionType.REVOKE_TEMPORARY_ACCESS,
            DashboardActionType.COPY_USERNAME_PASSWORD,
            DashboardActionType.COPY_USERNAME,
            DashboardActionType.COPY_PASSWORD,
            DashboardActionType.COPY_OTP,
            DashboardActionType.COPY_DOMAIN,
            DashboardActionType.COPY_CUSTOM_FIELD_1,
            DashboardActionType.COPY_CUSTOM_FIELD_2,
            DashboardActionType.COPY_CUSTOM_FIELD_3,
            DashboardActionType.SELECT_ENTRY_IN_NAVIGATION_PANE,
            DashboardActionType.ADD_ENTRY,
            DashboardActionType.PROPERTIES,
            DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
            DashboardActionType.SELECT_CONNECTION_VAULT,
            DashboardActionType.SELECT_AND_OPEN,
        };

        /// <summary>
        /// No other shown view offers the RECORDINGS tab.
        /// </summary>
        public override List<DashboardViewsOption> AllowedDashboards { get; } = new List<DashboardViewsOption>(){
            DashboardViewsOption.OVERVIEW,
            DashboardViewsOption.DOCUMENTATION,
            DashboardViewsOption.ATTACHMENTS,
            DashboardViewsOption.LOGS,
            DashboardViewsOption.RECORDINGS
        };
    }
}
