/*
 * Creates the embedded console view for Proxmox entries by wrapping a new console view model in an
 * embedded Avalonia view together with the connection result.
 */
using System.Reflection;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Interfaces;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[Obfuscation]
[ConnectorForConnectionTypeDescriptor(typeof(ProxmoxConsoleConnectionTypeDescriptor), true)]
public class EmbeddedProxmoxConnector(ConnectionEngine engine) : EmbeddedConnector(engine)
{
    protected override IEmbeddedView? CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
        try
        {
            // A missing result or connection yields no frame, and so does any exception below,
            // which is logged silently.
            if (result?.Connection == null)
            {
                return null;
            }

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
        // The view model takes no arguments; the connection reaches the view only through the
        // wrapper.
        var widget = new ProxmoxConsoleViewModel();
        return new EmbeddedAvaloniaView<ProxmoxConsoleViewModel>(engine, connectionResult, connectionResult.Connection, widget);
    }
}
