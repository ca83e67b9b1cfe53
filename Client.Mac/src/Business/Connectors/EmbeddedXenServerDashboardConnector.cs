/*
 * Creates the embedded XenServer virtual machines view for a XenServer console entry, registered
 * for both the plain and the embedded form of that connection type.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Locales;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(XenServerConsoleConnectionTypeDescriptor))]
    [ConnectorForConnectionTypeDescriptor(typeof(XenServerConsoleConnectionTypeDescriptor), true)]
    public class EmbeddedXenServerDashboardConnector : EmbeddedConnector
    {
        public EmbeddedXenServerDashboardConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            // A result without a connection yields no view and no controller.
            if (result.Connection == null)
            {
                return null;
            }

            return new EmbeddedXenServerVirtualMachinesViewController(result);
        }
    }

    
}
