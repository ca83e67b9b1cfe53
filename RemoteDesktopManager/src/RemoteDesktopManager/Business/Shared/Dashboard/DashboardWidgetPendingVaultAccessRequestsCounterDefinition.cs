using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPendingVaultAccessRequestsCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetPendingVaultAccessRequestsCounterDefinition()
            : base(DashboardWidgetType.Counter, svgName: SvgNames.Vault, protocolHandler: ProtocolHandlerAction.viewrepositoryaccessrequests, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
