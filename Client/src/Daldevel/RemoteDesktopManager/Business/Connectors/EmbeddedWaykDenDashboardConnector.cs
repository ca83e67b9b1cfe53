/*
 * Opens connections of the WaykDenConnectionTypeDescriptor type in an embedded view. When the
 * result carries a connection, SessionToolManager prepares its credentials before the view
 * controller is built; without a connection, no view is created.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// The same descriptor is registered twice, once with true and once with false, so this
    /// connector serves both values of the attribute's flag.
    /// </summary>
    [ConnectorForConnectionTypeDescriptor(typeof(WaykDenConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(WaykDenConnectionTypeDescriptor), false)]
    public class EmbeddedWaykDenDashboardConnector : EmbeddedConnector
    {
        public EmbeddedWaykDenDashboardConnector() : base()
        {
        }
        /// <summary>
        /// Returns null when the result has no connection, which means no embedded view. Otherwise
        /// PrepareCredentials runs on the connection before the controller is built from the same
        /// result.
        /// </summary>
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            if (result.Connection == null)
            { return null; }
                     
            if (result.Connection != null)
            {
                SessionToolManager.PrepareCredentials(result.Connection);
            }

            return new EmbeddedWaykDenViewController(result);
        }
    }
}
