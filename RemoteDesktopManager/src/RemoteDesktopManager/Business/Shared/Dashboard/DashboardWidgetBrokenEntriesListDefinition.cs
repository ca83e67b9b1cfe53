using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetBrokenEntriesListDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetBrokenEntriesListDefinition()
            : base(DashboardWidgetType.List, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
