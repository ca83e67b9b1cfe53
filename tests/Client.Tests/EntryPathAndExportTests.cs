using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using ConnectionTypeService = Daldevel.RemoteDesktopManager.Mac.ConnectionTypeService;
using GroupConnectionService = Daldevel.RemoteDesktopManager.Mac.GroupConnectionService;
using ImportExportService = Daldevel.RemoteDesktopManager.Mac.ImportExportService;

namespace Client.Tests;

/// <summary>
/// Folder paths and exports, through Kernel's services registered as 024's ServiceInitializer does.
/// </summary>
public class EntryPathAndExportTests
{
    public EntryPathAndExportTests()
    {
        ServiceContainer.Register(typeof(INameIDService), new NameIDService());
        ServiceContainer.Register(typeof(IConnectionTypeService), new ConnectionTypeService());
        ServiceContainer.Register(typeof(IGroupConnectionService), new GroupConnectionService());
        ServiceContainer.Register(typeof(IImportExportService), new ImportExportService());
    }

    [Fact]
    public void APathLosesItsEmptyFoldersAndCopiedEntriesKeepTheirPathFromTheCopiedFolder()
    {
        var folder = new Connection { Name = "Lyon", ConnectionType = ConnectionType.Group, Group = @"\Sites\\Lyon\" };
        folder.GroupDetails.GroupType = GroupConnectionType.Site;
        var server = new Connection { Name = "server", Group = @"Sites\Lyon\Rack;Other" };

        GroupConnectionTypeManager.NormalizeGroup(folder);
        GroupConnectionTypeManager.TrimGroupsFromSelection(new[] { folder, server }, new[] { folder });

        Assert.Equal("Lyon", folder.Group);
        Assert.Equal(@"Lyon\Rack", server.Group);
    }

    [Fact]
    public void AnExportWithoutCredentialsLeavesOutCredentialEntriesAndHostPasswords()
    {
        var server = new Connection { Name = "server", ConnectionType = ConnectionType.RDPConfigured };
        server.HostPassword = "secret";
        var credential = new Connection { Name = "vault account", ConnectionType = ConnectionType.Credential };
        var file = Path.GetTempFileName();
        try
        {
            Kernel.ImportExportService.ExportToRDMFile(file, new[] { server, credential }, new ConnectionExportSettings { IncludeCredentials = false });
            var exported = Kernel.ImportExportService.ReadConnectionsFromRDMFile(file);

            Assert.Equal("server", Assert.Single(exported).Name);
            Assert.True(string.IsNullOrEmpty(exported[0].HostPassword));
            Assert.Equal("secret", server.HostPassword);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
