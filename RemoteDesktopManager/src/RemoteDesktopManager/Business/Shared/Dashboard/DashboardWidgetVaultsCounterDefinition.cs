using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetVaultsCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetVaultsCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.lblVaults, svgName: SvgNames.Vault, protocolHandler: ProtocolHandlerAction.ActiveVaults)
        {
        }
    }
}
