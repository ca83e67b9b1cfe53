using Daldevel.RemoteDesktopManager.Business.WaykDen;

namespace RemoteDesktopManager.Tests;

public class WaykDenMachineTests
{
    [Fact]
    public void TheSameMachineReportedTwiceIsOneKey()
    {
        var id = Guid.NewGuid();
        var seen = new DateTime(2024, 6, 1, 12, 0, 0, DateTimeKind.Utc);
        var first = new Machine(id, "web01", "Web 01", "Wayk Bastion/3.1 (Windows; 10.0)", "den", Guid.Empty, true, seen);
        var again = new Machine(id, "web01", "Web 01", "Wayk Bastion/3.1 (Windows; 10.0)", "den", Guid.Empty, false, seen);

        Assert.Single(new HashSet<Machine> { first, again });
    }
}
