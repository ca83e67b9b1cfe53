/*
 * Registers two connectors for the Citrix web connection type: the first class opens the entry's
 * Citrix URL through the browser service, and the second builds an embedded Citrix web view from a
 * connection result. The two attributes name the same descriptor and differ only in their boolean
 * argument.
 */
using System.Diagnostics.CodeAnalysis;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(CitrixWebConnectionTypeDescriptor), false)]
    public class CitrixWebConnector : WebBrowserConnector
    {
        #region Base Class Override

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public override RemoteDesktopManager.Business.Connectors.Results.ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // The connection, its Citrix settings, their URL and the chosen browser application
            // all go to the shared browser service, which produces the result returned here.
            return WebBrowserService.OpenBrowser(connection, connection.Citrix, connection.Citrix.Url, connection.Citrix.WebBrowserApplication, openConnectionMode);
        }

        #endregion
    }

    [ConnectorForConnectionTypeDescriptor(typeof(CitrixWebConnectionTypeDescriptor), true)]
    public class EmbeddedCitrixWebConnector : EmbeddedConnector
    {
        #region Constructor

        public EmbeddedCitrixWebConnector() {}

        #endregion

        protected override IEmbeddedView CreateFrame(Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult result)
        {
            // The embedded base class calls this with the prepared result; each call returns a new
            // view controller wrapping that result.
            return new EmbeddedCitrixWebViewController(result);
        }

    }

}
