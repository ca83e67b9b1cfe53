/*
 * Opens iDRAC entries in a web browser from the entry's iDRAC URL and chosen browser application.
 * It is registered with false, and EmbeddedIDracConnector registers with true.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (IDracConnectionTypeDescriptor), false)]
    public class IDracConnector : WebBrowserConnector
    {
        public IDracConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // The iDRAC settings object is passed along with its URL and browser choice, and the
            // service's result is returned unchanged.
            return WebBrowserService.OpenBrowser(connection, connection.IDrac, connection.IDrac.Url,
                connection.IDrac.WebBrowserApplication, openConnectionMode);
        }
    }
}
