using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetExpiredEntriesListDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetExpiredEntriesListDefinition()
            : base(DashboardWidgetType.List, title: UIResources.gbExpiredEntries, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
