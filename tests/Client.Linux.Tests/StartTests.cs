using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk.Extras.Tests;

namespace Client.Linux.Tests;

/// <summary>
/// The Linux start as Main runs it, on the GTK thread of a private display, in a new application folder: the client
/// registers the services and loads the options (a first start adds the local data source), then the main window
/// opens on that data source and checks the registration: the free edition's trial is over, so it says so, and the
/// test closes the warning as a user would. The application folder holds the log a start leaves, so
/// the start isn't the first (whose onboarding is a web page).
/// </summary>
public class StartTests(GtkDisplay gtk)
{
    [Fact]
    public void MainOpensTheMainWindowOnTheLocalDataSourceBehindTheLicenceCheck()
    {
        var home = Directory.CreateTempSubdirectory("linux-start").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(home, "RemoteDesktopManager")).FullName, "RemoteDesktopManager.log"), "");

        var window = gtk.Run(() =>
        {
            var client = new LinuxClient();
            Assert.True(client.Initialize([]));
            Assert.False(client.FirstLaunch);
            var main = new Client.Windows.MainWindow(client.FirstLaunch);
            main.Show();
            return main;
        });

        var warning = NextDialog();
        Assert.Contains("TrialIsExpired", gtk.Run(() => string.Join(" ", Labels(warning))));
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => UIManager.Ready && ConnectionManager.DataSource?.Engine != null), TimeSpan.FromSeconds(30)));
        Assert.Same(window, UIManager.FrmMain);
        Assert.True(gtk.Run(() => window.Visible));
        Assert.StartsWith(home, Assert.IsType<SQLiteConnectionDataSource>(ConnectionManager.DataSource).Database);
    }

    Gtk.Dialog NextDialog()
    {
        Gtk.Dialog dialog = null;
        Assert.True(SpinWait.SpinUntil(() => (dialog = gtk.Run(() => Gtk.Window.ListToplevels().OfType<Gtk.Dialog>().FirstOrDefault(d => d.Visible))) != null, TimeSpan.FromSeconds(30)));
        return dialog;
    }

    static IEnumerable<string> Labels(Gtk.Widget widget) => widget switch
    {
        Gtk.Label label => [label.Text],
        Gtk.Container container => container.Children.SelectMany(Labels),
        _ => [],
    };
}
