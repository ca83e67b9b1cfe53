/*
 * Registered under the true flag of the descriptor that ILOConnector serves with false;
 * CreateFrame only wraps the result in a new EmbeddedILOWebViewController.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(ILOConnectionTypeDescriptor), true)]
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
