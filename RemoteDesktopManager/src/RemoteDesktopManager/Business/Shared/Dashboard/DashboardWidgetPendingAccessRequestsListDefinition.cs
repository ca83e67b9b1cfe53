using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPendingAccessRequestsListDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetPendingAccessRequestsListDefinition()
            : base(DashboardWidgetType.List, title: UIResources.gbPendingAccessRequests, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
