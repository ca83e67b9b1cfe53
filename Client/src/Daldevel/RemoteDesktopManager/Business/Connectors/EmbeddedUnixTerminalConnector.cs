/*
 * Registers this embedded connector for the Unix terminal connection type; its only work is
 * building an EmbeddedUnixTerminalViewController from the engine and the embedded connection
 * result.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(UnixTerminalConnectionTypeDescriptor), true)]
    public class EmbeddedUnixTerminalConnector : EmbeddedConnector
    {
        public EmbeddedUnixTerminalConnector(Managers.ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// Each call builds a new controller for the given result.
        /// </summary>
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedUnixTerminalViewController(this.Engine, result);
        }
    }
}
