/*
 * Serves as the embedded connector registered for the AI assistant connection type, building an
 * embedded Avalonia view around a new chat view model. An exception while building the frame is
 * logged silently and turns into a null frame instead of propagating.
 */
using System;
using System.Reflection;
using Client;
using Client.Interfaces;
using Client.Messages;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[Obfuscation]
[ConnectorForConnectionTypeDescriptor(typeof(AIAssistantConnectionTypeDescriptor), true)]
public class EmbeddedAIAssistantConnector : EmbeddedConnector
{
    public EmbeddedAIAssistantConnector(ConnectionEngine engine) : base(engine)
    {
    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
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

    /// <summary>
    /// A null connectionResult passes a null connection to the view. The chat view model itself
    /// receives neither engine nor connection.
    /// </summary>
    static IEmbeddedView NewFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
    {
        var aiAssistantChatViewModel = new EmbeddedAIAssistantChatViewModel();

        var frame = new EmbeddedAvaloniaView<EmbeddedAIAssistantChatViewModel>(engine, connectionResult,
            connectionResult?.Connection, aiAssistantChatViewModel);

        return frame;
    }
}
