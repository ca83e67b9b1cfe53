using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

public class ActiveDirectorySyncTests
{
    [Fact]
    public void AComputerDeletedInTheDirectoryIsMatchedOnlyByAnEntryUnderTheDestinationFolder()
    {
        var sync = new Connection { ConnectionType = ConnectionType.DataSource };
        sync.Sync.DuplicateCheck = ActiveDirectoryDuplicateCheck.GroupSession;
        sync.Sync.DestinationGroup = @"AD";
        var deleted = new Connection { ConnectionType = ConnectionType.RDPConfigured, Url = "pc1.corp", Group = @"AD\Old" };
        var outside = new Connection { ConnectionType = ConnectionType.RDPConfigured, Url = "PC1.corp", Group = @"Other" };
        var inside = new Connection { ConnectionType = ConnectionType.RDPConfigured, Url = "PC1.corp", Group = @"AD\Servers" };

        var found = ActiveDirectorySyncDescriptor.FindDeletedConnectionToAdd((null, deleted), [(null, outside), (null, inside)], sync, []);
        var none = ActiveDirectorySyncDescriptor.FindDeletedConnectionToAdd((null, deleted), [(null, outside)], sync, []);

        Assert.Same(inside, found.Item2);
        Assert.Null(none.Item2);
    }
}
