/*
 * Registers an embedded connector for the LogMeIn connection type descriptor with the attribute
 * flag set to true, and CreateFrame builds a LogMeIn view controller from the connection result.
 * Unlike the iTerm connector, errors during construction are not caught here and reach the caller.
 */
using Client.Embbeded;
using Daldevel.RemoteDesktopManager.Business.ConnectionTypeDescriptors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.ConnectionTypeDescriptors;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(LogMeInConnectionTypeDescriptor), true)]
    public class EmbeddedLogMeInConnector : EmbeddedConnector
    {
        public EmbeddedLogMeInConnector() { }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedLogMeInViewController(result);
        }
    }
}
