/*
 * Opens the entry's address in an external browser by passing connection.ILO, its Url and its
 * WebBrowserApplication to WebBrowserService.OpenBrowser. It is registered with the false flag,
 * and EmbeddedILOConnector takes the true flag for the same descriptor.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(ILOConnectionTypeDescriptor), false)]
    public class ILOConnector : WebBrowserConnector
    {
        public ILOConnector(ConnectionEngine engine) : base(engine)
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return WebBrowserService.OpenBrowser(connection, connection.ILO, connection.ILO.Url, connection.ILO.WebBrowserApplication, openConnectionMode);
        }
    }
}
