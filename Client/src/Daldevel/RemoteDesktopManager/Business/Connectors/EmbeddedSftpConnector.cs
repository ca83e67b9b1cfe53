/*
 * Registers EmbeddedConnector under both flag values of NativeSftpConnectionTypeDescriptor without
 * overriding anything, so all behaviour, frame creation included, comes from the base class.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSftpConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSftpConnectionTypeDescriptor), false)]
    public class EmbeddedSftpConnector : EmbeddedConnector
    {
        public EmbeddedSftpConnector()
        {
        }
    }
}
