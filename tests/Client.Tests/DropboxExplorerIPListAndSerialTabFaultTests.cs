using AppKit;
using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Tests;

/// <summary>
/// The Dropbox explorer's context menus, the IP list entry's page under a filter and the data source's serial tab,
/// each on plain input.
/// </summary>
public class DropboxExplorerIPListAndSerialTabFaultTests : IClassFixture<StartedProgram>
{
    const System.Reflection.BindingFlags Members = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

    class Observer : NSObject
    {
        public readonly List<string> Keys = new();
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) => Keys.Add(keyPath);
    }

    static T Outlet<T>(object owner, string name) => (T)owner.GetType().GetProperty(name, Members)!.GetValue(owner)!;

    /// <summary>The Dropbox explorer opened on a local folder, as its entry opens it (the account can't be reached here).</summary>
    static EmbeddedDropBoxExplorerViewController OpenExplorer()
    {
        var connection = new Connection { ConnectionType = ConnectionType.DropBoxExplorer, Name = "Dropbox menus", OpenEmbedded = false };
        connection.DropBox.UserToken = "token";
        connection.DropBox.LocalPath = Directory.CreateTempSubdirectory().FullName;
        var dataSource = ConnectionManager.DataSource;
        ConnectionManager.AddConnection(dataSource, connection);
        try
        {
            var connector = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType).CreateConnector(connection, OpenConnectionMode.Default);
            var result = Assert.IsType<EmbeddedConnectionResult>(connector.Connect(connection, OpenConnectionMode.Default, null));
            return Assert.IsType<EmbeddedDropBoxExplorerViewController>(Assert.IsAssignableFrom<IFormConnectionContainer>(result.EmbeddedContainer).EmbeddedView);
        }
        finally
        {
            ConnectionManager.DeleteConnection(dataSource, connection, ConnectionDataSourceDestination.Default);
        }
    }

    static NSMenuItem[] OpenMenu(NSOutlineView outline)
    {
        ((NSMenuDelegate)outline.Menu.Delegate).MenuWillOpen(outline.Menu);
        return outline.Menu.Items;
    }

    [Fact]
    public void RefreshOnTheLocalTreeWithNothingSelectedDoesNotThrow()
    {
        var explorer = OpenExplorer();

        StartedProgram.OnMain(() =>
        {
            Outlet<NSTreeController>(explorer, "tcLocalFiles").SelectionIndexPaths = [];
            OpenMenu(Outlet<NSOutlineView>(explorer, "ovLocalFiles")).Single(i => i.Title == UIResources.mnuRefresh).PerformAction();
            explorer.Close();
        });
    }

    [Fact]
    public void LocalFilesCopiedAreOfferedForPasteOnARemoteFolder()
    {
        var explorer = OpenExplorer();
        string file = Path.Combine(explorer.LocalRootNode.Path, "notes.txt");
        File.WriteAllText(file, "notes");

        var titles = StartedProgram.OnMain(() =>
        {
            // The remote tree shows its tree controller's nodes, as the nib binds it; the user right-clicks a folder.
            var remote = Outlet<NSOutlineView>(explorer, "ovRemoteFiles");
            var folders = Outlet<NSTreeController>(explorer, "tcRemoteFiles");
            remote.Bind("content", folders, "arrangedObjects", null);
            var folderType = typeof(EmbeddedDropBoxExplorerViewController).GetNestedType("FtpNode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)!;
            folders.InsertObject((NSObject)Activator.CreateInstance(folderType, "Photos", "/Photos", null, null)!, NSIndexPath.FromIndex(0));
            remote.ClickedRow = 0;
            FileHelper.CopyPaths([file], "com.daldevel.remotedesktopmanager.copy");
            var items = OpenMenu(remote).Select(i => i.Title).ToArray();
            FileHelper.ClearPathsFromPasteboard("com.daldevel.remotedesktopmanager.copy");
            explorer.Close();
            return items;
        });

        Assert.Contains(UIResources.mnuPaste, titles);
    }

    [Fact]
    public void OkUnderAFilterKeepsTheItemsTheFilterHides()
    {
        var entry = new Connection { ConnectionType = ConnectionType.DataEntry };
        entry.DataEntry.ConnectionTypeInfos = [new DataEntryConnectionTypeInfo(DataEntryConnectionType.IPList, null)];
        entry.DataEntry.IPList = [new DataEntryIPListItem { Name = "web", IP = "10.0.0.1" }, new DataEntryIPListItem { Name = "mail", IP = "10.0.0.2" }];
        var page = StartedProgram.OnMain(() =>
        {
            var created = Assert.IsType<IPListDataEntryViewController>(ViewControllerFactories.SettingsView.CreateController(new DataEntryIPListConnectionTypeDescriptor()));
            created.ConnectionModel = new ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        });

        // The user types "web" in the filter; the list shows that item only.
        StartedProgram.OnMain(() =>
        {
            page.SetValueForKey(new NSString("web"), new NSString("filter"));
            page.RefreshIPList();
        });

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal(["web", "mail"], entry.DataEntry.IPList.Select(i => i.Name));
    }

    [Fact]
    public void TheCurrentVersionButtonsAnnounceTheMacVersionsUnderTheirBoundKeys()
    {
        var tab = StartedProgram.OnMain(() => new DataSourceSettingsSerialTabViewController { DataSourceSettingsModel = new DataSourceSettingsModel(new DataSourceSettings()) });
        var observer = new Observer();
        tab.AddObserver(observer, "minimalVersionMac", NSKeyValueObservingOptions.New, IntPtr.Zero);
        tab.AddObserver(observer, "maximalVersionMac", NSKeyValueObservingOptions.New, IntPtr.Zero);

        StartedProgram.OnMain(() =>
        {
            tab.PerformSelector(new ObjCRuntime.Selector("butCurrentVersionClick:"), tab, 0);
            tab.PerformSelector(new ObjCRuntime.Selector("butCurrentVersionMaxClick:"), tab, 0);
        });

        Assert.Equal(["minimalVersionMac", "maximalVersionMac"], observer.Keys);
        Assert.NotEmpty(tab.MinimalVersionMac);
    }
}
