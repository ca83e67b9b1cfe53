using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPAMCheckoutsListDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetPAMCheckoutsListDefinition()
            : base(DashboardWidgetType.List, title: UIResources.gbPamCheckouts, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
