/*
 * Registers the LogMeIn connector, which opens an entry through the shared web browser service
 * using the entry's LogMeIn URL and its configured browser application, and returns whatever
 * result that service produces.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System.Diagnostics.CodeAnalysis;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(LogMeInConnectionTypeDescriptor), false)]
    public class LogMeInConnector : WebBrowserConnector
    {
        #region Base Class Override

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public override RemoteDesktopManager.Business.Connectors.Results.ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // The same call shape as the Citrix connector, taking its URL and browser setting from
            // the LogMeIn section of the entry.
            return WebBrowserService.OpenBrowser(connection, connection.LogMeIn, connection.LogMeIn.Url, connection.LogMeIn.WebBrowserApplication, openConnectionMode);   
        }

        #endregion
    }
}
