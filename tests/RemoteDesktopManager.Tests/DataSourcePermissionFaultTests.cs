using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

public class DataSourcePermissionFaultTests
{
    [Fact]
    public void EmptyRoleValuesReadBackEmptyForACustomPermission()
    {
        var permission = new DataSourcePermission { Override = SecurityRoleOverride.Custom, RoleValues = string.Empty };

        Assert.Equal(string.Empty, permission.RoleValues);
    }
}
