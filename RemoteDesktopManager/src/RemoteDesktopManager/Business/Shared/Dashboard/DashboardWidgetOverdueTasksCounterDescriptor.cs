/*
 * Produces the card counting overdue tasks from the widget data. GenerateCounter checks only the
 * widget manager's visibility rule, not registration state. It attaches the overdue status class
 * even for a zero count. IsSupported excludes hub and personal hub data sources, as well as any
 * engine that is not a ConnectionEngine.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetOverdueTasksCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetOverdueTasksCounterDescriptor()
        {
            this.Definition = new DashboardWidgetOverdueTasksCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.OverdueTasksCount;
            if (!CanShowWidget(count))
            {
                return null;
            }

            return this.CreateDashboardInfoCard(count, DashboardWidgetCoreDescriptor.StatusType_HasOverdueTasks);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && !cEngine.DataSource.IsHub && !cEngine.DataSource.IsHubPersonal;
        }
    }
}
