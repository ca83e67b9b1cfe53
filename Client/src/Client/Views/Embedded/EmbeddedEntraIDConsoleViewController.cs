/*
 * Opens an Entra ID console in an embedded tab, scoped only by the tenant ID from the connection's
 * EntraIDConsole settings.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;

public class EmbeddedEntraIDConsoleViewController : BaseEmbeddedAvaloniaViewController
{
    public EmbeddedEntraIDConsoleViewController(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult, Connection connection)
        : base(engine, embeddedConnectionResult)
    {
        // The connection object itself is never given to this view model, and EntraIDConsole is
        // read without a null check.
        var vm = new EntraIDConsoleViewModel(connection.EntraIDConsole.TenantID);
        this.InitializeViewModel(vm);
    }
}
