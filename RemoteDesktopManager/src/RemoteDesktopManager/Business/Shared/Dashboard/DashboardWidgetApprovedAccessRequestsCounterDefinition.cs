using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetApprovedAccessRequestsCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetApprovedAccessRequestsCounterDefinition()
            : base(DashboardWidgetType.Counter, svgName: SvgNames.TemporaryAccess, protocolHandler: ProtocolHandlerAction.ManageAccessRequestForHistory)
        {
        }
    }
}
