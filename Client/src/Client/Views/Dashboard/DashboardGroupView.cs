/*
 * Sets the dashboard actions and tabs a group offers, as lists built once per instance and
 * returned unchanged by their getters.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardGroupView : IBaseDashoardView
    {
        /// <summary>
        /// A group gets no check-in, check-out or copy actions. It gets only open and close
        /// session, revoke, and the five entry and repository actions that every shown view shares.
        /// </summary>
        public override List<DashboardActionType> AllowedActions { get; } = new List<DashboardActionType>(){
            DashboardActionType.OPEN_SESSION,
            DashboardActionType.REVOKE_TEMPORARY_ACCESS,
            DashboardActionType.CLOSE_SESSION,
            DashboardActionType.ADD_ENTRY,
            DashboardActionType.PROPERTIES,
            DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
            DashboardActionType.SELECT_CONNECTION_VAULT,
            DashboardActionType.SELECT_AND_OPEN,
        };

        /// <summary>
        /// Only groups are offered the ENTRIES tab.
        /// </summary>
        public override List<DashboardViewsOption> AllowedDashboards { get; } = new List<DashboardViewsOption>(){
            DashboardViewsOption.OVERVIEW,
            DashboardViewsOption.ENTRIES,
            DashboardViewsOption.DOCUMENTATION,
            DashboardViewsOption.ATTACHMENTS,
            DashboardViewsOption.LOGS
        };
    }
}
