using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetUpcomingTasksCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetUpcomingTasksCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.gbUpcomingTasks, svgName: SvgNames.Todo, protocolHandler: ProtocolHandlerAction.WindowTasksComingUp, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
