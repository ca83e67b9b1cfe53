using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Tests;

public class ConnectionStatusManagerTests
{
    [Fact]
    public void AnEntryWithoutStatusGetsNoSmallImageWhenTheDefaultIsEmpty()
    {
        Assert.Null(ConnectionStatusManager.GetConnectionStatusSmallImage(new Connection { Status = null }, defaultEmpty: true));
    }
}
