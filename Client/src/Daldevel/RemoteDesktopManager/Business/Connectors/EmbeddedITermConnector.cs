/*
 * Registers a connector for the iTerm connection type descriptor under both attribute flag values.
 * Its only job is to build the embedded iTerm view controller for a connection result.
 */
using System;
using Client.Embbeded;

using Daldevel.RemoteDesktopManager.ConnectionTypeDescriptors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	/*
	 * iTerm Connector 
	*/
    [ConnectorForConnectionTypeDescriptor(typeof (ITermConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof (ITermConnectionTypeDescriptor), false)]
    public class EmbeddedITermConnector : EmbeddedConnector
    {
        public EmbeddedITermConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            try
            {
                return new EmbeddediTermViewController(connectionResult);
            }
            catch (Exception ex)
            {
                // Any exception from building the view is only logged, not rethrown, and the
                // caller receives a null view.
                LogManager.LogError(ex);
                return null;
            }
        }
    }
}
