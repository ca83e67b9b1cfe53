/*
 * Registered under the true flag of the descriptor that IDracConnector serves with false;
 * CreateFrame only wraps the result in a new EmbeddedIDracWebViewController.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(IDracConnectionTypeDescriptor), true)]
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
