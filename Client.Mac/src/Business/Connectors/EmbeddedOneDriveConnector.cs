/*
 * Connector that shows OneDrive entries in an embedded view, registered for the OneDrive explorer
 * descriptor with both flag values. CreateFrame builds an EmbeddedOneDriveViewController from the
 * connection result and returns it without further setup.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(OneDriveExplorerConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(OneDriveExplorerConnectionTypeDescriptor), true)]
    public class EmbeddedOneDriveConnector : EmbeddedConnector
	{
		public EmbeddedOneDriveConnector()
		{
		}

		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			return new EmbeddedOneDriveViewController(result);
		}
	}
}
