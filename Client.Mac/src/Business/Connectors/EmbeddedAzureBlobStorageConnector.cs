/*
 * Connector that opens Azure Blob Storage entries in an embedded view. It is registered for the
 * Azure Blob Storage descriptor with both true and false flag values, and CreateFrame wraps the
 * connection result in an EmbeddedAzureBlobStorageViewController.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(AzureBlobStorageConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(AzureBlobStorageConnectionTypeDescriptor), false)]
    public class EmbeddedAzureBlobStorageConnector : EmbeddedConnector
	{
		public EmbeddedAzureBlobStorageConnector()
		{
		}

		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			return new EmbeddedAzureBlobStorageViewController(result);
		}
	}
}
