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
}
