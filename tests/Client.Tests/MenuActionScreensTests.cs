using System.Net;
using System.Reflection;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using MainWindowController = global::RemoteDesktopManager.MainWindowController;

namespace Client.Tests;

/// <summary>
/// The macOS program's screens, reached through the actions its menu items call (or the UIService request a job makes),
/// in the started program: each test acts as the user while the dialog is key and reads back what the job left.
/// </summary>
public class MenuActionScreensTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    static MainWindowController MainWindow => (MainWindowController)GlobalManager.MainForm;

    [Fact]
    public void AddFromTheMenuAddsTheTypeChosenInTheTypeDialog()
    {
        var name = "Added " + Guid.NewGuid();
        WhileShown((dialog, screen) =>
        {
            if (screen is AddConnectionViewController add)
            {
                // The user clicks the SSH shell type among those listed for the category selected first, then OK.
                var types = (NSArrayController)typeof(AddConnectionViewController).GetProperty("acTypes", Private)!.GetValue(add)!;
                types.SetSelectedObjects(types.ArrangedObjects().Where(o => ((BindingNode)o).GetContentObject<ConnectionItemView>().Connection?.ConnectionType == ConnectionType.SSHShell).Take(1).ToArray());
                Press(dialog, "butDefaultOK_Click");
            }
            else if (screen is ConnectionHostViewController host)
            {
                // The name on the general page, the host (which the SSH page requires) on the kind's page beside it.
                var model = ((BaseConnectionViewController)typeof(ConnectionHostViewController).GetField("editor", Private)!.GetValue(host)!).ConnectionModel;
                (model.Name, model.Terminal.Host) = (name, "build");
                Press(dialog, "butDefaultOK_Click");
            }
        }, () => StartedProgram.OnMain(() => ActionManager.AddEntry(new VirtualConnectionSource())));

        Assert.Contains(Reloaded(), c => c.Name == name && c.ConnectionType == ConnectionType.SSHShell);
    }

    [Fact]
    public void TheFtpViewsLogKeepsEveryLineLoggedFromSeveralThreads()
    {
        var entry = new Connection { Name = "Log", ConnectionType = ConnectionType.Sftp, OpenEmbedded = true };
        entry.Ftp.CommandReplyLogEnabled = true;
        var view = StartedProgram.OnMain(() => (EmbeddedFtpNativeViewController)((IFormConnectionContainer)((Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult)Kernel.ConnectionTypeService
            .FindConnector(entry.ConnectionType, entry.ConnectionSubType).CreateConnector(entry, OpenConnectionMode.Default).Connect(entry, OpenConnectionMode.Default, null)).EmbeddedContainer).EmbeddedView);
        var log = (NSTextView)typeof(EmbeddedFtpNativeViewController).GetProperty("txtLogs", Private)!.GetValue(view)!;

        // The protocol engine logs from its own threads while the view's timer empties the queue into the log.
        Parallel.For(0, 16, t => { for (var i = 0; i < 1000; i++) { view.OnLog(null, default, $"line {t}.{i}"); if (i % 10 == 0) Thread.Sleep(1); } });

        Assert.True(SpinWait.SpinUntil(() => StartedProgram.OnMain(() => log.String.Split('\n').Count(l => l.StartsWith("line "))) == 16000, TimeSpan.FromSeconds(30)));
        view.Close();
    }

    [Fact]
    public void TheRdpPageSavesTheHostTypedOnceItShows()
    {
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        var saved = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        StartedProgram.OnMain(() =>
        {
            var page = ViewControllerFactories.SettingsView.CreateController(new RDPConnectionTypeDescriptor());
            page.ConnectionModel = new ConnectionModel(entry);
            page.LoadConnectionInControls(entry);
            _ = page.View;
            page.ConnectionModel.RDPHost = "web1";
            Assert.True(page.OnBeforeOKClick() && page.SaveConnectionFromControls(saved, saved.ConnectionType, saved.ConnectionSubType));
        });

        Assert.Equal("web1", saved.Url);
    }

    [Fact]
    public void TheCyberArkAccountPickerListsASafesAccountsAndHandsOnTheOneChosen()
    {
        using var vault = new HttpListener();
        var port = Peers.FreePort();
        vault.Prefixes.Add($"http://127.0.0.1:{port}/");
        vault.Start();
        _ = Task.Run(async () =>
        {
            while (vault.IsListening)
            {
                var request = await vault.GetContextAsync();
                var body = request.Request.Url!.AbsolutePath.EndsWith("/Safes")
                    ? """{"value":[{"safeName":"Main"}],"count":1}"""
                    : """{"value":[{"id":"12_3","name":"srv-admin","userName":"admin","address":"srv","safeName":"Main"}]}""";
                var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                await request.Response.OutputStream.WriteAsync(bytes);
                request.Response.Close();
            }
        });
        var context = (CyberArkContext)typeof(CyberArkContext).GetConstructors(Private)[0].Invoke(new object[] { $"http://127.0.0.1:{port}", "PasswordVault", CyberArkApiVersion.V10, CyberArkAuthenticationMode.Password, "alice", "secret" });
        context.Token = "token";

        var account = WhileShown((dialog, screen) =>
        {
            // The user expands the safe (its accounts are fetched) and picks its account.
            var outline = (NSOutlineView)typeof(SelectCyberArkAccountViewController).GetProperty("outlineView", Private)!.GetValue(screen)!;
            outline.ExpandItem(outline.ItemAtRow(0));
            var tree = (NSTreeController)typeof(SelectCyberArkAccountViewController).GetProperty("treeController", Private)!.GetValue(screen)!;
            tree.SelectionIndexPath = NSIndexPath.Create(0, 0);
            Press(dialog, "butDefaultOK_Click");
        }, () => StartedProgram.OnMain(() => Kernel.UIService.ShowSelectCyberArkAccount(context)));

        Assert.Equal(("12_3", "srv-admin"), (account.ID, account.Name));
    }

    [Fact]
    public void TheHashiCorpUnsealPromptAnswersTheKeyTyped()
    {
        var result = WhileShown((dialog, screen) =>
        {
            screen.SetValueForKey(new NSString("unseal-key-1"), new NSString("key"));
            Press(dialog, "butDefaultOK_Click");
        }, () => StartedProgram.OnMain(() => Kernel.UIService.ShowHashiCorpVaultUnseal(new VaultSharp.V1.SystemBackend.SealStatus { Progress = 1, SecretThreshold = 3 })));

        Assert.Equal((false, "unseal-key-1"), (result.Canceled, result.Key));
    }

    [Fact]
    public void TheCyberArkOptionsPromptAnswersTheReasonTyped()
    {
        var result = WhileShown((dialog, screen) =>
        {
            screen.SetValueForKey(new NSString("maintenance"), new NSString("reason"));
            Press(dialog, "butDefaultOK_Click");
        }, () => StartedProgram.OnMain(() => Kernel.UIService.ShowCyberArkAskOptions(null)));

        Assert.Equal((false, "maintenance"), (result.Canceled, result.Reason));
    }

    [Fact]
    public void LockCoversTheMainWindowAndTheApplicationPasswordTakesItDown()
    {
        StartedProgram.OnMain(() => Kernel.LockService.SaveApplicationLogon("app-password"));
        try
        {
            StartedProgram.OnMain(() => Kernel.LockService.Lock(true));
            Assert.True(MainWindow.IsLocked);

            // The user types the application password into the lock view and presses Enter.
            var login = (ApplicationLoginViewController)typeof(MainWindowController).GetField("applicationLoginViewController", Private)!.GetValue(MainWindow)!;
            StartedProgram.OnMain(() =>
            {
                login.Password = new NSString("app-password");
                login.PerformSelector(new ObjCRuntime.Selector("unlock:"), null, 0);
            });

            Assert.False(MainWindow.IsLocked || Kernel.LockService.IsLocked);
        }
        finally
        {
            StartedProgram.OnMain(() => Kernel.LockService.ClearApplicationLogon());
        }
    }

    /// <summary>
    /// Move to another folder opens the folder picker with its list loaded (it threw, the list being loaded before the
    /// dialog loads the view); with no serial registered the tree model holds the licence check's one row (which stays
    /// in force), so the user cancels there.
    /// </summary>
    [Fact]
    public void MoveToAnotherFolderOpensTheFolderPickerWithItsList()
    {
        var entry = new Connection { Name = "To move", Group = "Before", ConnectionType = ConnectionType.RDPConfigured };
        StartedProgram.OnMain(() => ConnectionManager.AddConnection(ConnectionManager.DataSource, entry));
        var menu = GlobalManager.MainMenuManager.EditMenuManager;
        menu.Source = Selection(entry);
        try
        {
            var listed = WhileShown((dialog, screen) => Press(dialog, "butDefaultCancel_Click"),
                () => { StartedProgram.OnMain(() => menu.PerformSelector(new ObjCRuntime.Selector("MnuMoveToAnotherGroupClick:"), null, 0)); return 0; }, screen =>
                    (NSOutlineView)typeof(SelectGroupController).GetProperty("ovGroups", Private)!.GetValue(screen)! is var outline ? outline.RowCount : 0);

            Assert.Equal(1, listed);
        }
        finally
        {
            menu.Source = null;
        }

        Assert.Equal("Before", Assert.Single(Reloaded(), c => c.ID == entry.ID).Group);
    }

    [Fact]
    public void ThePasswordAnalyzerOpensWithItsPwnedCountColumnHidden()
    {
        var hidden = WhileShown((dialog, screen) => Press(dialog, "butDefaultOK_Click"),
            () => StartedProgram.OnMain(() => { ActionManager.ShowPasswordAnalyzer(); return true; }), screen =>
                ((NSTableView)typeof(PasswordAnalyzerReportViewController).GetProperty("tvSessions", Private)!.GetValue(screen)!).FindTableColumn(new NSString("PwnedCount")).Hidden);

        Assert.True(hidden);
    }

    [Fact]
    public void PingFromAnEntrysToolsRunsThePingInTheTerminalEmulator()
    {
        var folder = Directory.CreateTempSubdirectory("term").FullName;
        var terminal = Path.Combine(folder, "stand-in-terminal");
        // Stands in for a terminal emulator: writes down the command it is given after -e.
        File.WriteAllText(terminal, "#!/bin/sh\n[ \"$1\" = -e ] && shift\nprintf '%s\\n' \"$1\" > \"$0.command\"\n");
        File.SetUnixFileMode(terminal, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var (path, emulator) = (Environment.GetEnvironmentVariable("PATH"), Kernel.OptionService.Options.DefaultTerminalEmulator);
        Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
        Kernel.OptionService.Options.DefaultTerminalEmulator = terminal;
        try
        {
            var entry = new Connection { Name = "Ping", ConnectionType = ConnectionType.RDPConfigured, Url = "127.0.0.1" };
            StartedProgram.OnMain(() => SessionToolManager.Ping(new VirtualConnectionSource(entry), true, false));

            Assert.True(SpinWait.SpinUntil(() => File.Exists(terminal + ".command"), TimeSpan.FromSeconds(10)));
            Assert.Contains("ping -c 4 -w 4 127.0.0.1", File.ReadAllText(terminal + ".command"));
        }
        finally
        {
            (Kernel.OptionService.Options.DefaultTerminalEmulator, _) = (emulator, 0);
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void TheOverrideDialogsGeneralTabEditsTheOverrideItHandsBack()
    {
        var entry = new Connection { Name = "Overridden", ConnectionType = ConnectionType.RDPConfigured };
        BaseConnectionOverride edited = null;
        var returned = WhileShown((dialog, screen) =>
        {
            var tabs = (System.Collections.IList)typeof(BaseOverrideTabHostController).GetField("baseViewControllers", Private)!.GetValue(screen)!;
            edited = tabs.OfType<ConnectionOverrideGeneralTabViewController>().Single().ConnectionOverride;
            Press(dialog, "butDefaultOK_Click");
        }, () => StartedProgram.OnMain(() => Kernel.UIService.ShowConnectionOverrideView(entry, null, ConnectionOverrideMode.UserSpecific, false)));

        Assert.NotNull(edited);
        Assert.Same(edited, returned);
    }

    [Fact]
    public void BatchEditGeneralOpensItsVpnPageForTheEntriesSelected()
    {
        var entries = new[] { new Connection { Name = "Batch 1", ConnectionType = ConnectionType.RDPConfigured }, new Connection { Name = "Batch 2", ConnectionType = ConnectionType.RDPConfigured } };
        StartedProgram.OnMain(() => Array.ForEach(entries, e => ConnectionManager.AddConnection(ConnectionManager.DataSource, e)));

        var shown = WhileShown((dialog, screen) => Press(dialog, "butDefaultCancel_Click"),
            () => StartedProgram.OnMain(() => { ActionManager.EditEntriesGeneralSettings(new VirtualConnectionSource(entries)); return true; }), screen => screen is BatchEditGeneralViewController);

        Assert.True(shown);
    }

    [Fact]
    public void TheTodoFilterWorksOutThePresetPickedOverASavedCustomRange()
    {
        var start = WithTodoOptions(new Daldevel.RemoteDesktopManager.Business.DataSources.TodoFilterOption { DueDateChecked = true, DueDateFilter = DateFilter.Custom, DueStartDateTime = new DateTime(2020, 3, 2), DueEndDateTime = new DateTime(2020, 3, 9) }, () =>
        {
            var filter = new TodoFilterViewController();
            _ = filter.View;
            // The user picks Today in the date filter.
            filter.SelectedDateFilter = filter.DateFilters.ToManagedArray<EnumValueModel>().Single(m => m.Value == (int)DateFilter.Today);
            return filter.StartDateTime.ToDateTime();
        });

        Assert.Equal(BusinessHelper.GetStartDate(DateFilter.Today).Value.ToNSDate().ToDateTime(), start);
    }

    [Fact]
    public void TheTodoListRestoresASavedCustomRangeAndRunsItsFirstRefresh()
    {
        var (start, refreshed) = WithTodoOptions(new Daldevel.RemoteDesktopManager.Business.DataSources.TodoFilterOption { DueDateFilter = DateFilter.Custom, DueStartDateTime = new DateTime(2020, 3, 2), DueEndDateTime = new DateTime(2020, 3, 9) }, () =>
        {
            var list = new TodoGlobalListViewController();
            _ = list.View;
            // The first refresh, sent through its selector, fills the table's cache of entry names.
            var table = typeof(TodoGlobalListViewController).GetField("todoTableViewController", Private)!.GetValue(list)!;
            return (list.StartDateTime.ToDateTime(), typeof(TodoTableViewController).GetField("_connectionNames", Private)!.GetValue(table) != null);
        });

        Assert.Equal(new DateTime(2020, 3, 2).ToNSDate().ToDateTime(), start);
        Assert.True(refreshed);
    }

    /// <summary>Runs open on the main loop with the to-do filter saved in the options, then puts the saved one back.</summary>
    static T WithTodoOptions<T>(Daldevel.RemoteDesktopManager.Business.DataSources.TodoFilterOption saved, Func<T> open)
    {
        var before = Kernel.OptionService.Options.TodoFilterOption;
        Kernel.OptionService.Options.TodoFilterOption = saved;
        try
        {
            return StartedProgram.OnMain(open);
        }
        finally
        {
            Kernel.OptionService.Options.TodoFilterOption = before;
        }
    }

    /// <summary>Runs action; each dialog that becomes key is handed to user (the first one also to read).</summary>
    static TResult WhileShown<TResult>(Action<DialogWindowController, BaseViewController> user, Func<TResult> action) => Run(user, action, _ => 0).Item1;

    static void WhileShown(Action<DialogWindowController, BaseViewController> user, Action action) => Run(user, () => { action(); return 0; }, _ => 0);

    static TRead WhileShown<TResult, TRead>(Action<DialogWindowController, BaseViewController> user, Func<TResult> action, Func<BaseViewController, TRead> read) => Run(user, action, read).Item2;

    static (TResult, TRead) Run<TResult, TRead>(Action<DialogWindowController, BaseViewController> user, Func<TResult> action, Func<BaseViewController, TRead> read)
    {
        var (shown, readValue) = (false, default(TRead));
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: BaseViewController screen } dialog)
            {
                readValue = shown ? readValue : read(screen);
                shown = true;
                user(dialog, screen);
            }
        });
        try
        {
            var result = action();
            Assert.True(shown);
            return (result, readValue);
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    static void Press(DialogWindowController dialog, string button) =>
        typeof(DialogWindowController).GetMethod(button, Private)!.Invoke(dialog, new object[] { null });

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
    static IConnectionSourceMac Selection(params Connection[] entries)
    {
        var source = DispatchProxy.Create<IConnectionSourceMac, SelectionOf>();
        ((SelectionOf)(object)source).Entries = new VirtualConnectionSource(entries);
        return source;
    }

    public class SelectionOf : DispatchProxy
    {
        internal VirtualConnectionSource Entries;

        protected override object Invoke(MethodInfo method, object[] args) =>
            typeof(VirtualConnectionSource).GetMethod(method.Name, method.GetParameters().Select(p => p.ParameterType).ToArray()) is { } same
                ? same.Invoke(Entries, args)
                : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }
}
