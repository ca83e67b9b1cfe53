/*
 * Builds the AI assistant chat view model for an embedded connection tab. The view model gets the
 * connection, is initialized, has SetAIAssistant called with the same connection, and only then
 * goes to the base class's InitializeViewModel.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;

public class EmbeddedAIAssistantViewController : BaseEmbeddedAvaloniaViewController
{
    public EmbeddedAIAssistantViewController(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult, Connection connection)
        : base(engine, embeddedConnectionResult)
    {
        var vm = new EmbeddedAIAssistantChatViewModel();
        vm.Connection = connection;
        vm.Initialize();
        vm.SetAIAssistant(connection);
        this.InitializeViewModel(vm);
    }
}
