using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetSSHKeysCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetSSHKeysCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.lblSSHKeys, svgName: SvgNames.SSHKey, protocolHandler: ProtocolHandlerAction.ViewSSHKeys)
        {
        }
    }
}
