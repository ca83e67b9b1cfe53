using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk.Extras.Tests;

namespace Client.Linux.Tests;

/// <summary>
/// The Linux start as Main runs it, on the GTK thread of a private display, in a new application folder (once per
/// test run): the client registers the services and loads the options (a first start adds the local data source),
/// then the main window opens on that data source and checks the registration: the free edition's trial is over, so
/// it says so, and the test closes the warning as a user would. The application folder holds the options a start
/// leaves (several instances allowed, as the program's other tests may be running), so the start isn't the first
/// (whose onboarding is a web page). The jobs then run from the main window's controls; each job's tests are a part of
/// this class in their own file (one class: the jobs share the one started program and run one after another).
/// </summary>
public partial class StartTests(GtkDisplay gtk)
{
    static Client.Windows.MainWindow window;
    static string home;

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

        window = gtk.Run(() =>
        {
            var client = new LinuxClient();
            Assert.True(client.Initialize([]));
            Assert.False(client.FirstLaunch);
            var main = new Client.Windows.MainWindow(client.FirstLaunch);
            main.Show();
            return main;
        });

        var warning = NextDialog<Gtk.Dialog>();
        Assert.Contains("TrialIsExpired", gtk.Run(() => string.Join(" ", Descendants(warning).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => UIManager.Ready && ConnectionManager.DataSource?.Engine != null), TimeSpan.FromSeconds(30)));
    }

    [Fact]
    public void MainOpensTheMainWindowOnTheLocalDataSourceBehindTheLicenceCheck()
    {
        Start();

        Assert.Same(window, UIManager.FrmMain);
        Assert.True(gtk.Run(() => window.Visible));
        Assert.StartsWith(home, Assert.IsType<SQLiteConnectionDataSource>(ConnectionManager.DataSource).Database);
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

    static IEnumerable<Gtk.Widget> Descendants(Gtk.Widget widget) =>
        widget is Gtk.Container container ? container.Children.SelectMany(c => Descendants(c).Prepend(c)) : [];
}
