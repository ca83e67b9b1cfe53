using System.Diagnostics;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using MainWindowController = global::RemoteDesktopManager.MainWindowController;

namespace Client.Tests;

/// <summary>
/// A new user's jobs in the started program, through the actions its menu items call, run in its main loop; the
/// selection an action works on is given as the code's own VirtualConnectionSource.
/// </summary>
public class UserJobsTests : IClassFixture<StartedProgram>
{
    static MainWindowController MainWindow => (MainWindowController)GlobalManager.MainForm;

    static Connection Saved(string name, ConnectionType type = ConnectionType.RDPConfigured)
    {
        var connection = new Connection { Name = name, ConnectionType = type };
        StartedProgram.OnMain(() => ConnectionManager.AddConnection(ConnectionManager.DataSource, connection));
        return connection;
    }

    /// <summary>
    /// The entries read again from the data source's file, as the next start reads them.
    /// </summary>
    static Connection[] Reloaded() => StartedProgram.OnMain(() =>
    {
        var engine = EngineCurrencyManager.DataSourceEngine;
        engine.ConnectionCacheID = null;
        engine.InternalConnectionList.Clear();
        Kernel.ConnectionService.RefreshConnections();
        return Kernel.ConnectionService.Connections;
    });

    [Fact]
    public void TheFirstLoadRunsOnceTheMainWindowIsShown()
    {
        // The fixture waited for the first load's end (MainFormReady), which runs from a timer in the main loop.
        Assert.True(GlobalManager.MainFormShown);
        Assert.True(GlobalManager.MainFormReady);
        Assert.True(StartedProgram.OnMain(() => NSThread.IsMain));
    }

    [Fact]
    public void TheFirstLoadFillsTheNavigationTreeOfTheViewTheWindowStartsIn()
    {
        var (mode, rows) = StartedProgram.OnMain(() =>
        {
            // Nothing here loads the tree: the first load refreshed the view the window starts in; the tree's first
            // row is then selected in its outline view.
            var tree = (ConnectionTreeViewController)MainWindow.CurrentAllConnectionTree;
            tree.SelectOutlineViewRow(0, false);
            return (Kernel.UIService.ViewMode, tree.SelectedNodes.Select(n => n.Name).ToArray());
        });

        Assert.Equal(ViewMode.AllConnection, mode);
        // No serial is registered: the licence check, which stays in force, leaves its one row in place of the entries.
        Assert.Equal(new[] { "lblNoEnterpriseLicenseFound" }, rows);
    }

    [Fact]
    public void AnEntryUnderTheCredentialsOrToolsRootTakesItsRootsType()
    {
        var list = new TreeList();
        foreach (var tag in new[] { ConnectionTreeViewModel.SESSION_ROOT_TAG, ConnectionTreeViewModel.CREDENTIAL_ROOT_TAG, ConnectionTreeViewModel.TOOL_ROOT_TAG })
        {
            var root = list.Add(new object[] { "Root " + tag });
            root.Tag = tag;
            root.Nodes.Add(new object[] { "Folder" }).Nodes.Add(new object[] { "Entry" }).Tag = new Connection();
        }
        var roots = new AppKit.NSTreeController { ChildrenKeyPath = "children", Content = list.TreeNodes }.ArrangedObjects.Children;

        Assert.Equal(ConnectionRootType.None, ConnectionTreeViewModel.GetConnectionRootType(roots[0].Children[0].Children[0]));
        Assert.Equal(ConnectionRootType.Credential, ConnectionTreeViewModel.GetConnectionRootType(roots[1].Children[0].Children[0]));
        Assert.Equal(ConnectionRootType.SessionTool, ConnectionTreeViewModel.GetConnectionRootType(roots[2].Children[0]));
        Assert.Equal(ConnectionRootType.SessionTool, ConnectionTreeViewModel.GetConnectionRootType(roots[2]));
    }

    [Fact]
    public void DeletingAnEntryRemovesItForGood()
    {
        var saved = Saved("Server to delete");

        StartedProgram.OnMain(() => ActionManager.DeleteConnections(new VirtualConnectionSource(saved)));

        Assert.DoesNotContain(Reloaded(), c => c.ID == saved.ID);
    }

    [Fact]
    public void QuickSearchFindsTheSessionsWhoseNameMatches()
    {
        var match = Saved("Quick search target");
        var other = Saved("Unrelated server");

        // What the search field holds is the filter the tree applies to each entry.
        StartedProgram.OnMain(() => MainWindow.Filter = "search targ");
        try
        {
            Assert.True(StartedProgram.OnMain(() => FilterManager.Include(match)));
            Assert.False(StartedProgram.OnMain(() => FilterManager.Include(other)));
        }
        finally
        {
            StartedProgram.OnMain(() => MainWindow.Filter = string.Empty);
        }
    }

    [Fact]
    public void ThePasswordGeneratorWindowGeneratesPasswordsOfTheChosenLength()
    {
        var password = StartedProgram.OnMain(() =>
        {
            // As ActionManager.ShowPasswordGenerator opens it (the Password Generator menu item), on its Default template.
            using var generator = new PasswordGeneratorViewController(false, null, PasswordTemplateManager.CanEditShared);
            generator.RunSheetForController();
            // What the Default mode's fields hold, then the Generate button.
            generator.Model.Complexity.MinimumLengthCount = 16;
            generator.Model.Complexity.MinimumNumericCount = 2;
            generator.PerformSelector(new ObjCRuntime.Selector("butGenerate_Click:"), null, 0);
            // The first of the generated passwords the window lists.
            return generator.PasswordListModel.ContentArray.Cast<Client.BindingNode>().FirstOrDefault()?.Text;
        });

        Assert.Equal(16, password?.Length);
        Assert.True(password.Count(char.IsDigit) >= 2);
    }

