/*
 * Maps native SCP connections to an embedded SCP view, with the same descriptor registered under
 * both boolean flag values and a null frame when the result has no connection.
 */
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeScpConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(NativeScpConnectionTypeDescriptor), true)]
    public class EmbeddedNativeScpConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            // Stops before EmbeddedNativeScpView is created when there is no connection to hand
            // it.
            if (connectionResult.Connection == null)
            {
                return null;
            }

            return new EmbeddedNativeScpView(connectionResult);
        }
    }
}
