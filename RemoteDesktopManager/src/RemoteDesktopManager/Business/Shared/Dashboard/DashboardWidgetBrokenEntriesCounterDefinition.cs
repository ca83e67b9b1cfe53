using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetBrokenEntriesCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetBrokenEntriesCounterDefinition()
            : base(DashboardWidgetType.Counter, svgName: SvgNames.BrokenEntry)
        {
        }
    }
}
