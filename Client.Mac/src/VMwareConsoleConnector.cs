/*
 * Supplies the embedded VMware console connector, which turns an embedded connection result into
 * the view that shows the console.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(VMwareConsoleConnectionTypeDescriptor), false)]
    public class VMwareConsoleConnector : Business.Connectors.EmbeddedConnector
    {
        public VMwareConsoleConnector()
        {
        }

        /// <summary>
        /// Each call wraps the given result in a new EmbeddedVMwareConsoleViewController and
        /// returns it as the embedded view.
        /// </summary>
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedVMwareConsoleViewController(result);
        }
    }
}
