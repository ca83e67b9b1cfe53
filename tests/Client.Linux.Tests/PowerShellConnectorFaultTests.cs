using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client.Linux.Tests;

public partial class StartTests
{
    string BuildPowerShellCommand(Connection connection, out string arguments)
    {
        var builder = new ProcessArgumentBuilder();
        var command = gtk.Run(() => new PowerShellConnector(EngineCurrencyManager.CurrentUIEngine).BuildCommand(connection, builder, out _, out _, out _));
        arguments = builder.ToString();
        return command.ToString();
    }

    /// <summary>
    /// A remote console entry that keeps script text but isn't marked as an embedded script still creates the session it
    /// enters, instead of entering an undefined $rdm_pssession.
    /// </summary>
    [Fact]
    public void ARemoteConsoleWithAnUnusedEmbeddedScriptCreatesItsSession()
    {
        Start();
        var connection = new Connection { ConnectionType = ConnectionType.PowerShellRemoteConsole, Name = "Remote console" };
        connection.PowerShell.RemoteConsoleConnectionMode = PowerShellRemoteConsoleConnectionMode.Remote;
        connection.PowerShell.Host = "server1";
        connection.PowerShell.EmbeddedScript = "Get-Date";

        var command = BuildPowerShellCommand(connection, out _);

        Assert.Contains("$rdm_pssession = New-PSSession -ComputerName server1", command);
        Assert.Contains("Enter-PSSession -Session $rdm_pssession;", command);
    }

    /// <summary>
    /// An SSH remote console with a password points ssh's askpass at the pipe's socket in the temp directory .NET
    /// creates it in (TMPDIR), not at a fixed /tmp.
    /// </summary>
    [Fact]
    public void AnSshRemoteConsolesAskpassPipeIsInTheTempDirectory()
    {
        Start();
        var connection = new Connection { ConnectionType = ConnectionType.PowerShellRemoteConsole, Name = "SSH console" };
        connection.PowerShell.RemoteConsoleConnectionMode = PowerShellRemoteConsoleConnectionMode.SSH;
        connection.PowerShell.Host = "server1";
        connection.PowerShell.UserName = "user1";
        connection.PowerShell.Password = "secret";
        var tempDirectory = Directory.CreateTempSubdirectory().FullName + "/";
        var previous = Environment.GetEnvironmentVariable("TMPDIR");
        Environment.SetEnvironmentVariable("TMPDIR", tempDirectory);
        try
        {
            var command = BuildPowerShellCommand(connection, out _);

            Assert.Contains($"$Env:SSH_ASKPASS_NAMED_PIPE=\"{tempDirectory}CoreFxPipe_ssh-askpass-", command);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TMPDIR", previous);
            Directory.Delete(tempDirectory);
        }
    }

    /// <summary>
    /// A PowerShell entry in Runspace mode with no command, script or module loading builds an empty command and no
    /// -Command argument (pwsh then starts as an interactive shell), instead of throwing.
    /// </summary>
    [Fact]
    public void ARunspaceEntryWithNoCommandStartsAnInteractiveShell()
    {
        Start();
        var connection = new Connection { ConnectionType = ConnectionType.PowerShell, Name = "Interactive" };
        connection.PowerShell.ExecutionMode = PowerShellExecutionMode.Runspace;

        var command = BuildPowerShellCommand(connection, out var arguments);

        Assert.Equal(string.Empty, command.Trim());
        Assert.DoesNotContain("-Command", arguments);
    }
}
