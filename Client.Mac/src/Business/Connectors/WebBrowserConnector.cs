/*
 * Opens web browser entries. Connect hands the entry's URL, web settings and chosen browser to
 * WebBrowserService. The static OpenEmbeddedBrowser overloads instead send a connection, or a URL
 * and title, through EmbeddedWebBrowserConnector.
 */
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.Utils;
using Client;
using AppKit;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    // ReSharper disable once ClassNeverInstantiated.Global
    [ConnectorForConnectionTypeDescriptor(typeof(WebBrowserConnectionTypeDescriptor), false)]
    public class WebBrowserConnector : BaseConnector
    {
        public WebBrowserConnector()
        {
        }

        public static ConnectionResult OpenEmbeddedBrowser(string url, string title)
        {
            // A dynamic web browser connection is built on the spot, marked embedded and named
            // after the title, so a bare URL can be opened embedded under that title.
            Connection connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.WebBrowser, true);
            connection.WebBrowserUrl = url;
            connection.OpenEmbedded = true;
            connection.Name = title;
            EmbeddedWebBrowserConnector connector = new EmbeddedWebBrowserConnector();
            return connector.Connect(connection, OpenConnectionMode.Embedded);
        }

        /// <summary>
        /// A null connection yields null. The mode defaults to Embedded, but callers can pass
        /// another.
        /// </summary>
        public static ConnectionResult OpenEmbeddedBrowser(Connection connection, OpenConnectionMode connectionMode = OpenConnectionMode.Embedded)
        {
            if (connection == null)
            {
                return null;
            }
            EmbeddedWebBrowserConnector connector = new EmbeddedWebBrowserConnector();
            return connector.Connect(connection, connectionMode);
        }
        
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection == null)
            {
                return null;
            }

            ConnectionResult result = WebBrowserService.OpenBrowser(connection, connection.Web, connection.WebBrowserUrl,
                connection.WebBrowserApplication, openConnectionMode);

            // When the service returns a started process, the calling thread waits 250 ms before
            // the result is returned. Any exception from the sleep is ignored.
            if (result != null && result.Process != null)
            {
                try
                {
                    Thread.Sleep(250);
                }
                catch
                {

                }
            }

            return result;
        }
    }
}
