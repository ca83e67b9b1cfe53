/*
 * Lists the dashboard actions and tabs for a group. The lists are created per instance in the
 * constructor and exposed through get-only overrides.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardGroupView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get; }

        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardGroupView()
        {
            // Seven actions, the shortest list: session open and close plus the five entry and
            // vault actions. There are no copy, view or check-in/out actions.
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.OPEN_SESSION,
                DashboardActionType.CLOSE_SESSION,
                DashboardActionType.ADD_ENTRY,
                DashboardActionType.PROPERTIES,
                DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
                DashboardActionType.SELECT_CONNECTION_VAULT,
                DashboardActionType.SELECT_AND_OPEN
            };

            // ENTRIES appears only in this view, second after OVERVIEW.
            AllowedDashboards = new List<DashboardViewsOption>()
            {
                DashboardViewsOption.OVERVIEW,
                DashboardViewsOption.ENTRIES,
                DashboardViewsOption.DOCUMENTATION,
                DashboardViewsOption.ATTACHMENTS,
                DashboardViewsOption.LOGS,
            };
        }
    }
}
