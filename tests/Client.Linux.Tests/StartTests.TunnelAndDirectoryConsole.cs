using Client.Tests;
using Client.Views.Embedded;
using Client.Windows.Messages;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System.Net.Sockets;

namespace Client.Linux.Tests;

/// <summary>
/// An SSH tunnel entry as the Add picker's kind saves it, and the Active Directory console, opened in their tabs.
/// </summary>
public partial class StartTests
{
    /// <summary>
    /// A new SSH tunnel entry (its host in the terminal settings, as its kind stores it) opens its tunnel to sshd on
    /// that host: a client of the forwarded local port reads sshd's greeting.
    /// </summary>
    [Fact]
    public async Task AnSshTunnelEntryOpensItsTunnelToTheHostSaved()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        int local = Peers.FreePort();

        var connection = new Connection { ConnectionType = ConnectionType.SSHTunnel, Name = "Open new tunnel", OpenEmbedded = true };
        gtk.Run(() => Kernel.ConnectionTypeService.SetHost(connection, "127.0.0.1"));
        connection.Terminal.HostPort = peers.SshPort;
        connection.Terminal.AlwaysAcceptFingerprint = true;
        connection.Terminal.PortForwards = [new PortForward { Mode = PortForwardMode.Local, Source = "127.0.0.1", SourcePort = local, Destination = "127.0.0.1", DestinationPort = peers.SshPort }];
        connection.HostUserName = Peers.User;
        connection.HostPassword = peers.Password;
        Later(() => Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType)
            .CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null));

        await Peers.WaitPortAsync(local).WaitAsync(TimeSpan.FromSeconds(30));
        using var client = new TcpClient("127.0.0.1", local);
        Assert.StartsWith("SSH-2.0-OpenSSH", await new StreamReader(client.GetStream()).ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30)));
        gtk.Run(() => EmbeddedViewManager.Close(EmbeddedViewManager.Children.Last(c => c.EmbeddedView is EmbeddedNativeSSHTunnelView).EmbeddedView));
    }

    /// <summary>
    /// The Active Directory console opens its tab and, with no directory on its host (nothing listens on the port), shows
    /// the connection's error.
    /// </summary>
    [Fact]
    public void TheDirectoryConsoleOpensItsTabAndShowsTheConnectionError()
    {
        Start();
        var connection = new Connection { ConnectionType = ConnectionType.ActiveDirectoryConsole, Name = "Open console", OpenEmbedded = true };
        connection.ActiveDirectoryConsole.Host = "127.0.0.1";
        connection.ActiveDirectoryConsole.LDAPSCustomPort = Peers.FreePort();
        connection.ActiveDirectoryConsole.UserName = "tester";
        var view = Assert.IsType<EmbeddedActiveDirectoryConsoleView>(Open(connection));

        var error = NextDialog<ActionsMessageDialog>();
        gtk.Run(() => error.Respond(Gtk.ResponseType.Ok));
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }
}
