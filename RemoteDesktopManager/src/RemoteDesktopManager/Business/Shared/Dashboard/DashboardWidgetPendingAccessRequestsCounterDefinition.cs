using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPendingAccessRequestsCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetPendingAccessRequestsCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.gbPendingAccessRequests, svgName: SvgNames.TemporaryAccess, protocolHandler: ProtocolHandlerAction.AccessRequests, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
