using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Hub.Interoperability.Common;

namespace RemoteDesktopManager.Tests;

/// <summary>Entry pieces that lost a value or broke on reading one back.</summary>
public class ConnectionPieceFaultTests
{
    [Fact]
    public void ACustomPermissionWhoseRolesWereClearedReadsBackAsNoRoles()
    {
        var permission = new ConnectionPermission { Override = SecurityRoleOverride.Custom, RoleValues = "" };

        Assert.Equal(string.Empty, permission.RoleValues);
    }

    [Fact]
    public void AClonedPlayListKeepsItsMacroExecutionMode()
    {
        var playList = new ConnectionPlayList { Name = "morning", MacroExecutionMode = MacroExecutionMode.Local };

        var clone = (ConnectionPlayList)playList.Clone();

        Assert.Equal(MacroExecutionMode.Local, clone.MacroExecutionMode);
    }

    [Fact]
    public void ANewPortSetThroughTheITermDescriptorIsKept()
    {
        var connection = new Connection { Url = "srv.local:22" };

        new ITermConnectionTypeDescriptor().SetHostPort(connection, 2222);

        Assert.Equal("srv.local:2222", connection.Url);
    }

    [Fact]
    public void ANewPortSetThroughTheIntelAMTDescriptorIsKeptApartFromTheHost()
    {
        var connection = new Connection();
        connection.Intel.Host = "amt.local";
        var descriptor = new IntelAMTConnectionTypeDescriptor();

        descriptor.SetHostPort(connection, 16993);

        Assert.Equal((16993, "amt.local", "amt.local:16993"), (descriptor.GetHostPort(connection), connection.Intel.Host, descriptor.GetHostWithPort(connection)));
    }

    [Fact]
    public void VideoAdaptersWithTheSameDriversAreOneInASet()
    {
        var first = new RemoteVideo { Name = "GPU", InstalledDisplayDrivers = ["a.dll", "b.dll"] };
        var second = new RemoteVideo { Name = "GPU", InstalledDisplayDrivers = ["a.dll", "b.dll"] };

        Assert.Single(new HashSet<RemoteVideo> { first, second });
    }
}
