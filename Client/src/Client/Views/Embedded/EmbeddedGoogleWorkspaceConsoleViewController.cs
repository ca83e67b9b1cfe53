/*
 * Signs in to Google Workspace with the connection's stored refresh token, looks up the account
 * email, and builds the console view model from the access token and email. All of these steps run
 * synchronously inside the constructor, before the tab is shown.
 */
using System.Net;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;

public class EmbeddedGoogleWorkspaceConsoleViewController : BaseEmbeddedAvaloniaViewController
{
    public EmbeddedGoogleWorkspaceConsoleViewController(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult, Connection connection)
        : base(engine, embeddedConnectionResult)
    {
        var listen = $"http://{IPAddress.Loopback}:{GoogleWorkspaceManager.GenerateUnusedPort()}/";
        var verifier = GoogleDriveManager.GenerateBase64url(32);
        var challenge = GoogleDriveManager.GenerateBase64url(32);

        // Only the access token is kept; the tuple's second value is discarded.
        var (accessToken, _) = GoogleWorkspaceManager.Login(connection.GoogleWorkspace.RefreshToken, listen, challenge, verifier);
        var email = GoogleWorkspaceManager.GetEmail(accessToken);
        var vm = new GoogleWorkspaceConsoleViewModel(accessToken, email);
        this.InitializeViewModel(vm);
    }
}
