/*
 * Declares the connector that the attribute links to the proxy server connection type descriptor,
 * a BaseConnector subclass overriding Connect for a connection and open mode.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;


namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(ProxyServerConnectionTypeDescriptor), false)]
    public class ProxyServerConnector : BaseConnector
    {
        #region Constructors

        public ProxyServerConnector()
        {
        }

        #endregion

        #region Methods

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return null;
        }

        #endregion
    }
}
