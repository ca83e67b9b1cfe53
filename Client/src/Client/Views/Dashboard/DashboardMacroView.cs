/*
 * Declares which dashboard actions and dashboard options a macro view allows. The constructor
 * fills two get-only lists that override members of IBaseDashoardView, with seven actions and four
 * options.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardMacroView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get; }
        
        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardMacroView() : base()
        {
            // The list is built fresh for each instance, so changing one view's list leaves other
            // instances untouched. The blank line separates the first four actions from the last
            // three.
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.RUN_MACRO,
                DashboardActionType.RUN_MACRO_IN_PREVIOUS_WINDOW,
                DashboardActionType.ADD_ENTRY,
                DashboardActionType.PROPERTIES,
                
                DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
                DashboardActionType.SELECT_CONNECTION_VAULT,
                DashboardActionType.SELECT_AND_OPEN,
            };
            
            AllowedDashboards = new List<DashboardViewsOption>()
            {
                DashboardViewsOption.OVERVIEW,
                DashboardViewsOption.DOCUMENTATION,
                DashboardViewsOption.LOGS,
                DashboardViewsOption.PERMISSIONS
            };
        }
    }

}
