/*
 * Opens iLO entries in a web browser from the entry's iLO URL and chosen browser application. It
 * is registered with false, and EmbeddedILOConnector registers with true.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (ILOConnectionTypeDescriptor), false)]
    public class ILOConnector : WebBrowserConnector
    {
        public ILOConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // The iLO settings object is passed along with its URL and browser choice, and the
            // service's result is returned unchanged.
            return WebBrowserService.OpenBrowser(connection, connection.ILO, connection.ILO.Url,
                connection.ILO.WebBrowserApplication, openConnectionMode);
        }
    }
}
