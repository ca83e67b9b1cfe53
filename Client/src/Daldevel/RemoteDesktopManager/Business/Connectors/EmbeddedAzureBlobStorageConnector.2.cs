/*
 * Opens Azure Blob Storage entries in an embedded view built from the connection result.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using System.Diagnostics.CodeAnalysis;

using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(AzureBlobStorageConnectionTypeDescriptor), embedded: true)]
    public class EmbeddedAzureBlobStorageConnector : EmbeddedConnector
    {
        [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")]
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            // Without a connection no view is built, and the null returned here makes
            // EmbeddedConnector.Connect cancel the opening before any container exists.
            if (connectionResult.Connection == null)
            {
                return null;
            }

            return new EmbeddedAzureBlobStorageView(connectionResult);
        }
    }
}
