/*
 * Limits this dashboard view to the unsupported tab, with only username and password copying
 * available as actions.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard;

public class DashboardUnsupportedConnectionView: IBaseDashoardView
{
    public override List<DashboardViewsOption> AllowedDashboards =>
    [
        DashboardViewsOption.UNSUPPORTED
    ];
    public override List<DashboardActionType> AllowedActions =>
    [
        DashboardActionType.COPY_USERNAME,
        DashboardActionType.COPY_PASSWORD
    ];
}
