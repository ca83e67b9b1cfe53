/*
 * Supplies an embedded view that lists virtual machines for
 * XenServerConsoleConnectionTypeDescriptor connections. It is registered for both values of the
 * attribute's flag, and a result without a connection produces no view.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(XenServerConsoleConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(XenServerConsoleConnectionTypeDescriptor), true)]
    public class EmbeddedXenServerDashboardConnector : EmbeddedConnector
    {
        public EmbeddedXenServerDashboardConnector() : base()
        {
        }
        /// <summary>
        /// Unlike the WaykDen connector, this one prepares no credentials; the controller receives
        /// the result exactly as passed in.
        /// </summary>
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            if (result.Connection == null)
            { return null; }

            return new EmbeddedXenServerVirtualMachinesViewController(result);
        }
    }
}
