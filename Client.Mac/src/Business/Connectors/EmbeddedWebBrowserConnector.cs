/*
 * Supplies the embedded view for web browser connections: the base class calls CreateFrame, which
 * defers to the public CreateEmbeddedFrame, which builds a pager view controller from the
 * connection result and its connection.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(WebBrowserConnectionTypeDescriptor), true)]
    public class EmbeddedWebBrowserConnector : EmbeddedConnector
    {
        public EmbeddedWebBrowserConnector() : base()
        {

        }

        public IEmbeddedView CreateEmbeddedFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedWebBrowserPagerViewController(result, result.Connection);
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return this.CreateEmbeddedFrame(result);
        }
    }
}
