using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The entry menu's items, in the started program: each is run through its item's action on two saved entries selected,
/// acting as the user while its dialog is key; then what the job left is read back.
/// </summary>
public class EntryMenuItemsTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void AddToPlayListSavesBothEntriesInThePlayListChosenWhichIsListedUntilDeleted()
    {
        var (web, build) = (Saved("Web server", ConnectionType.RDPConfigured, "web1"), Saved("Build box", ConnectionType.SSHShell, "build1"));
        var name = "Servers " + Guid.NewGuid();
        StartedProgram.OnMain(() => Kernel.PlayList.SavePlayList(new ConnectionPlayList(name)));

        Click("MnuAddToPlayList_Click:", (dialog, screen) =>
        {
            // The user picks the play list among those listed.
            var list = (NSArrayController)typeof(PlayListSelectorViewController).GetProperty("acTypes", Private)!.GetValue(screen)!;
            list.SetSelectedObjects(list.ArrangedObjects().Where(node => ((BindingNode)node).Text == name).ToArray());
            Press(dialog, "butDefaultOK_Click");
        }, web, build);

        Assert.Equal([web.ID, build.ID], StartedProgram.OnMain(Kernel.PlayList.GetPlayLists).Single(p => p.Name == name).ConnectionIDs);
        StartedProgram.OnMain(() => Kernel.PlayList.DeletePlayList(name));
        Assert.DoesNotContain(StartedProgram.OnMain(Kernel.PlayList.GetPlayLists), p => p.Name == name);
    }

    [Fact]
    public void PlayListManagerListsTheSavedPlayListWithItsEntriesAndDeletesIt()
    {
        var (web, build) = (Saved("Web server", ConnectionType.RDPConfigured, "web1"), Saved("Build box", ConnectionType.SSHShell, "build1"));
        var name = "Servers " + Guid.NewGuid();
        StartedProgram.OnMain(() => Kernel.PlayList.SavePlayList(new ConnectionPlayList(name, new[] { web, build })));
        Guid[] listed = null;

        Click("MnuPlayListManager_Click:", (dialog, screen) =>
        {
            // The user selects the play list in the local tab, then deletes it with the action bar's remove button.
            var list = (NSArrayController)typeof(PlayListManagerViewController).GetProperty("acLocalPlayLists", Private)!.GetValue(screen)!;
            list.SetSelectedObjects(list.ArrangedObjects().Where(node => ((BindingNode)node).Text == name).ToArray());
            listed = ((PlayListManagerViewController)screen).SelectedPlayList.ConnectionIDs;
            var bar = (NSView)typeof(Client.Controls.ActionBar).GetField("_container", Private)!.GetValue(typeof(PlayListManagerViewController).GetProperty("actionBar", Private)!.GetValue(screen))!;
            bar.Subviews.OfType<NSButton>().First(b => b.ToolTip == Daldevel.RemoteDesktopManager.Properties.UIResources.butRemove).PerformClick();
            Press(dialog, "butDefaultOK_Click");
        }, web, build);

        Assert.Equal([web.ID, build.ID], listed);
        Assert.DoesNotContain(StartedProgram.OnMain(Kernel.PlayList.GetPlayLists), p => p.Name == name);
    }

    [Fact]
    public void BatchEditOfTheSessionsSettingsSavesTheSettingChangedOnItsPage()
    {
        var (build, web) = (Saved("Build box", ConnectionType.SSHShell, "build1"), Saved("Web server", ConnectionType.RDPConfigured, "web1"));

        Click("MnuBatchEditSession_Click:", (dialog, screen) =>
        {
            // The SSH entry's page (the RDP kind has no batch edit) shows its settings; the user changes its port.
            var page = ((List<BaseSettingsViewController>)typeof(BatchEditViewController).GetField("_viewControllers", Private)!.GetValue(screen)!).Single();
            page.ConnectionModel.Connection.Terminal.HostPort = 2222;
            Press(dialog, "butDefaultOK_Click");
        }, build, web);

        Assert.Equal(2222, Reloaded().Single(c => c.ID == build.ID).Terminal.HostPort);
    }

    [Fact]
    public void ImportComputersOpensItsAssistant()
    {
        var entry = Saved("Web server", ConnectionType.RDPConfigured, "web1");
        BaseViewController opened = null;

        Click("mnuImportComputers_Click:", (dialog, screen) =>
        {
            opened = screen;
            Press(dialog, "butDefaultCancel_Click");
        }, entry);

        Assert.IsType<ImportAssistantViewController>(opened);
    }

    [Fact]
    public void ViewAttachmentsOpensTheEntrysAttachmentListInATab()
    {
        var entry = Saved("Web server", ConnectionType.RDPConfigured, "web1");

        StartedProgram.OnMain(() => GlobalManager.MainMenuManager.EditMenuManager.Source = Selection(entry));
        try
        {
            StartedProgram.OnMain(() => GlobalManager.MainMenuManager.EditMenuManager.PerformSelector(new ObjCRuntime.Selector("MnuViewAttachments_Click:"), null, 0));
        }
        finally
        {
            GlobalManager.MainMenuManager.EditMenuManager.Source = null;
        }

        var tab = StartedProgram.OnMain(() => EmbeddedViewManager.Children.Last());
        var view = Assert.IsType<BaseEmbeddedViewController>(tab.EmbeddedView);
        Assert.Equal(entry.ID, view.Connection.ID);
        Assert.Single(StartedProgram.OnMain(() => view.View.Subviews));
        StartedProgram.OnMain(() => EmbeddedViewManager.Close(tab));
    }

    [Fact]
    public void PasswordHistoryOfANewEntryShowsAnEmptyHistory()
    {
        var entry = Saved("Web server", ConnectionType.RDPConfigured, "web1");
        var rows = -1;

        Click("MnuViewPasswordHistory_Click:", (dialog, screen) =>
        {
            rows = ((NSArrayController)typeof(PasswordHistoryViewController).GetProperty("acPasswordHistory", Private)!.GetValue(screen)!).ArrangedObjects().Length;
            Press(dialog, "butDefaultCancel_Click");
        }, entry);

        Assert.Equal(0, rows);
    }

    static Connection Saved(string name, ConnectionType kind, string host)
    {
        var entry = new Connection { Name = name, ConnectionType = kind, Url = host };
        StartedProgram.OnMain(() => ConnectionManager.AddConnection(ConnectionManager.DataSource, entry));
        return entry;
    }

    /// <summary>The entries as the data source holds them, read again from it.</summary>
    static Connection[] Reloaded() => StartedProgram.OnMain(() =>
    {
        var engine = EngineCurrencyManager.DataSourceEngine;
        engine.ConnectionCacheID = null;
        engine.InternalConnectionList.Clear();
        Kernel.ConnectionService.RefreshConnections();
        return Kernel.ConnectionService.Connections.ToArray();
    });

    /// <summary>The menu's selection, as a list view gives it: the code's own VirtualConnectionSource.</summary>
    static Daldevel.RemoteDesktopManager.Forms.IConnectionSourceMac Selection(params Connection[] entries)
    {
        var source = DispatchProxy.Create<Daldevel.RemoteDesktopManager.Forms.IConnectionSourceMac, MenuActionScreensTests.SelectionOf>();
        ((MenuActionScreensTests.SelectionOf)(object)source).Entries = new VirtualConnectionSource(entries);
        return source;
    }

    /// <summary>Runs the edit menu's item on the entries selected; when its dialog becomes key, user acts on it.</summary>
    static void Click(string action, Action<DialogWindowController, BaseViewController> user, params Connection[] selected)
    {
        var menu = GlobalManager.MainMenuManager.EditMenuManager;
        var source = Selection(selected);
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: BaseViewController screen } dialog && !shown)
            {
                shown = true;
                user(dialog, screen);
            }
        });
        menu.Source = source;
        try
        {
            StartedProgram.OnMain(() => menu.PerformSelector(new ObjCRuntime.Selector(action), null, 0));
            Assert.True(shown);
        }
        finally
        {
            menu.Source = null;
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    static void Press(DialogWindowController dialog, string button) =>
        typeof(DialogWindowController).GetMethod(button, Private)!.Invoke(dialog, new object[] { null });
}
