/*
 * Provides the embedded view for Azure PIM connections, the connection type named in the
 * attribute. CreateFrame builds an EmbeddedAzurePIMViewModel for the result's connection and
 * returns it inside an embedded Avalonia view controller along with the engine and result.
 */
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Connectors;

[ConnectorForConnectionTypeDescriptor(typeof(AzurePIMConnectionTypeDescriptor), true)]
public class EmbeddedAzurePIMConnector : EmbeddedConnector
{
    public EmbeddedAzurePIMConnector(ConnectionEngine engine) : base(engine)
    {
    }

    protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
    {
        var viewModel = new EmbeddedAzurePIMViewModel(this.Engine, connectionResult?.Connection!);
        return new Client.Views.Embedded.EmbeddedAvaloniaViewController<EmbeddedAzurePIMViewModel>(this.Engine, connectionResult, connectionResult?.Connection, viewModel);
    }
}
