/*
 * Opens the entry's address in an external browser by handing connection.Citrix, its Url and its
 * WebBrowserApplication to WebBrowserService.OpenBrowser and returning whatever result it gives.
 * It is registered with the false flag, and EmbeddedCitrixWebConnector takes the true flag for the
 * same descriptor.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(CitrixWebConnectionTypeDescriptor), false)]
    public class CitrixWebConnector : WebBrowserConnector
    {
        public CitrixWebConnector(ConnectionEngine engine) : base(engine)
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return WebBrowserService.OpenBrowser(connection, connection.Citrix, connection.Citrix.Url, connection.Citrix.WebBrowserApplication, openConnectionMode);
        }
    }
}
