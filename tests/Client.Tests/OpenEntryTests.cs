using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Tests;

/// <summary>
/// Opening a saved entry from the started program. The Open menu item's action (ActionManager.OpenConnections) stops at
/// ConnectionManager.OpenConnection's registration check, which stays in force (no serial is registered), so the tests
/// begin behind it, where OpenConnection goes on: the entry kind's registered connector, which opens its embedded view
/// in a tab of the main window and starts the library session against a peer on 127.0.0.1.
/// </summary>
public class OpenEntryTests : IClassFixture<StartedProgram>, IClassFixture<Peers>
{
    private readonly Peers peers;

    public OpenEntryTests(StartedProgram program, Peers peers)
    {
        this.peers = peers;
    }

    /// <summary>
    /// Saves the entry to the local data source, opens it through its kind's connector as OpenConnection does past the
    /// registration check and hands back its embedded view; the entry is deleted again, so the data source is left as it was.
    /// </summary>
    private static IEmbeddedView Open(Connection connection)
    {
        connection.Name = "Open " + connection.ConnectionType;
        connection.OpenEmbedded = true;
        var dataSource = ConnectionManager.DataSource;
        ConnectionManager.AddConnection(dataSource, connection);
        try
        {
            Assert.True(RegistrationManager.IsLimitedMode());
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            var result = descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
            var embedded = Assert.IsType<EmbeddedConnectionResult>(result);
            return Assert.IsAssignableFrom<IFormConnectionContainer>(embedded.EmbeddedContainer).EmbeddedView;
        }
        finally
        {
            ConnectionManager.DeleteConnection(dataSource, connection, ConnectionDataSourceDestination.Default);
        }
    }

    private static async Task<string> OutputAsync(Xterm terminal, string expected)
    {
        string text = string.Empty;
        for (int i = 0; i < 150 && !text.Contains(expected); i++)
        {
            await Task.Delay(100);
            text = terminal.GetTerminalOutput();
        }

        return text;
    }

    [Fact]
    public async Task AnSshEntryOpensATerminalLoggedInToSshd()
    {
        var connection = new Connection { ConnectionType = ConnectionType.SSHShell };
        connection.Terminal.Host = "127.0.0.1";
        connection.Terminal.HostPort = peers.SshPort;
        connection.Terminal.AlwaysAcceptFingerprint = true;
        connection.HostUserName = Peers.User;
        connection.HostPassword = peers.Password;

        var view = Assert.IsType<EmbeddedSshTerminalViewController>(Open(connection));
        var terminal = Assert.IsType<SshTerminal>(view.Terminal);
        await OutputAsync(terminal, "$");
        terminal.Send("echo opened-$((6*7))\n");
        string output = await OutputAsync(terminal, "opened-42");
        Assert.True(output.Contains("opened-42"), output);
        view.Close();
    }

    [Fact]
    public async Task ATelnetEntryOpensATerminalLoggedInToTelnetd()
    {
        var connection = new Connection { ConnectionType = ConnectionType.Telnet };
        connection.Terminal.Host = "127.0.0.1";
        connection.Terminal.HostPort = peers.TelnetPort;
        connection.Terminal.ExpectedUserPrompt = "login: ";
        connection.Terminal.ExpectedPasswordPrompt = "Password: ";
        connection.HostUserName = Peers.User;
        connection.Terminal.Password = peers.Password;

        var view = Assert.IsType<EmbeddedTelnetTerminalViewController>(Open(connection));
        var terminal = Assert.IsType<TelnetTerminal>(view.Terminal);
        await OutputAsync(terminal, "shell$");
        terminal.Send("echo opened-$((6*7))\n");
        string output = await OutputAsync(terminal, "opened-42");
        Assert.True(output.Contains("opened-42"), output);
        view.Close();
    }

    /// <summary>
    /// An FTP entry opens the file view on its folder on vsftpd: the view connects, lists the folder as its tree's root
    /// and lists the root's children (the folder's file) into it.
    /// </summary>
    [Fact]
    public async Task AnFtpEntryListsItsFolderFromVsftpd()
    {
        string folder = Path.Combine(peers.Dir, "ftp");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "listed.txt"), "listed");
        Peers.Run("chmod", "-R 755 " + folder);
        var connection = new Connection { ConnectionType = ConnectionType.FtpNative };
        connection.Ftp.Host = "127.0.0.1";
        connection.Ftp.Port = peers.FtpPort;
        connection.Ftp.UserName = Peers.User;
        connection.Ftp.Password = peers.Password;
        connection.Ftp.Directory = folder;

        var view = Assert.IsType<EmbeddedFtpNativeViewController>(Open(connection));
        var rootField = typeof(EmbeddedFtpNativeViewController).GetField("_rootNode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!;
        string[] names = [];
        for (int i = 0; i < 150 && !names.Contains("listed.txt"); i++)
        {
            await Task.Delay(100);
            var root = (FtpNode)rootField.GetValue(view);
            names = root == null ? [] : Enumerable.Range(0, (int)root.Children.Count).Select(n => root.Children.GetItem<FtpNode>((nuint)n).Name).ToArray();
        }

        Assert.Contains("listed.txt", names);
        Assert.Equal(folder, ((FtpNode)rootField.GetValue(view)).Path);
        view.Close();
    }

    /// <summary>
    /// A wrong password: sshd refuses it, the terminal asks again through the view's password prompt (the sheet is
    /// dismissed here), and the session ends with the reason the view reports as its disconnection error (neither a
    /// clean end nor a closed connection, which it doesn't report).
    /// </summary>
    [Fact]
    public async Task AnSshEntryWithAWrongPasswordEndsWithTheErrorTheViewShows()
    {
        var connection = new Connection { ConnectionType = ConnectionType.SSHShell };
        connection.Terminal.Host = "127.0.0.1";
        connection.Terminal.HostPort = peers.SshPort;
        connection.Terminal.AlwaysAcceptFingerprint = true;
        connection.HostUserName = Peers.User;
        connection.HostPassword = "wrong-" + peers.Password;

        var view = Assert.IsType<EmbeddedSshTerminalViewController>(Open(connection));
        var terminal = Assert.IsType<SshTerminal>(view.Terminal);
        for (int i = 0; i < 150 && terminal.DisconnectionReason == CompletionCode.SUCCESS; i++)
        {
            await Task.Delay(100);
        }

        Assert.NotEqual(CompletionCode.SUCCESS, terminal.DisconnectionReason);
        Assert.NotEqual(CompletionCode.ERROR_CONNECTION_CLOSED, terminal.DisconnectionReason);
        Assert.False(string.IsNullOrEmpty(DaldevelProtocolsHelper.StringFromError(terminal.DisconnectionReason)));
        view.Close();
    }
}
