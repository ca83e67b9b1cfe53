/*
 * Embeds the AI assistant chat, whose view model is built during Setup so that it can be bound to
 * the connection.
 */
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Attributes;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;

public class EmbeddedAIAssistantView : BaseEmbeddedAvaloniaView<EmbeddedAIAssistantChatViewModel>
{
	public EmbeddedAIAssistantView(EmbeddedConnectionResult result) : base(result)
	{
	}

	public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
	{
		// Order matters: the view model must exist before Initialize and SetAIAssistant, and
		// base.Setup then assigns the connection if the view model is a connection view model.
		this.InitializeViewModel<EmbeddedAIAssistantChatViewModel>();
		this.ViewModel.Initialize(null);
		this.ViewModel.SetAIAssistant(connection);

		return base.Setup(engine, connection, mode);
	}
}
