using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetEntriesCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetEntriesCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.lblEntries, svgName: SvgNames.Root)
        {
        }
    }
}
