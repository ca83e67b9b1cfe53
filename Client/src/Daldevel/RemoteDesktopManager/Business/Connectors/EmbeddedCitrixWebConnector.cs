/*
 * Registered under the true flag of the descriptor that CitrixWebConnector serves with false;
 * CreateFrame only wraps the EmbeddedConnectionResult in a new EmbeddedCitrixWebViewController.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(CitrixWebConnectionTypeDescriptor), true)]
    public class EmbeddedCitrixWebConnector : EmbeddedConnector
    {
        public EmbeddedCitrixWebConnector()
        {
        }
        
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedCitrixWebViewController(result);
        }
    }
}
