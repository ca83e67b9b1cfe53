using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Tests;

/// <summary>
/// The synchronizer connector the macOS program shares with the Linux one, from the started program: its connector
/// factory finds ConnectionSyncConnector for a synchronizer entry.
/// </summary>
public class SynchronizerConnectorTests : IClassFixture<StartedProgram>
{
    /// <summary>
    /// A KeePass XML synchronizer run twice over the same export: the second run finds the entry the first added (by
    /// the export's item ID) and adds no copy.
    /// </summary>
    [Fact]
    public void AKeePassSynchronizerRunTwiceAddsTheExportsEntryOnce()
    {
        string file = Path.Combine(Directory.CreateTempSubdirectory("keepass").FullName, "export.xml");
        File.WriteAllText(file, "<KeePassFile><Root><Group><Name>Servers</Name><Entry><UUID>e2</UUID><String><Key>Title</Key>"
            + "<Value>Synced twice</Value></String><String><Key>UserName</Key><Value>mailuser</Value></String></Entry></Group></Root></KeePassFile>");
        var sync = new Connection { ConnectionType = ConnectionType.Sync, Name = "KeePass sync", RepositoryID = EngineCurrencyManager.DataSourceEngine.RepositoryID };
        sync.Sync.SyncType = SyncConnectionType.KeePassXML;
        sync.Sync.FileName = file;
        sync.Sync.KeePassEntryType = XmlTransferType.Website;
        var connector = Kernel.ConnectionTypeService.FindConnector(sync.ConnectionType, sync.ConnectionSubType).CreateConnector(sync, OpenConnectionMode.Default);
        Assert.IsType<ConnectionSyncConnector>(connector);

        Connection[] Synced() => EngineCurrencyManager.DataSourceEngine.ConnectionWithSubConnections.Where(c => c.CreationSource == sync.IDString).ToArray();
        Assert.Null(StartedProgram.OnMain(() => connector.Connect(sync, OpenConnectionMode.Default, null)));
        Assert.Equal("Synced twice", Assert.Single(Synced()).Name);
        Assert.Null(StartedProgram.OnMain(() => connector.Connect(sync, OpenConnectionMode.Default, null)));
        Assert.Equal("mailuser", Assert.Single(Synced()).Web.UserName);
    }
}
