/*
 * Registered only under the true flag of IntelAMTConnectionTypeDescriptor; CreateFrame passes the
 * result straight to a new EmbeddedIntelAMTViewController and adds no checks.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(IntelAMTConnectionTypeDescriptor), true)]
    public class EmbeddedIntelAMTConnector : EmbeddedConnector
    {
        public EmbeddedIntelAMTConnector()
        {
        }
        
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedIntelAMTViewController(result);
        }
    }
}
