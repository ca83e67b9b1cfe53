/*
 * Registers EmbeddedConnector under both flag values of NativeScpConnectionTypeDescriptor without
 * overriding anything, so all behaviour, frame creation included, comes from the base class.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeScpConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(NativeScpConnectionTypeDescriptor), false)]
    public class EmbeddedScpConnector : EmbeddedConnector
    {
        public EmbeddedScpConnector()
        {
        }
    }
}
