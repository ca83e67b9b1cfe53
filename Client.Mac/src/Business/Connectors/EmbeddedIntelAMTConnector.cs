/*
 * Supplies the embedded Intel AMT view for a connection result. Unlike the iTerm connector,
 * exceptions from the view controller's constructor are not caught here and reach the caller.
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
    // ReSharper disable once ClassNeverInstantiated.Global
    [ConnectorForConnectionTypeDescriptor(typeof(IntelAMTConnectionTypeDescriptor), true)]
    public class EmbeddedIntelAMTConnector : EmbeddedConnector
    {
        public EmbeddedIntelAMTConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedIntelAMTViewController(result);
        }
    }
}
