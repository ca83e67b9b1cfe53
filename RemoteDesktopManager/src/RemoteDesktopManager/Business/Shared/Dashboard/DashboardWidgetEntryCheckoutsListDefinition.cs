using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetEntryCheckoutsListDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetEntryCheckoutsListDefinition()
            : base(DashboardWidgetType.List, title: UIResources.lblCheckedOut, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
