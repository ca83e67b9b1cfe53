/*
 * Supplies the embedded iDRAC view by wrapping the connection result in a web view controller.
 * IDracConnector registers the same descriptor with false and opens a browser instead.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (IDracConnectionTypeDescriptor), true)]
    public class EmbeddedIDracConnector : EmbeddedConnector
    {
        public EmbeddedIDracConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedIDracWebViewController(result);
        }
    }
}
