/*
 * Supplies the embedded iLO view by wrapping the connection result in a web view controller.
 * ILOConnector registers the same descriptor with false and opens a browser instead.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (ILOConnectionTypeDescriptor), true)]
    public class EmbeddedILOConnector : EmbeddedConnector
    {
        public EmbeddedILOConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedILOWebViewController(result);
        }
    }
}
