/*
 * Base for dashboard widgets whose output is a pie chart card built by GenerateGraph.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public abstract class DashboardWidgetGraphDescriptor : DashboardWidgetCoreDescriptor
    {
        public abstract DashboardPieChartCard GenerateGraph(DashboardWidgetData data);
    }
}
