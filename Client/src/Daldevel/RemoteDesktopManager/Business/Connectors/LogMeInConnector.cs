/*
 * Registers a non-embedded LogMeIn connector built on the web browser connector. Connect hands the
 * connection, its LogMeIn settings, their URL, the chosen browser application and the open mode to
 * WebBrowserService.OpenBrowser, and returns whatever result that call gives.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.ConnectionTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.CommonDataService;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(LogMeInConnectionTypeDescriptor), false)]
    public class LogMeInConnector : WebBrowserConnector
    {
        public LogMeInConnector(ConnectionEngine engine) : base(engine) { }

        public override Results.ConnectionResult Connect(Business.Connection connection, OpenConnectionMode openConnectionMode)
        {
            return WebBrowserService.OpenBrowser(connection, connection.LogMeIn, connection.LogMeIn.Url, connection.LogMeIn.WebBrowserApplication, openConnectionMode);
        }
    }
}
