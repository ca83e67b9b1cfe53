/*
 * Connector tied by its attribute to the Splashtop dashboard connection type descriptor. When the
 * embedded connector base asks for a frame, it builds an embedded dashboard view controller.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(SplashtopDashboardConnectionTypeDescriptor), false)]
    public class EmbeddedSplashtopDashboardConnector : EmbeddedConnector
    {
        public EmbeddedSplashtopDashboardConnector(ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// The view controller receives both the engine and this connection's result.
        /// </summary>
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedSplashtopDashboardViewController(Engine, result);
        }    
    }
}
