/*
 * Creates the embedded Wayk Den view for an entry, registered for both the plain and the embedded
 * form of that connection type. Credentials are prepared on the entry before the view is built,
 * and a result without a connection yields no view.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(WaykDenConnectionTypeDescriptor))]
    [ConnectorForConnectionTypeDescriptor(typeof(WaykDenConnectionTypeDescriptor), true)]
    public class EmbeddedWaykDenDashboardConnector : EmbeddedConnector
    {
        public EmbeddedWaykDenDashboardConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            if (result.Connection == null)
            {
                return null;
            }

            if (result.Connection != null)
            {
                // PrepareCredentials runs before the controller is created, so the view receives
                // the entry with its credentials already prepared.
                SessionToolManager.PrepareCredentials(result.Connection);
            }

            return new EmbeddedWaykDenViewController(result);
        }
    }
}
