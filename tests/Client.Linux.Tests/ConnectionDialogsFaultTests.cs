using Client.Utils;
using Client.Views.Connections.ConnectionSettings;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The prompt before connecting, asking for a variable's value: a value other than the one stored is typed and OK
    /// answers with it.
    /// </summary>
    [Fact]
    public void ThePromptBeforeConnectingAnswersWithTheTypedVariableValue()
    {
        Start();
        var events = new ConnectionEvents { BeforeConnectionPromptMessage = "Which branch?", BeforeConnectionPassCode = "main" };
        Core.IBeforeConnectionPromptResult result = null;
        Later(() => result = UIManager.PromptBeforeConnectionMessageWithVariable(events, EventMessagePromptMode.ConnectionVariableValue));
        var prompt = NextDialog<BeforeConnectionPromptMessageWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(prompt, "txtPasscode").Text = "release";
            Named(prompt, "butOk").Click();
        });

        var answered = SpinWait.SpinUntil(() => gtk.Run(() => result != null), TimeSpan.FromSeconds(10));
        if (!answered)
        {
            gtk.Run(() => Named(prompt, "butCancel").Click());
        }

        Assert.True(answered);
        Assert.False(result.Canceled);
        Assert.Equal("release", result.Variable);
    }

    /// <summary>
    /// The batch grant dialog: a permission set is chosen, then the grant type is switched back to granular, which
    /// clears the chosen set; no GTK handler fails.
    /// </summary>
    [Fact]
    public void SwitchingTheGrantTypeAfterChoosingAPermissionSetRaisesNoError()
    {
        Start();
        var errors = new List<Exception>();
        GLib.UnhandledExceptionHandler handler = e => { errors.Add((Exception)e.ExceptionObject); e.ExitApplication = false; };
        GLib.ExceptionManager.UnhandledException += handler;
        try
        {
            gtk.Run(() =>
            {
                var grant = new BatchGrantPermissionWindow(ConnectionManager.DataSource, true, true);
                try
                {
                    Field<Gtk.ComboBox>(grant, "cbGrantType").SetValue(GrantPermissionType.PermissionSet);
                    Field<Gtk.ComboBox>(grant, "cbPermissionSets").Active = 0;
                    Field<Gtk.ComboBox>(grant, "cbGrantType").SetValue(GrantPermissionType.Granular);
                }
                finally
                {
                    grant.Destroy();
                }
            });
            gtk.Settle();

            Assert.Empty(errors);
        }
        finally
        {
            GLib.ExceptionManager.UnhandledException -= handler;
        }
    }

    /// <summary>
    /// The online check: "connect when available" shows the wait window for its one-second delay; closing the check
    /// at once hides that window.
    /// </summary>
    [Fact]
    public void ClosingTheOnlineCheckDuringItsConnectDelayHidesTheWaitWindow()
    {
        Start();
        var autoRefresh = gtk.Run(() => Kernel.OptionService.OptionExtension.CheckIsOnlineAutoRefresh);
        var entry = new Connection { Name = "Build server", ConnectionType = ConnectionType.SSHShell };
        try
        {
            var waiting = gtk.Run(() =>
            {
                var check = new CheckIsOnlineWindow(entry, entry, "127.0.0.1");
                Field<Gtk.Button>(check, "butConnectWhenAvailable").Click();
                check.Respond(Gtk.ResponseType.Close);
                check.Destroy();
                return Gtk.Window.ListToplevels().OfType<WaitProgressWindow>().Any(w => w.Visible);
            });

            Assert.False(waiting);
        }
        finally
        {
            gtk.Run(() =>
            {
                UIManager.HideWaitProgress();
                Kernel.OptionService.OptionExtension.CheckIsOnlineAutoRefresh = autoRefresh;
            });
        }
    }

    /// <summary>
    /// The cancellable wait: once its work ends it answers OK and its pulse timer stops.
    /// </summary>
    [Fact]
    public void TheCancellableWaitStopsItsPulseTimerWhenTheWorkEnds()
    {
        Start();
        var responses = new List<Gtk.ResponseType>();
        var wait = gtk.Run(() =>
        {
            var window = new CancellableWaitProgressWindow("Working", () => { }, null);
            window.Response += (_, args) => responses.Add(args.ResponseId);
            return window;
        });

        var answered = SpinWait.SpinUntil(() => gtk.Run(() => responses.Count > 0), TimeSpan.FromSeconds(10));
        var pulsing = gtk.Run(() =>
        {
            var timer = Field<System.Timers.Timer>(wait, "timer");
            var enabled = timer.Enabled;
            timer.Stop();
            wait.Destroy();
            return enabled;
        });

        Assert.True(answered);
        Assert.Equal([Gtk.ResponseType.Ok], responses);
        Assert.False(pulsing);
    }

    /// <summary>
    /// A new sub-entry at the top level, whose folder can't be changed: its editor's folder is the top level, not a
    /// folder named after the entry.
    /// </summary>
    [Fact]
    public void TheEditorOfATopLevelSubEntryShowsTheTopLevelAsItsFolder()
    {
        var entry = new Connection { Name = "Child session", ConnectionType = ConnectionType.SSHShell, ParentID = Guid.NewGuid().ToString() };
        var editor = OpenNewEntryEditor(entry);
        var folder = gtk.Run(() => Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single().CurrentGroup);
        gtk.Run(() => editor.Respond(Gtk.ResponseType.Cancel));

        Assert.True(string.IsNullOrEmpty(folder), folder);
    }
}
