/*
 * Builds an embedded virtual-machine view for an entry and is registered under both flag values of
 * the same descriptor. CreateFrame returns null, so no view opens, when the result has no
 * connection, or when RemoteCommandManager reports no remote-command support, in which case a
 * message is shown first. Otherwise it prepares credentials through SessionToolManager before
 * creating the view controller, which receives both the connection and the result.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[ConnectorForConnectionTypeDescriptor(typeof(HyperVConsoleConnectionTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof(HyperVConsoleConnectionTypeDescriptor), true)]
	public class EmbeddedHyperVDashboardConnector : EmbeddedConnector
    {
        public EmbeddedHyperVDashboardConnector()
        {
        }
        
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {   
            if (null == result.Connection)
            {
                return null;
            }
            if (!RemoteCommandManager.SupportsRemoteCommands(result.Connection))
	        {
				UIManager.ShowMessage(MsgResources.HyperVEntryOnlySupportedInBRAROVANDataSource);
				return null;
	        }

            if (null != result.Connection)
            {
                if (ConnectionType.HyperVConsole == result.ConnectionType)
                {
					// A user name in connection.HyperV selects ToolCredentialSource.Connection. A
					// null or empty name uses the default overload, as do results of any other
					// connection type.
					if (!string.IsNullOrEmpty(result.Connection.HyperV.UserName))
					{
						SessionToolManager.PrepareCredentials(result.Connection, ToolCredentialSource.Connection);
					}
					else
					{
						SessionToolManager.PrepareCredentials(result.Connection);
					}
                }
                else
                {
					SessionToolManager.PrepareCredentials(result.Connection);
                }
            }
            return new EmbeddedHyperVVirtualMachinesViewController(result.Connection) { ConnectionResult = result };
        }

    }
}
