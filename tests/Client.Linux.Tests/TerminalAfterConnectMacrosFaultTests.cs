using Client.Interfaces;
using Client.Tests;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// An SSH entry with an after-connect terminal macro, opened as its connector opens it: once the session is up and
    /// the macro queued, the entry's stored macro keeps its text (the {ENTER} and {DELAY} queued with it aren't added to
    /// it, so they don't pile up with every connect).
    /// </summary>
    [Fact]
    public async Task AnSshEntryKeepsItsAfterConnectMacroOnceConnected()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();

        var connection = new Connection { ConnectionType = ConnectionType.SSHShell, Name = "SSH macro", OpenEmbedded = true };
        connection.Terminal.Host = "127.0.0.1";
        connection.Terminal.HostPort = peers.SshPort;
        connection.Terminal.AlwaysAcceptFingerprint = true;
        connection.Terminal.AfterConnectMacroEnterAfterCommand = true;
        connection.Terminal.AfterConnectTerminalMacros = [new TerminalMacro("echo macro-$((6*7))", string.Empty)];
        connection.HostUserName = Peers.User;
        connection.HostPassword = peers.Password;

        var view = gtk.Run(() =>
        {
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            var result = descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
            return Assert.IsType<EmbeddedSshTerminalView>(Assert.IsAssignableFrom<IFormConnectionContainer>(Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer).EmbeddedView);
        });

        Assert.True(SpinWait.SpinUntil(() => view.Terminal.GetTerminalOutput().Contains("$"), TimeSpan.FromSeconds(30)), view.Terminal.GetTerminalOutput());
        // The macros are queued when the terminal reports the session connected; a changed macro shows within moments.
        SpinWait.SpinUntil(() => view.Connection.Terminal.AfterConnectTerminalMacros.Any(m => m.Macro != "echo macro-$((6*7))"), TimeSpan.FromSeconds(5));
        Assert.Equal(["echo macro-$((6*7))"], view.Connection.Terminal.AfterConnectTerminalMacros.Select(m => m.Macro));

        gtk.Run(() => EmbeddedViewManager.Close(view));
    }
}