    [Fact]
    public void TheSelectionExportedToAnRdmFileImportsBack()
    {
        var saved = Saved("Exported server");
        var file = Path.Combine(Directory.CreateTempSubdirectory("export").FullName, "servers.rdm");
        // The user, in each window as it becomes key: the export options and the import's file list (to which the
        // file is added) are confirmed, and the save panel gets the file.
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if (notification.Object is AppKit.NSSavePanel panel)
            {
                panel.Url = NSUrl.FromFilename(file);
            }
            else if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController dialog)
            {
                (dialog.ContentController as SelectImportFileController)?.FileUrls.Add(NSUrl.FromFilename(file));
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            // The Export (.rdm) menu item's action on the selection; the entry is then deleted, and the Import menu
            // item's action brings it back from the file.
            StartedProgram.OnMain(() => ActionManager.ExportCurrentConnections(new VirtualConnectionSource(saved), false));
            StartedProgram.OnMain(() => ActionManager.DeleteConnections(new VirtualConnectionSource(saved)));
            Assert.DoesNotContain(Reloaded(), c => c.ID == saved.ID);
            StartedProgram.OnMain(() => GlobalManager.MainMenuManager.ImportExportMenuManager.PerformSelector(new ObjCRuntime.Selector("MnuImportConnection_Click:"), null, 0));
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        Assert.Equal("Exported server", Assert.Single(Reloaded(), c => c.ID == saved.ID).Name);
    }

    [Fact]
    public void AnXmlDataSourceIsSwitchedToAndBackThroughTheDataSourceManager()
    {
        var local = StartedProgram.OnMain(() => ConnectionManager.DataSource);
        var file = Path.Combine(Directory.CreateTempSubdirectory("xml").FullName, "Connections.xml");
        Guid? target = null;
        var inManager = false;
        // The user, in each dialog as it becomes key: in the data sources dialog, "New data source" (the first time) or
        // the target's row; in the New data source dialog, the XML type; in its editor, the file; each is confirmed
        // (and any prompt that follows).
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as AppKit.NSWindow)?.WindowController is not DialogWindowController dialog || (dialog.ContentController is DataSourceOptionsViewController && inManager))
            {
                return;
            }

            switch (dialog.ContentController)
            {
                case DataSourceOptionsViewController options:
                    inManager = true;
                    if (target == null)
                    {
                        var bar = (AppKit.NSView)typeof(Client.Controls.ActionBar).GetField("_container", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(Outlet<Client.Controls.ActionBar>(options, "abActions"));
                        bar.Subviews.OfType<AppKit.NSButton>().First(b => b.ToolTip == Daldevel.RemoteDesktopManager.Properties.UIResources.lblNewDataSource).PerformClick();
                    }
                    else
                    {
                        Outlet<AppKit.NSOutlineView>(options, "ovDataSources").SelectRow(Array.FindIndex(options.DataSources, d => d.DataSource.ID == target), false);
                    }
                    break;
                case AddDataSourceViewController add:
                    var types = Outlet<AppKit.NSArrayController>(add, "acDataSources");
                    types.SetSelectedObjects(types.ArrangedObjects().Cast<Client.Scaffolds.BaseConnectionDataSourceModel>().Where(m => m.DataSource is Daldevel.RemoteDesktopManager.Business.DataSources.XmlConnectionDataSource).ToArray());
                    break;
                case DataSourceViewController editor:
                    ((Daldevel.RemoteDesktopManager.Business.DataSources.XmlConnectionDataSource)editor.DataSource).FileName = file;
                    break;
            }

            typeof(DialogWindowController).GetMethod("butDefaultOK_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            inManager &= dialog.ContentController is not DataSourceOptionsViewController;
        });
        try
        {
            // The data source manager's action (the Manage button beside the data sources), to a new XML one and back.
            StartedProgram.OnMain(ActionManager.EditDataSource);
            Assert.Equal(file, StartedProgram.OnMain(() => (ConnectionManager.DataSource as Daldevel.RemoteDesktopManager.Business.DataSources.XmlConnectionDataSource)?.FileName));
            target = local.ID;
            StartedProgram.OnMain(ActionManager.EditDataSource);
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        Assert.Equal(local.ID, StartedProgram.OnMain(() => ConnectionManager.DataSource).ID);
    }

    static T Outlet<T>(NSObject owner, string name) =>
        (T)owner.GetType().GetProperty(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(owner);

    [Fact]
    public void TheCsvExportOfTheSelectionWritesAnSshEntrysHost()
    {
        var file = Path.GetTempFileName();
        try
        {
            StartedProgram.OnMain(() =>
            {
                var ssh = new Connection { Name = "Shell", ConnectionType = ConnectionType.SSHShell };
                ssh.Host = "shell.example.test";
                // What the CSV export of the selection writes once its file is chosen.
                Kernel.ImportExportService.ExportConnectionToCsvFile(new VirtualConnectionSource(ssh).CurrentConnections, file, null);
            });

            Assert.Contains("Shell,,shell.example.test,", File.ReadAllLines(file)[1]);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
