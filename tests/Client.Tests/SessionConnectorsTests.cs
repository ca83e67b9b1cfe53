using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Tests;

/// <summary>
/// Opening saved entries of the session kinds whose connectors came in last, from the started program, behind
/// OpenConnection's registration check (as OpenEntryTests do), against the peers on 127.0.0.1.
/// </summary>
public class SessionConnectorsTests : IClassFixture<StartedProgram>, IClassFixture<Peers>
{
    private readonly Peers peers;

    public SessionConnectorsTests(StartedProgram program, Peers peers)
    {
        this.peers = peers;
    }

    private static ConnectionResult Open(Connection connection, bool embedded = true)
    {
        connection.Name = "Open " + connection.ConnectionType;
        connection.OpenEmbedded = embedded;
        var dataSource = ConnectionManager.DataSource;
        ConnectionManager.AddConnection(dataSource, connection);
        try
        {
            Assert.True(RegistrationManager.IsLimitedMode());
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            return descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
        }
        finally
        {
            ConnectionManager.DeleteConnection(dataSource, connection, ConnectionDataSourceDestination.Default);
        }
    }

    private static IEmbeddedView View(ConnectionResult result)
    {
        var embedded = Assert.IsType<EmbeddedConnectionResult>(result);
        return Assert.IsAssignableFrom<IFormConnectionContainer>(embedded.EmbeddedContainer).EmbeddedView;
    }

    /// <summary>
    /// A PuTTY entry in SSH mode (no saved session) opens the built-in terminal with its PuTTY settings; a PuTTY entry
    /// has no "always accept" of host keys, so the view asks whether to trust sshd's key, and the user resumes (without
    /// the answer, the sheet's cancel ends the login).
    /// </summary>
    [Fact]
    public async Task APuttySshEntryLogsInToSshd()
    {
        var connection = new Connection { ConnectionType = ConnectionType.Putty };
        connection.Putty.UseSession = false;
        connection.Putty.ProtocolType = PuttyProtocolType.Ssh;
        connection.Putty.Host = "127.0.0.1";
        connection.Putty.Port = peers.SshPort;
        connection.Putty.LoginName = Peers.User;
        connection.Putty.Password = peers.Password;

        var observer = Foundation.NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController { ContentController: ServerMismatchViewController } dialog)
            {
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            var view = Assert.IsType<EmbeddedSshTerminalViewController>(View(Open(connection)));
            var terminal = Assert.IsType<SshTerminal>(view.Terminal);
            string text = string.Empty;
            for (int i = 0; i < 150 && !text.Contains("putty-42"); i++)
            {
                await Task.Delay(100);
                if (i == 10)
                {
                    terminal.Send("echo putty-$((6*7))\n");
                }

                text = terminal.GetTerminalOutput();
            }

            Assert.True(text.Contains("putty-42"), text);
            view.Close();
        }
        finally
        {
            Foundation.NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    /// <summary>
    /// An iTerm entry opens the iTerm terminal view in a tab and connects its native session (038's binding): the
    /// iTerm library isn't here, so the session reports no state and the view waits, processing.
    /// </summary>
    [Fact]
    public void AnITermEntryConnectsItsNativeSession()
    {
        var view = Assert.IsType<EmbeddediTermViewController>(View(Open(new Connection { ConnectionType = ConnectionType.ITerm })));
        Assert.True(view.EmbeddedContainer.IsProcessing);
        view.Close();
    }

    /// <summary>A Spiceworks entry opens its web view on the page its mode names under the entry's host.</summary>
    [Fact]
    public void ASpiceworksEntryLoadsItsModesPage()
    {
        var connection = new Connection { ConnectionType = ConnectionType.Spiceworks };
        connection.Spiceworks.Host = "http://127.0.0.1:9";
        connection.Spiceworks.Mode = SpiceworksMode.user;

        var view = Assert.IsType<EmbeddedSpiceworksViewController>(View(Open(connection, false)));
        Assert.Equal("http://127.0.0.1:9/users", StartedProgram.OnMain(() => view.WebBrowser?.MainFrameUrl));
        view.Close();
    }

    /// <summary>A LogMeIn entry opened embedded opens its web view on the entry's LogMeIn address.</summary>
    [Fact]
    public void ALogMeInEntryLoadsItsAddress()
    {
        var connection = new Connection { ConnectionType = ConnectionType.LogMeIn };
        connection.LogMeIn.Url = "http://127.0.0.1:9/logmein";

        var view = Assert.IsType<EmbeddedLogMeInViewController>(View(Open(connection)));
        Assert.Equal("http://127.0.0.1:9/logmein", StartedProgram.OnMain(() => view.WebBrowser?.MainFrameUrl));
        view.Close();
    }
}
