using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetOverdueTasksCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetOverdueTasksCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.gbOverdueTasks, svgName: SvgNames.Todo, protocolHandler: ProtocolHandlerAction.WindowTaskOverdue, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
