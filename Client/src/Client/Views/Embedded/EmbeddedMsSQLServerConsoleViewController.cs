/*
 * Creates the SQL Server console view model for an embedded tab, assigns the connection to it and
 * hands it to the base class's InitializeViewModel, with no other setup in between.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;

public class EmbeddedMsSQLServerConsoleViewController : BaseEmbeddedAvaloniaViewController
{
    public EmbeddedMsSQLServerConsoleViewController(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult, Connection connection)
        : base(engine, embeddedConnectionResult)
    {
        var vm = new SQLServerConsoleViewModel();
        vm.Connection = connection;
        this.InitializeViewModel(vm);
    }
}
