using Client.Tests;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A Telnet entry opened behind the registration check: its terminal view opens in a tab, logs in to telnetd at its
    /// login and password prompts, and a command typed in the terminal's host shows its output in the terminal's buffer.
    /// </summary>
    [Fact]
    public async Task ATelnetEntryOpensATerminalLoggedInToTelnetd()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();

        var connection = new Connection { ConnectionType = ConnectionType.Telnet, Name = "Open Telnet", OpenEmbedded = true };
        connection.Terminal.Host = "127.0.0.1";
        connection.Terminal.HostPort = peers.TelnetPort;
        connection.Terminal.ExpectedUserPrompt = "login: ";
        connection.Terminal.ExpectedPasswordPrompt = "Password: ";
        connection.HostUserName = Peers.User;
        connection.Terminal.Password = peers.Password;
        OpensTerminalAndRuns<EmbeddedTelnetTerminalView>(connection, "shell$", "echo telnet-$((6*7))", "telnet-42");
    }
}
