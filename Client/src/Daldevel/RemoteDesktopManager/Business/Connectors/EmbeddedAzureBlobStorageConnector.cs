/*
 * Embeds an Azure Blob Storage view for entries of that type through the shared EmbeddedConnector
 * flow.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Interfaces;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{	
	[ConnectorForConnectionTypeDescriptor(typeof(AzureBlobStorageConnectionTypeDescriptor), true)]
	public class EmbeddedAzureBlobStorageConnector : EmbeddedConnector
	{
		public EmbeddedAzureBlobStorageConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
		{
			// A result without a connection gets no view, so the base Connect returns null.
			if (connectionResult.Connection == null)
			{
				return null;
			}

			return new EmbeddedAzureBlobStorageView(connectionResult);
		}
	}
}
