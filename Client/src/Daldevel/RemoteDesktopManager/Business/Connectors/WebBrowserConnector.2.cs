/*
 * Opens web connections. Connect hands the URL, browser settings and mode to
 * WebBrowserService.OpenBrowser. The two static OpenEmbeddedBrowser helpers bypass that path and
 * go straight to a new EmbeddedWebBrowserConnector. The first builds a temporary WebBrowser
 * connection from just a URL and a title. The second reuses an existing connection.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Web Connector. (Type: WebBrowser)
    /// </summary>
    [ConnectorForConnectionTypeDescriptorAttribute(typeof(WebBrowserConnectionTypeDescriptor))]
    [System.Reflection.Obfuscation]
    public class WebBrowserConnector : BaseConnector
    {
        /// <summary>
        /// Open the embedded browser
        /// </summary>
        public static ConnectionResult OpenEmbeddedBrowser(String url, String title)
        {
            // The connection is built on the fly and only carries the URL, the embedded flag and
            // the title.
            Connection partialConnection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.WebBrowser);
            partialConnection.WebBrowserUrl = url;
            partialConnection.OpenEmbedded = true;
            partialConnection.Name = title;

            EmbeddedWebBrowserConnector browser = new EmbeddedWebBrowserConnector();
            // This overload always opens in CustomSize mode.
            return browser.Connect(partialConnection, OpenConnectionMode.CustomSize);
        }

        /// <summary>
        /// Open the connection in the embedded browser
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <param name="connectionMode">CustomSize for webBrowser and <----EmbeddedWebBrowser ONLY------>FullScreen to Open fullscreen</param>
        public static ConnectionResult OpenEmbeddedBrowser(Connection connection, OpenConnectionMode connectionMode = OpenConnectionMode.CustomSize)
        {
            if (connection is null)
            {
                // A null connection returns null without creating a connector.
                return null;
            }

            EmbeddedWebBrowserConnector browser = new EmbeddedWebBrowserConnector();
            return browser.Connect(connection, connectionMode);
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection is null)
            {
                return null;
            }

            ConnectionResult connRes = WebBrowserService.OpenBrowser(connection, connection.Web, connection.WebBrowserUrl, connection.WebBrowserApplication, openConnectionMode);

            // A null result, or a result with no process, is returned as is, with no pause.
            if (connRes is null || connRes.Process is null)
            {
                return connRes;
            }

            try
            {
                // When a browser process was started, the method waits 250 ms before returning.
                // Any exception from the sleep is ignored.
                System.Threading.Thread.Sleep(250);
            }
            catch { }

            return connRes;
        }
    }
}
