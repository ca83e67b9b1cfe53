/*
 * Base dashboard view whose allowed actions and tabs are empty lists that subclasses override.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard;

public class IBaseDashoardView
{
    public virtual List<DashboardActionType> AllowedActions { get; } = [];
    public virtual List<DashboardViewsOption> AllowedDashboards { get; } = [];
}
