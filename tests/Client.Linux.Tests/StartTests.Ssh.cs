using Client.Interfaces;
using Client.Managers;
using Client.Tests;
using Client.Views.Embedded;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// An SSH entry opened behind the registration check (OpenConnection stops there: no serial is registered; past it,
    /// it goes on to the entry kind's connector): the terminal view opens in a tab of the main window and logs in to
    /// Debian's sshd (its own account: the macOS program's tests use theirs at the same time); keys typed in the
    /// terminal's host run a command, whose output the terminal's buffer shows; then the tab is closed.
    /// </summary>
    [Fact]
    public async Task AnSshEntryOpensATerminalLoggedInToSshd()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();

        var connection = new Connection { ConnectionType = ConnectionType.SSHShell, Name = "Open SSH", OpenEmbedded = true };
        connection.Terminal.Host = "127.0.0.1";
        connection.Terminal.HostPort = peers.SshPort;
        connection.Terminal.AlwaysAcceptFingerprint = true;
        connection.HostUserName = Peers.User;
        connection.HostPassword = peers.Password;
        OpensTerminalAndRuns<EmbeddedSshTerminalView>(connection, "$", "echo ssh-$((6*7))", "ssh-42");
    }

    /// <summary>
    /// Opens the entry through its kind's connector (past the registration check), waits for the terminal's prompt, types
    /// the command into the terminal's host, waits for its output in the terminal's buffer, then closes the tab.
    /// </summary>
    private void OpensTerminalAndRuns<TView>(Connection connection, string prompt, string command, string output) where TView : EmbeddedXtermView
    {
        var view = gtk.Run(() =>
        {
            Assert.True(RegistrationManager.IsLimitedMode());
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            var result = descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
            return Assert.IsType<TView>(Assert.IsAssignableFrom<IFormConnectionContainer>(Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer).EmbeddedView);
        });
        var container = Field<XtermContainer>(view, "xtermContainer");

        Assert.True(SpinWait.SpinUntil(() => view.Terminal.GetTerminalOutput().Contains(prompt), TimeSpan.FromSeconds(30)), view.Terminal.GetTerminalOutput());
        gtk.Run(() =>
        {
            foreach (char c in command)
            {
                KeyboardManager.SendKey((Gdk.Key)c, true, container);
            }

            KeyboardManager.SendKey(Gdk.Key.Return, true, container);
        });
        Assert.True(SpinWait.SpinUntil(() => view.Terminal.GetTerminalOutput().Contains(output), TimeSpan.FromSeconds(30)), view.Terminal.GetTerminalOutput());

        gtk.Run(() => EmbeddedViewManager.Close(view));
        Assert.DoesNotContain(gtk.Run(() => EmbeddedViewManager.Children), page => page.EmbeddedView == view);
    }
}
