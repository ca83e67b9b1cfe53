/*
 * Opens the entry's address in an external browser by passing connection.IDrac, its Url and its
 * WebBrowserApplication to WebBrowserService.OpenBrowser. It is registered with the false flag,
 * and EmbeddedIDracConnector takes the true flag for the same descriptor.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(IDracConnectionTypeDescriptor), false)]
    public class IDracConnector : WebBrowserConnector
    {
        public IDracConnector(ConnectionEngine engine) : base(engine)
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return WebBrowserService.OpenBrowser(connection, connection.IDrac, connection.IDrac.Url, connection.IDrac.WebBrowserApplication, openConnectionMode);
        }
    }
}
