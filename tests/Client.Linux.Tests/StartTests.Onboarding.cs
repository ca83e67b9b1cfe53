using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The onboarding's entries import, as the start runs the onboarding when the options ask for it (a first start runs it
/// the same way, before the main window's tree exists; this program's start isn't the first): the local data source
/// set up, the generic CSV import's rows handed on, and the data source the onboarding set up lists them once opened.
/// </summary>
public partial class StartTests
{
    [Fact]
    public void TheOnboardingsCsvImportAddsTheRowsToTheDataSourceItSetsUp()
    {
        Start();
        var local = ConnectionManager.DataSource;
        var file = Path.Combine(Directory.CreateTempSubdirectory("onboarding-csv").FullName, "hosts.csv");
        File.WriteAllText(file, "Name,Host,UserName\nOnboarded router,router.example,admin\nOnboarded switch,switch.example,operator\n");

        Later(() =>
        {
            Kernel.OptionService.Options.PromptOnboardingOnStartUp = true;
            ActionManager.BeginOnboarding();
        });
        var onboarding = NextDialog<Client.Windows.OnboardingWindow>();
        var page = gtk.Run(() => Field<Client.Controls.WebView>(onboarding, "webView"));
        Click(page, "post('navigateListener', 'LocalDataSource')");
        Click(page, "post('setupListener', 'LocalDataSource')");
        Click(page, "post('navigateListener', 'ImportEntries')");
        Click(page, "post('importEntriesListener', 'CSV')");

        var wizard = NextDialog<Client.Windows.Import.ImportGenericCsvWindow>();
        Later(() => Field<Gtk.Button>(wizard, "butBrowseFile").Click());
        var open = NextDialog<Gtk.FileChooserDialog>();
        gtk.Run(() => open.SetFilename(file));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => open.Filename) == file, TimeSpan.FromSeconds(10)));
        gtk.Run(() => open.Respond(Gtk.ResponseType.Accept));
        gtk.Run(() => Field<Gtk.Button>(wizard, "butPrimary").Click());
        gtk.Run(() => Field<Gtk.Button>(wizard, "butPrimary").Click());
        Later(() => Field<Gtk.Button>(wizard, "butPrimary").Click());
        Click(page, "finish()");
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !onboarding.Visible), TimeSpan.FromSeconds(30)));

        // The data source it set up is the default one, which a start opens; opened, it lists the rows.
        var set = gtk.Run(() => Assert.IsType<SQLiteConnectionDataSource>(Kernel.DataSourceService.GetDefaultDataSource()));
        Assert.NotEqual(local.ID, set.ID);
        SwitchTo(set.IDString);
        Assert.Equal([("Onboarded router", "router.example", "admin"), ("Onboarded switch", "switch.example", "operator")],
            gtk.Run(() => set.GetConnections().OrderBy(c => c.Name).Select(c => (c.Name, c.Host, c.HostUserName)).ToArray()));
        SwitchTo(local.IDString);
    }

    /// <summary>Clicks the onboarding page's button of that action once the page shows it, as a user does.</summary>
    void Click(Client.Controls.WebView page, string action)
    {
        var button = $"[...document.querySelectorAll('button')].find(b => b.getAttribute('onclick') == \"{action}\")";
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => page.EvaluateJavaScript($"!!{button}", out _)) == "true", TimeSpan.FromSeconds(30)), action);
        Later(() => page.ExecuteJavaScript(button + ".click()"));
    }
}
