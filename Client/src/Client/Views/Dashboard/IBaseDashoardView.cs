/*
 * Base for dashboard view definitions; both lists default to empty and subclasses override them.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard;

public class IBaseDashoardView
{
    public virtual List<DashboardActionType> AllowedActions { get; } = new();

    public virtual List<DashboardViewsOption> AllowedDashboards { get; } = new();
}
