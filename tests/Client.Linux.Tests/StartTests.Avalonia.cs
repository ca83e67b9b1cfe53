using System.Net;
using System.Net.Sockets;
using Client.Interfaces;
using Client.Managers;
using Client.Views.Controls;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// An HP iLO entry opened behind the registration check: its console tab opens (the Avalonia view in GTK through
    /// the XEmbed plug), connects to the entry's host, where nothing listens, and shows why it couldn't.
    /// </summary>
    [Fact]
    public void AnILoEntryOpensItsConsoleTabAndShowsTheRefusedConnection()
    {
        Start();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var connection = new Connection { ConnectionType = ConnectionType.HPIntegratedLightsOut, Name = "Open iLO", OpenEmbedded = true };
        connection.HPIntegratedLightsOut.Host = "127.0.0.1";
        connection.HPIntegratedLightsOut.Port = port;
        var view = OpenAvaloniaTab<HPIntegratedLightsOutSessionViewModel>(connection);

        Assert.True(SpinWait.SpinUntil(() => view.viewModel.ErrorMessage != null, TimeSpan.FromSeconds(30)));
        Assert.Contains("refused", view.viewModel.ErrorMessage, StringComparison.OrdinalIgnoreCase);
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }

    /// <summary>
    /// Opens the entry through its kind's connector (past the registration check): the tab's Avalonia view is shown in
    /// the main window through the plug of its GTK socket.
    /// </summary>
    private EmbeddedAvaloniaView<TViewModel> OpenAvaloniaTab<TViewModel>(Connection connection) where TViewModel : BaseEmbeddedConnectionViewModel
    {
        var view = gtk.Run(() =>
        {
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            var result = descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
            return Assert.IsType<EmbeddedAvaloniaView<TViewModel>>(Assert.IsAssignableFrom<IFormConnectionContainer>(Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer).EmbeddedView);
        });
        Assert.Contains(gtk.Run(() => EmbeddedViewManager.Children), page => page.EmbeddedView == view);
        var socket = gtk.Run(() => Descendants(view).OfType<AvaloniaXEmbedGtkSocket>().Single());
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => socket.PlugWindow != null), TimeSpan.FromSeconds(10)));
        return view;
    }
}
