using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.CsvFormat;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using MainWindowController = global::RemoteDesktopManager.MainWindowController;

namespace Client.Tests;

/// <summary>
/// The core's jobs in the started program on a fresh configuration, through the steps the menus and editors run: the
/// XML data source, favourites, recent entries, view password, the CSV import, the local log, quick connect, my
/// inventory, the opened sessions' refresh and the workspaces manager.
/// </summary>
public class CoreJobsTests : IClassFixture<StartedProgram>
{
    static Connection Saved(string name, ConnectionType type = ConnectionType.RDPConfigured)
    {
        var connection = new Connection { Name = name, ConnectionType = type };
        StartedProgram.OnMain(() => ConnectionManager.AddConnection(ConnectionManager.DataSource, connection));
        return connection;
    }

    static Connection[] Reloaded() => StartedProgram.OnMain(() =>
    {
        var engine = EngineCurrencyManager.DataSourceEngine;
        engine.ConnectionCacheID = null;
        engine.InternalConnectionList.Clear();
        Kernel.ConnectionService.RefreshConnections();
        return Kernel.ConnectionService.Connections;
    });

    /// <summary>Runs action; when a dialog holding a TScreen becomes key, user acts on it.</summary>
    static void WhileShown<TScreen>(Action<DialogWindowController, TScreen> user, Action action)
    {
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: TScreen screen } dialog)
            {
                shown = true;
                user(dialog, screen);
                typeof(DialogWindowController).GetMethod("butDefaultCancel_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            StartedProgram.OnMain(action);
            Assert.True(shown);
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    [Fact]
    public void AnXmlDataSourceReadsBackTheEntriesItSaved()
    {
        var local = StartedProgram.OnMain(() => ConnectionManager.DataSource);
        var xml = new XmlConnectionDataSource { Name = "Xml", FileName = Path.Combine(Directory.CreateTempSubdirectory("xml").FullName, "Connections.xml") };
        try
        {
            StartedProgram.OnMain(() => ConnectionManager.DataSource = xml);
            var saved = Saved("Xml server");

            // Read again from the file the data source wrote, as the next start reads it.
            Assert.Equal("Xml server", Assert.Single(Reloaded(), c => c.ID == saved.ID).Name);
        }
        finally
        {
            StartedProgram.OnMain(() => ConnectionManager.DataSource = local);
        }
    }

    [Fact]
    public void AnEntryMarkedFavouriteIsListedInTheFavourites()
    {
        var saved = Saved("Favourite server");

        // The "Add to favourites" action on the selection.
        StartedProgram.OnMain(() => ActionManager.AddToLocalFavorite(new VirtualConnectionSource(saved)));

        // The rule the Favorites view lists each entry by, behind its licence check (which stays in force).
        Assert.True(StartedProgram.OnMain(() => FavoriteManager.IsFavorite(saved, FavoriteView.Favorites)));
    }

    [Fact]
    public void AnEntryEditedLastHeadsTheRecentList()
    {
        var saved = Saved("Recent server");

        // What the entry editor's OK does after saving.
        StartedProgram.OnMain(() => SELROVIAConnectionManager.Add(saved));

        Assert.Equal(saved.ID, StartedProgram.OnMain(() => SELROVIAConnectionManager.SELROVIADetails).First().Connection.ID);
    }

    [Fact]
    public void ViewPasswordShowsTheEntrysUserNameAndPassword()
    {
        var saved = Saved("Build box", ConnectionType.SSHShell);
        StartedProgram.OnMain(() => (saved.HostUserName, saved.HostPassword) = ("builder", "s3cret"));
        string userName = null, password = null;

        WhileShown<ViewPasswordViewController>((_, screen) =>
        {
            userName = screen.ValueForKey(new NSString("username"))?.ToString();
            password = screen.ValueForKey(new NSString("password"))?.ToString();
        }, () => ActionManager.ViewCredentialPassword(saved));

        Assert.Equal(("builder", "s3cret"), (userName, password));
    }

    [Fact]
    public void TheSessionCsvImportReadsANamedEntryFromEachRow()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("csv").FullName, "servers.csv");
        File.WriteAllText(file, "Name,Host,UserName\nWeb one,10.0.0.1,alice\nWeb two,10.0.0.2,bob\n");
        var connections = new List<Connection>();
        var error = string.Empty;

        // What the Import > Session (generic CSV) dialog runs on the chosen file, with no template.
        Assert.True(StartedProgram.OnMain(() => CsvImport.ImportFromCsv(file, string.Empty, null, ref error, connections)));

        Assert.Equal(new[] { ("Web one", "10.0.0.1", "alice"), ("Web two", "10.0.0.2", "bob") }, connections.Select(c => (c.Name, c.Host, c.HostUserName)));
    }

    [Fact]
    public void TheGenericCsvImportOfTheLinuxWindowsDefaultTypeReadsANamedEntryFromEachRow()
    {
        // The settings the Linux program's ImportGenericCsvWindow hands on (the core is the same in both programs): its
        // preselected type, Custom, and each column's generated mapping as a $column$ field.
        var settings = new CsvImportManager.CsvImportSettings
        {
            ConnectionType = GenericCsvImportMode.Custom,
            CsvPasteValue = "Name,Host,UserName\nWeb one,10.0.0.1,alice\nWeb two,10.0.0.2,bob\n",
            Delimiter = ",",
            HasHeader = true,
            ImportMappings = GenericLoginCsvImporter.GenerateMapping(new[] { "Name", "Host", "UserName" }, false)
                .Select(m => new CsvImportManager.CsvImportMapping { ImportProperty = m.ImportProperty ?? ImportProperty.Skip, MappingField = $"${m.MappingField}$" }).ToArray(),
        };

        var result = StartedProgram.OnMain(() => CsvImportManager.Import(settings));

        Assert.Equal(new[] { ("Web one", "10.0.0.1", "alice"), ("Web two", "10.0.0.2", "bob") }, result.Connections.Select(c => (c.Name, c.Host, c.HostUserName)));
    }

    [Fact]
    public void AnErrorIsRecordedInTheLocalLog()
    {
        StartedProgram.OnMain(() => LogManager.LogError("CO recorded error"));

        Assert.Contains("CO recorded error", File.ReadAllText(Kernel.FileService.LogFileName));
    }

    [Fact]
    public void TheQuickConnectDialogOpensWithAnEmptyHistory()
    {
        nint hosts = -1;

        WhileShown<QuickConnectViewController>((_, screen) => hosts = ((NSComboBox)typeof(QuickConnectViewController)
            .GetProperty("cmbHost", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(screen)!).Count, ActionManager.ShowQuickConnect);

        Assert.Equal(0, hosts);
    }

    [Fact]
    public void MyInventoryGoesOnToOpenItsReportEntry()
    {
        // The My inventory menu item: the report entry takes the inventory options, then opens (stopping at the
        // licence check, which stays in force).
        StartedProgram.OnMain(() => SessionToolManager.StartInventoryReport("My inventory", "*", string.Empty, string.Empty, string.Empty, string.Empty, true));
    }

    [Fact]
    public void TheOpenedSessionsViewRefreshesOnItsTimerAfterAReset()
    {
        var main = (MainWindowController)GlobalManager.MainForm;

        // What Reset layout's redraw runs for the Opened view.
        StartedProgram.OnMain(() => main.RefreshOpenedConnectionView(true));

        var navigation = (NavigationViewController)typeof(MainWindowController).GetField("NavigationViewController", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(main)!;
        Assert.True(navigation.NavigationOpenedSessionsViewController.AutoRefresh);
    }

    [Fact]
    public void TheWorkspacesManagerOpensOnAFreshDataSource()
    {
        WhileShown<WorkspacesManagerViewController>((_, _) => { }, () => GlobalManager.MainMenuManager.MnuWorkspacesManageClick(null, EventArgs.Empty));

        Assert.Empty(StartedProgram.OnMain(WorkspaceManager.GetWorkspaces));
    }
}
