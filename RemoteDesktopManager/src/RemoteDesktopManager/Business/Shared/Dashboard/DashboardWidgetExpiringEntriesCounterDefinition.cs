using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetExpiringEntriesCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetExpiringEntriesCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.gbExpiringEntries, svgName: SvgNames.Expiring)
        {
        }
    }
}
