/*
 * Creates the embedded view for Azure PIM entries by building an Avalonia view model for the
 * connection and wrapping it in an embedded Avalonia view.
 */
using System.Reflection;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Interfaces;
using Client.Views.Embedded;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[Obfuscation]
[ConnectorForConnectionTypeDescriptor(typeof(AzurePIMConnectionTypeDescriptor), true)]
public class EmbeddedAzurePIMConnector(ConnectionEngine engine) : EmbeddedConnector(engine)
{
    protected override IEmbeddedView? CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
        // Any failure while building the view is logged silently and turned into a null frame
        // instead of reaching the caller.
        try
        {
            return NewFrame(engine, result);
        }
        catch (Exception e)
        {
            LogManager.LogSilentError(e);
            return null;
        }
    }

    private static IEmbeddedView NewFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
    {
        // The view model is built from the result's connection, which the ! operator asserts is
        // set.
        var widget = new EmbeddedAzurePIMViewModel(engine, connectionResult.Connection!);
        return new EmbeddedAvaloniaView<EmbeddedAzurePIMViewModel>(engine, connectionResult, connectionResult.Connection, widget);
    }
}
