/*
 * Serves both flag values of SplunkConnectionTypeDescriptor with one class; CreateFrame wraps the
 * result in a new EmbeddedSplunkViewController and performs no validation or error handling of its
 * own.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(SplunkConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(SplunkConnectionTypeDescriptor), false)]
    public class EmbeddedSplunkConnector : EmbeddedConnector
    {
        public EmbeddedSplunkConnector()
        {
        }
        
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedSplunkViewController(result);
        }
    }
}
