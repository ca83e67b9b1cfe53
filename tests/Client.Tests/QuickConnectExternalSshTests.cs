using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;
using Foundation;

namespace Client.Tests;

/// <summary>
/// Quick Connect to an SSH host with the options of a new application folder ("open embedded" off): the dialog asks
/// for a new tab, and the SSH entry's outside connector hands the ssh command to the terminal application through
/// AppleScript (the stand-in records the scripts it is given). The registration check stays in force, so the test goes
/// on behind it, through the entry kind's connector, as the other open tests do.
/// </summary>
public class QuickConnectExternalSshTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void QuickConnectWithOpenEmbeddedOffHandsTheSshCommandToTheTerminalApplication()
    {
        Assert.False(((Daldevel.RemoteDesktopManager.Business.Options.Option)Kernel.OptionService.Options).DefaultOpenEmbedded);
        var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.SSHShell, true);
        // The entry kind offers the outside mode that this connector serves.
        Assert.True(Kernel.ConnectionTypeService.SupportExternal(connection));
        var mode = OpenConnectionMode.NewTab;
        Assert.False(StartedProgram.OnMain(() => Kernel.QuickConnectService.QuickConnect(new QuickConnectParameter
        {
            Connection = connection,
            HostName = "127.0.0.1:2265",
            UserName = "alice",
            Password = "secret".ToSecureString(),
            ConnectionMode = mode,
        })));

        var executed = NSAppleScript.Executed.Length;
        Assert.True(RegistrationManager.IsLimitedMode());
        StartedProgram.OnMain(() => Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType).CreateConnector(connection, mode).Connect(connection, mode, null));

        Assert.Contains(NSAppleScript.Executed.Skip(executed), script => script.Contains("write text \"ssh alice@127.0.0.1 -p 2265 \""));
    }
}
