/*
 * Connector that shows Google Drive entries in an embedded view, registered for the Google Drive
 * descriptor with both flag values. CreateFrame builds an EmbeddedGoogleDriveViewController from
 * the connection result and returns it without further setup.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor), false)]
	public class EmbeddedGoogleDriveConnector : EmbeddedConnector
	{
		public EmbeddedGoogleDriveConnector()
		{
		}

		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			return new EmbeddedGoogleDriveViewController(result);
		}
	}
}
