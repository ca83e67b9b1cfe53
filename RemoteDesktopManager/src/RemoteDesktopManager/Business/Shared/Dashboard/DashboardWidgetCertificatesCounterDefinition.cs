using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetCertificatesCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetCertificatesCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.gbCertificates, svgName: SvgNames.Certificates, protocolHandler: ProtocolHandlerAction.ViewCertificate)
        {
        }
    }
}
