using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetExpiringEntriesListDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetExpiringEntriesListDefinition()
            : base(DashboardWidgetType.List, title: UIResources.gbExpiringEntries, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
