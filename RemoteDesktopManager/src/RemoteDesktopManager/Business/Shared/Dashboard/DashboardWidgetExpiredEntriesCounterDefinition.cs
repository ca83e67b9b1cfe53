using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetExpiredEntriesCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetExpiredEntriesCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.gbExpiredEntries, svgName: SvgNames.Expired)
        {
        }
    }
}
