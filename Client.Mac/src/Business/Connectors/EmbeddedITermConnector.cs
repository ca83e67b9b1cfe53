/*
 * Creates the embedded iTerm view for a connection result and is registered for both flag values
 * of the iTerm connection type.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{    
    [ConnectorForConnectionTypeDescriptor(typeof(ITermConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(ITermConnectionTypeDescriptor), true)]
    // ReSharper disable once ClassNeverInstantiated.Global
    public class EmbeddedITermConnector : EmbeddedConnector
    {
        public EmbeddedITermConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            // Any exception while building the view controller is logged and becomes a null view
            // instead of propagating.
            try
            {
                return new EmbeddediTermViewController(connectionResult);
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                return null;
            }
        }
    }
}
