using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk.Extras.Tests;

namespace Client.Linux.Tests;

/// <summary>
/// The Linux start as Main runs it, on the GTK thread of a private display, in a new application folder (once per
/// test run): the client registers the services and loads the options (a first start adds the local data source), an
/// entry is saved in that data source, then the main window opens on that data source and checks the registration: the free edition's trial is over, so
/// it says so, and the test closes the warning as a user would. The application folder holds the options a start
/// leaves (several instances allowed, as the program's other tests may be running), so the start isn't the first
/// (whose onboarding is a web page). The jobs then run from the main window's controls; each job's tests are a part of
/// this class in their own file (one class: the jobs share the one started program and run one after another); the
/// client's Shutdown ends the program once they have run.
/// </summary>
public partial class StartTests(GtkDisplay gtk) : IClassFixture<StartTests.End>
{
    static Client.Windows.MainWindow window;
    static string home;
    static LinuxClient client;
    static GtkDisplay display;
    static readonly TaskCompletionSource ended = new();

    void Start()
    {
        if (window != null)
        {
            return;
        }

        home = Directory.CreateTempSubdirectory("linux-start").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(home, "RemoteDesktopManager")).FullName, "RemoteDesktopManager.cfg"),
            "<?xml version=\"1.0\"?><Option><AllowMultiInstance>true</AllowMultiInstance></Option>");

        // Main's steps; its GTK loop runs nested in the display's until the client's Shutdown ends it (End).
        var started = new TaskCompletionSource<Client.Windows.MainWindow>();
        display = gtk;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            try
            {
                client = new LinuxClient();
                Assert.True(client.Initialize([]));
                Assert.False(client.FirstLaunch);

                // An entry saved in the local data source first, through its data layer (which creates the database; null: not saved).
                var local = ConnectionManager.DataSource;
                Assert.True(local.Initialize());
                Assert.NotNull(local.SaveConnection(new Connection { Name = "Saved first", ConnectionType = ConnectionType.SSHShell, RepositoryID = local.Engine.RepositoryID }, local.Engine));

                var main = new Client.Windows.MainWindow(client.FirstLaunch);
                main.Show();
                started.SetResult(main);
            }
            catch (Exception e)
            {
                started.SetException(e);
                return false;
            }

            Gtk.Application.Run();
            ended.SetResult();
            return false;
        }));
        window = started.Task.WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult();

        var warning = NextDialog<Gtk.Dialog>();
        Assert.Contains("TrialIsExpired", gtk.Run(() => string.Join(" ", Descendants(warning).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => UIManager.Ready && ConnectionManager.DataSource?.Engine != null), TimeSpan.FromSeconds(30)));
    }

    /// <summary>Ends the started program through the client's Shutdown once the class's tests have run.</summary>
    public sealed class End : IDisposable
    {
        public void Dispose()
        {
            if (client != null)
            {
                display.Run(client.Shutdown);
                Assert.True(ended.Task.Wait(TimeSpan.FromSeconds(10)), "Main's loop didn't end");
            }
        }
    }

    [Fact]
    public void MainOpensTheMainWindowOnTheLocalDataSourceBehindTheLicenceCheck()
    {
        Start();

        Assert.Same(window, UIManager.FrmMain);
        Assert.True(gtk.Run(() => window.Visible));
        Assert.StartsWith(home, Assert.IsType<SQLiteConnectionDataSource>(ConnectionManager.DataSource).Database);
        // The main window loaded the entry saved before the start from the data source; its navigation tree lists, in
        // the entries' place, the licence check's one row (no serial is registered).
        Assert.Contains("Saved first", gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Select(c => c.Name).ToArray()));
        Assert.Equal(["lblNoEnterpriseLicenseFound"], gtk.Run(TreeRows));
    }

    [Fact]
    public void TheAddButtonStaysOffWithoutALicence()
    {
        Start();

        Assert.False(gtk.Run(() => ActionStateManager.AddEntryState.Enabled(window, new ConnectionControlStates(EngineCurrencyManager.CurrentUIEngine, window))));
        gtk.Run(() => Field<Gtk.Button>(window, "butAdd").Click());
        gtk.Settle();
        Assert.DoesNotContain(gtk.Run(() => Gtk.Window.ListToplevels().Where(w => w.Visible).ToArray()), w => w is Gtk.Dialog);
    }

    [Fact]
    public void TheEntryEditorSavesANewEntryToTheLocalDataSource()
    {
        Start();

        // The add action's steps once a type is chosen (ActionManager.AddEntry), past its licence-gated button.
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        var editor = NextDialog<Client.Windows.ConnectionSettings.BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Build server";
            // The SSH page requires a host (TheHostIsRequired).
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings.SshShellConnectionSettingsGeneralView>().Single(), "txtHost").Text = "127.0.0.1";
            Field<Gtk.Button>(editor, "butSave").Click();
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID && c.Name == "Build server")), TimeSpan.FromSeconds(30)));

        // The refresh after the add checks the registration again; its warning is closed as at the start.
        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }

    T NextDialog<T>() where T : Gtk.Window
    {
        T dialog = null;
        Assert.True(SpinWait.SpinUntil(() => (dialog = gtk.Run(() => Gtk.Window.ListToplevels().OfType<T>().FirstOrDefault(d => d.Visible))) != null, TimeSpan.FromSeconds(30)),
            typeof(T).Name + " didn't open; open: " + gtk.Run(() => string.Join(", ", Gtk.Window.ListToplevels().Where(w => w.Visible).Select(w => w.GetType().Name + " " + string.Join(" ", Descendants(w).OfType<Gtk.Label>().Select(l => l.Text))))));
        return dialog;
    }

    static T Field<T>(object owner, string name)
    {
        for (var type = owner.GetType(); type != null; type = type.BaseType)
        {
            if (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) is { } field)
            {
                return (T)field.GetValue(owner);
            }
        }

        throw new MissingFieldException(owner.GetType().Name, name);
    }

    // The rows of the main window's navigation tree (its model's Name column).
    static List<string> TreeRows()
    {
        var names = new List<string>();
        ((Gtk.TreeView)window.CurrentAllConnectionTree).Model.Foreach((model, _, iter) =>
        {
            names.Add((string)model.GetValue(iter, (int)Client.Views.Controls.ConnectionTreeView.ConnectionTreeViewColumnID.Name));
            return false;
        });
        return names;
    }

    static IEnumerable<Gtk.Widget> Descendants(Gtk.Widget widget) =>
        widget is Gtk.Container container ? container.Children.SelectMany(c => Descendants(c).Prepend(c)) : [];
}
