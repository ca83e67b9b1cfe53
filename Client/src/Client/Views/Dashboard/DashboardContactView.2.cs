/*
 * Lists the dashboard actions and tabs offered for a contact entry. Both lists are created once
 * per instance in the constructor and read through get-only overrides.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardContactView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get;  }

        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardContactView()
        {
            // Eleven actions: a generic VIEW, check-in and check-out, and the three custom-field
            // copies. The list ends with the five entry and vault actions (ADD_ENTRY through
            // SELECT_AND_OPEN) that the other dashboard views also end with.
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.VIEW,
                DashboardActionType.CHECK_IN,
                DashboardActionType.CHECK_OUT,
                DashboardActionType.COPY_CUSTOM_FIELD_1,
                DashboardActionType.COPY_CUSTOM_FIELD_2,
                DashboardActionType.COPY_CUSTOM_FIELD_3,
                DashboardActionType.ADD_ENTRY,
                DashboardActionType.PROPERTIES,
                DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
                DashboardActionType.SELECT_CONNECTION_VAULT,
                DashboardActionType.SELECT_AND_OPEN
            };

            // Four tabs, with neither RECORDINGS nor ENTRIES.
            AllowedDashboards = new List<DashboardViewsOption>()
            {
                DashboardViewsOption.OVERVIEW,
                DashboardViewsOption.DOCUMENTATION,
                DashboardViewsOption.ATTACHMENTS,
                DashboardViewsOption.LOGS,
            };
        }
    }
}
