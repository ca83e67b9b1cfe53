using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetUpcomingTodosListDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetUpcomingTodosListDefinition()
            : base(DashboardWidgetType.List, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
