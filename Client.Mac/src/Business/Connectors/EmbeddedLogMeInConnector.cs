/*
 * Supplies the embedded view for LogMeIn connections: when the base connector asks for a frame,
 * this connector wraps the connection result in a new LogMeIn view controller and hands it back.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(LogMeInConnectionTypeDescriptor), true)]
    // ReSharper disable once ClassNeverInstantiated.Global
    public class EmbeddedLogMeInConnector : EmbeddedConnector
    {
        /// <summary>
        /// Embedded LogMeIn view. Exceptions from the view constructor propagate.
        /// </summary>
        public EmbeddedLogMeInConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            // Each call builds a new controller around the given result, and the connector caches
            // nothing.
            return new EmbeddedLogMeInViewController(result);
        }
    }
}
