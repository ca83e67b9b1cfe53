/*
 * Acts as the embedded connector for Proxmox console connections, as its attribute declares. It
 * turns a connection result into an Avalonia-hosted view. A fresh console view model is wrapped in
 * a view controller together with the engine, the result and its connection. Any missing input or
 * construction failure yields null instead of a view.
 */
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Embedded;
using Avalonia.Controls;

namespace Client.Connectors;

/// <summary>
/// Connector for Proxmox Console connections.
/// </summary>
[ConnectorForConnectionTypeDescriptor(typeof(ProxmoxConsoleConnectionTypeDescriptor), true)]
public class EmbeddedProxmoxConnector : EmbeddedConnector
{
    public EmbeddedProxmoxConnector(ConnectionEngine engine) : base(engine)
    {
    }

    protected override IEmbeddedView? CreateFrame(EmbeddedConnectionResult connectionResult)
    {
        try
        {
            // A null result and a result without a connection are both treated as "no frame", so
            // the controller never receives a null connection.
            if (connectionResult?.Connection == null)
            {
                return null;
            }

            var viewModel = new ProxmoxConsoleViewModel();
            return new EmbeddedAvaloniaViewController<ProxmoxConsoleViewModel>(
                Engine,
                connectionResult,
                connectionResult?.Connection,
                viewModel);
        }
        catch (Exception ex)
        {
            // Construction errors are logged and fall through to the final null return, so the
            // caller gets null rather than an exception.
            LogManager.LogError(ex);
        }

        return null;
    }
}
