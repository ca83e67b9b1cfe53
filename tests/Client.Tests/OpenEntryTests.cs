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
    /// A serial entry opens its terminal on the entry's line: a pseudo-terminal whose other end (python3) answers in capitals.
    /// </summary>
    [Fact]
    public async Task ASerialEntryTalksOverItsLine()
    {
        using var peer = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("python3", "-u -c \"import pty,os,tty\nm,s=pty.openpty();tty.setraw(s);print(os.ttyname(s))\nwhile 1: os.write(m,os.read(m,99).upper())\"") { RedirectStandardOutput = true })!;
        try
        {
            var connection = new Connection { ConnectionType = ConnectionType.NativeSerial };
            connection.Terminal.SerialLine = await peer.StandardOutput.ReadLineAsync();

            var view = Assert.IsType<EmbeddedNativeSerialViewController>(Open(connection));
            var terminal = Assert.IsType<SerialTerminal>(view.Terminal);
            await Task.Delay(500);
            terminal.Send("serial-ok");
            string output = await OutputAsync(terminal, "SERIAL-OK");
            Assert.True(output.Contains("SERIAL-OK"), output);
            view.Close();
        }
        finally
        {
            peer.Kill();
        }
    }

    /// <summary>A folder the peers' account reads, holding the file the views list.</summary>
    private string Folder(string name)
    {
        string folder = Path.Combine(peers.Dir, name);
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "listed.txt"), "listed");
        Peers.Run("chmod", "-R 755 " + folder);
        return folder;
    }

    /// <summary>
    /// Waits for the file view to list its folder: the view connects, lists the folder as its tree's root and lists the
    /// root's children (the folder's file) into it; hands back the root's path and its children's names.
    /// </summary>
    private static async Task<(string Path, string[] Names)> ListedAsync(IEmbeddedView embedded)
    {
        var view = Assert.IsType<EmbeddedFtpNativeViewController>(embedded);
        var rootField = typeof(EmbeddedFtpNativeViewController).GetField("_rootNode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!;
        string[] names = [];
        for (int i = 0; i < 150 && !names.Contains("listed.txt"); i++)
        {
            await Task.Delay(100);
            var root = (FtpNode)rootField.GetValue(view);
            names = root == null ? [] : Enumerable.Range(0, (int)root.Children.Count).Select(n => root.Children.GetItem<FtpNode>((nuint)n).Name).ToArray();
        }

        string path = ((FtpNode)rootField.GetValue(view))?.Path;
        view.Close();
        return (path, names);
    }

    /// <summary>
    /// A file explorer entry shows its local folder: the grid's content (the current folder's children) lists its file.
    /// </summary>
    [Fact]
    public void AFileExplorerEntryListsItsFolder()
    {
        string folder = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "explorer-" + Guid.NewGuid())).FullName;
        File.WriteAllText(Path.Combine(folder, "listed.txt"), "listed");
        var connection = new Connection { ConnectionType = ConnectionType.FileExplorer };
        connection.FileExplorer.Folder = folder;

        var view = Assert.IsType<EmbeddedFileExplorerViewController>(Open(connection));
        var listed = (Foundation.NSArray)view.ValueForKeyPath(new Foundation.NSString("currentNode.children"));
        Assert.Contains(Path.Combine(folder, "listed.txt"), listed.OfType<Client.PathNode>().Select(n => n.Path));
        view.Close();
        Directory.Delete(folder, true);
    }

    [Fact]
    public async Task AnFtpEntryListsItsFolderFromVsftpd()
    {
        string folder = Folder("ftp");
        var connection = new Connection { ConnectionType = ConnectionType.FtpNative };
        connection.Ftp.Host = "127.0.0.1";
        connection.Ftp.Port = peers.FtpPort;
        connection.Ftp.UserName = Peers.User;
        connection.Ftp.Password = peers.Password;
        connection.Ftp.Directory = folder;

        var (path, names) = await ListedAsync(Open(connection));
        Assert.Contains("listed.txt", names);
        Assert.Equal(folder, path);
    }

    [Fact]
    public async Task AnSftpEntryListsItsFolderFromSshd()
    {
        string folder = Folder("sftp");
        var connection = new Connection { ConnectionType = ConnectionType.Sftp };
        connection.Ftp.Host = "127.0.0.1";
        connection.Ftp.Port = peers.SshPort;
        connection.Ftp.UserName = Peers.User;
        connection.Ftp.Password = peers.Password;
        connection.Ftp.Directory = folder;

        var (path, names) = await TrustingSshdAsync(() => ListedAsync(Open(connection)));
        Assert.Contains("listed.txt", names);
        Assert.Equal(folder, path);
    }

    /// <summary>Runs work while the user resumes at the view's question whether to trust sshd's key (unknown here).</summary>
    private static async Task<T> TrustingSshdAsync<T>(Func<Task<T>> work)
    {
        var observer = Foundation.NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController { ContentController: ServerMismatchViewController } dialog)
            {
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            return await work();
        }
        finally
        {
            Foundation.NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    /// <summary>The WebDAV entry's folder is under the server's root (lighttpd's WebDAV over the peers' folder).</summary>
    [Fact]
    public async Task AWebDavEntryListsItsFolderFromLighttpd()
    {
        Folder("webdav");
        var connection = new Connection { ConnectionType = ConnectionType.WebDav };
        connection.WebDav.Host = "127.0.0.1";
        connection.WebDav.Port = peers.WebDavPort;
        connection.WebDav.UserName = Peers.User;
        connection.WebDav.Password = peers.Password;
        connection.WebDav.Directory = "webdav";

        var (path, names) = await ListedAsync(Open(connection));
        Assert.Contains("listed.txt", names);
        Assert.Equal("/webdav", path);
    }

    /// <summary>
    /// TFTP lists nothing: its view reads the file named in its remote file field into the chosen local folder when the
    /// Download button is pressed (tftpd serves the peers' folder).
    /// </summary>
    [Fact]
    public async Task ATftpEntryDownloadsAFileFromTftpd()
    {
        Folder("tftp");
        string local = Directory.CreateTempSubdirectory("tftp-").FullName;
        var connection = new Connection { ConnectionType = ConnectionType.NativeTftp };
        connection.Ftp.Host = "127.0.0.1";
        connection.Ftp.Port = peers.TftpPort;

        var view = Assert.IsType<EmbeddedNativeTftpViewController>(Open(connection));
        StartedProgram.OnMain(() =>
        {
            view.SetValueForKey(new Foundation.NSString("tftp/listed.txt"), new Foundation.NSString("remoteFile"));
            view.SetValueForKey(new Foundation.NSString(local), new Foundation.NSString("localFolder"));
            view.PerformSelector(new ObjCRuntime.Selector("butDownloadClick:"), null, 0);
        });
        string file = Path.Combine(local, "listed.txt");
        string read = null;
        for (int i = 0; i < 150 && read != "listed"; i++)
        {
            await Task.Delay(100);
            try { read = File.ReadAllText(file); } catch (IOException) { } // not there yet, or still written
        }

        Assert.Equal("listed", read);
        view.Close();
    }

    /// <summary>An SSH port forwarding entry on sshd, with its one forward (an SSH tunnel entry keeps the same settings).</summary>
    private Connection PortForwardEntry(PortForward forward)
    {
        var connection = new Connection { ConnectionType = ConnectionType.PortForward };
        connection.Terminal.Host = "127.0.0.1";
        connection.Terminal.HostPort = peers.SshPort;
        connection.HostUserName = Peers.User;
        connection.HostPassword = peers.Password;
        connection.Terminal.PortForwards = [forward];
        return connection;
    }

    /// <summary>The file lighttpd serves at path, fetched through the local port once that port forwards.</summary>
    private static async Task<string> FetchAsync(int port, string path)
    {
        using var http = new HttpClient();
        for (int i = 0; i < 150; i++)
        {
            try { return await http.GetStringAsync($"http://127.0.0.1:{port}/{path}"); } catch (HttpRequestException) { await Task.Delay(100); } // not forwarded yet
        }

        return null;
    }

    /// <summary>
    /// An SSH port forwarding entry: its view logs in to sshd and forwards a local port to lighttpd, which answers through it.
    /// </summary>
    [Fact]
    public async Task APortForwardEntryForwardsALocalPortThroughSshd()
    {
        Folder("forward");
        int port = Peers.FreePort();
        var (view, text) = await TrustingSshdAsync(async () =>
        {
            var view = Assert.IsType<EmbeddedPortForwardViewController>(Open(PortForwardEntry(new PortForward("127.0.0.1", port, "127.0.0.1", peers.WebDavPort, PortForwardMode.Local))));
            return (view, await FetchAsync(port, "forward/listed.txt"));
        });
        Assert.Equal("listed", text);
        view.Close();
    }

    /// <summary>An SSH tunnel entry: its terminal view logs in to sshd and opens the entry's forward to lighttpd.</summary>
    [Fact]
    public async Task AnSshTunnelEntryForwardsALocalPortThroughSshd()
    {
        Folder("tunnel");
        int port = Peers.FreePort();
        var connection = PortForwardEntry(new PortForward("127.0.0.1", port, "127.0.0.1", peers.WebDavPort, PortForwardMode.Local));
        connection.ConnectionType = ConnectionType.SSHTunnel;
        var (view, text) = await TrustingSshdAsync(async () =>
        {
            var view = Assert.IsType<EmbeddedSshTerminalTunnelViewController>(Open(connection));
            return (view, await FetchAsync(port, "tunnel/listed.txt"));
        });
        Assert.Equal("listed", text);
        view.Close();
    }

    /// <summary>
    /// A proxy tunnel entry through a SOCKS5 proxy (a port forwarding entry's dynamic forward, sshd's SOCKS proxy): the
    /// tunnel's local port reaches lighttpd through it.
    /// </summary>
    [Fact]
    public async Task AProxyTunnelEntryReachesItsHostThroughASocksProxy()
    {
        Folder("proxied");
        int socks = Peers.FreePort(), local = Peers.FreePort();
        var connection = new Connection { ConnectionType = ConnectionType.ProxyTunnel };
        connection.ProxyTunnel.ProxyType = ProxyTunnelType.Socks5;
        connection.ProxyTunnel.ProxyHost = "127.0.0.1";
        connection.ProxyTunnel.ProxyPort = socks;
        connection.ProxyTunnel.LocalHost = "127.0.0.1";
        connection.ProxyTunnel.LocalPort = local;
        connection.ProxyTunnel.Host = "127.0.0.1";
        connection.ProxyTunnel.Port = peers.WebDavPort;

        var (proxy, tunnel, text) = await TrustingSshdAsync(async () =>
        {
            var proxy = Open(PortForwardEntry(new PortForward("127.0.0.1", socks, null, 0, PortForwardMode.Dynamic)));
            await Peers.WaitPortAsync(socks);
            var tunnel = Assert.IsType<EmbeddedProxyTunnelViewController>(Open(connection));
            return (proxy, tunnel, await FetchAsync(local, "proxied/listed.txt"));
        });
        Assert.Equal("listed", text);
        tunnel.Close();
        proxy.Close();
    }

    /// <summary>A host entry set to open through a template that isn't there: its connector tells so and opens nothing.</summary>
    [Fact]
    public void AHostEntryWhoseTemplateIsMissingOpensNothing()
    {
        var connection = new Connection { ConnectionType = ConnectionType.Host, Name = "Open Host" };
        connection.HostDetails.DoubleClickAction = DoubleClickActions.OpenUsingTemplate;
        connection.HostDetails.TemplateIDList = [Guid.NewGuid()];

        var connector = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType).CreateConnector(connection, OpenConnectionMode.Default);
        Assert.IsType<Daldevel.RemoteDesktopManager.Business.Connectors.HostConnector>(connector);
        Assert.Null(connector.Connect(connection, OpenConnectionMode.Default, null));
    }

    /// <summary>
    /// An SFTP entry whose host is empty: the connection fails, and the file view writes the disconnection's reason in
    /// its log (a failure, which its error message follows).
    /// </summary>
    [Fact]
    public async Task AnEntryWithAnEmptyHostShowsTheConnectionError()
    {
        var connection = new Connection { ConnectionType = ConnectionType.Sftp };
        connection.Ftp.Host = "";
        connection.Ftp.CommandReplyLogEnabled = true;

        var view = Assert.IsType<EmbeddedFtpNativeViewController>(Open(connection));
        var logs = typeof(EmbeddedFtpNativeViewController).GetProperty("txtLogs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!;
        string log = string.Empty;
        for (int i = 0; i < 150 && !log.Contains("Disconnected"); i++)
        {
            await Task.Delay(100);
            log = StartedProgram.OnMain(() => ((AppKit.NSTextView)logs.GetValue(view)).String);
        }

        Assert.Contains("No host provided", log);
        Assert.Contains($"Disconnected {(int)CompletionCode.FAIL}: ", log);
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
