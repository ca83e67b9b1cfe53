/*
 * Sets what the root dashboard view allows: six actions and five dashboard options. Both lists are
 * filled once in the constructor into get-only properties that override IBaseDashoardView members.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardRootView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get; }
        
        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardRootView() : base()
        {
            // ADD_ENTRY also appears in the macro view's list, so each view lists shared actions
            // itself rather than inheriting them.
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.ADD_ENTRY,
                DashboardActionType.ADMIN_VAULT_SETTINGS,
                DashboardActionType.ADD_SESSION,
                DashboardActionType.ADD_FOLDER,
                DashboardActionType.ADD_DATA_ENTRY,
                DashboardActionType.ADD_CREDENTIALS,
            };
            
            // This view uses ROOT_OVERVIEW instead of OVERVIEW.
            AllowedDashboards = new List<DashboardViewsOption>()
            {
                DashboardViewsOption.ROOT_OVERVIEW,
                DashboardViewsOption.ENTRIES,
                DashboardViewsOption.DOCUMENTATION,
                DashboardViewsOption.ADMINISTRATION,
                DashboardViewsOption.RECORDINGS,
            };
        }
    }
}
