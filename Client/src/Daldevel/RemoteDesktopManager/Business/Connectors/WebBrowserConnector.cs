/*
 * Opens web entries either in an external browser or in an embedded view. Connect delegates to
 * WebBrowserService.OpenBrowser with the entry's web settings, URL and chosen browser application,
 * and pauses briefly when a process was started. The two OpenEmbeddedBrowser overloads go through
 * a new EmbeddedWebBrowserConnector instead. One builds a temporary web connection from a URL and
 * a title; the other opens an existing entry, embedded by default.
 */
namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    using System.Reflection;
    using System.Threading;

    using Client;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;

    [Obfuscation]
    [ConnectorForConnectionTypeDescriptor(typeof(WebBrowserConnectionTypeDescriptor), false)]
    public class WebBrowserConnector : BaseCoreConnector
    {
        public WebBrowserConnector(ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// Opens the given link in an embedded browser.
        /// </summary>
        /// <param name="url">link we want to open</param>
        /// <param name="title">title of the new window</param>
        public ConnectionResult OpenEmbeddedBrowser(string url, string title)
        {
            // Builds a WebBrowser connection on the fly. Its Name becomes the title, and
            // OpenEmbedded is set so the embedded connector opens it in place.
            var connection = ConnectionManager.CreateConnectionDynamicInstance(Engine, ConnectionType.WebBrowser);
            connection.WebBrowserUrl = url;
            connection.OpenEmbedded = true;
            connection.Name = title;

            var result = ((BaseConnector)new EmbeddedWebBrowserConnector(Engine)).Connect(connection, OpenConnectionMode.Embedded);

            return result;
        }

        /// <summary>
        /// Returns null for a null connection. The mode parameter also allows an existing entry to
        /// be opened in a mode other than Embedded.
        /// </summary>
        public ConnectionResult OpenEmbeddedBrowser(Connection connection, OpenConnectionMode connectionMode = OpenConnectionMode.Embedded)
        {
            if (connection == null)
            {
                return null;
            }

            return ((BaseConnector)new EmbeddedWebBrowserConnector(Engine)).Connect(connection, connectionMode);
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection == null)
            {
                return null;
            }

            var result = WebBrowserService.OpenBrowser(connection, connection.Web, connection.WebBrowserUrl, connection.WebBrowserApplication, openConnectionMode);

            // The 250 ms pause runs only when OpenBrowser returned a result that has a process.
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
