using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Windows;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// A personal Hub data source (the read-only legacy kind the New data source dialog lists) added through File > Data
/// Sources and made current, against stubs/HubServer (its sign-in service and the personal Hub, at the addresses a run
/// sets: StartTests.HubServer.cs): the user signs in at the browser, keeps it read-only when the migration check asks,
/// and the data source lists the two entries on the server (encrypted with the account's data key).
/// </summary>
public partial class StartTests
{
    [Fact]
    public void AHubPersonalDataSourceSignsInAndListsItsEntriesReadOnly()
    {
        Start();
        var local = ConnectionManager.DataSource;
        var dataKey = Managed.GenerateKey();
        var entries = Directory.CreateTempSubdirectory("personal-entries").FullName;
        foreach (var name in new[] { "Personal web", "Personal mail" })
        {
            var entry = new Connection { Name = name, ConnectionType = ConnectionType.SSHShell };
            File.WriteAllText(Path.Combine(entries, entry.ID.ToString()), Convert.ToBase64String(Managed.Encrypt(JsonManager.SaveObjectToString(entry), dataKey)));
        }

        StartHubServer("personaluser@example.test", "--data-key", Convert.ToBase64String(dataKey), "--personal-entries", entries);
        var opened = StandInBrowser();

        Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
        var manager = NextDialog<DataSourceOptionsWindow>();
        Later(() => Field<Gtk.Button>(manager, "butAdd").Click());
        var add = NextDialog<AddDataSourceWindow>();
        gtk.Run(() =>
        {
            var types = Field<Gtk.FlowBox>(add, "fbDataSources");
            types.SelectChild(types.Children.OfType<DataSourceEntry>().First(e => e.DataSource is HubPersonalConnectionDataSource));
            Field<Gtk.Button>(add, "butOk").Click();
        });
        var editor = NextDialog<DataSourceWindow>();
        gtk.Run(() =>
        {
            var view = Descendants(editor).OfType<HubPersonalConnectionView>().Single();
            Field<Gtk.Entry>(view, "txtName").Text = "Personal hub";
            Field<Gtk.Entry>(view, "txtUsername").Text = "personaluser@example.test";
            Named(editor, "lblSave").Click();
        });
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !editor.Visible && manager.CurrentDataSource is HubPersonalConnectionDataSource), TimeSpan.FromSeconds(10)));
        Later(() => Named(manager, "butOk").Click());

        // Signed in, the migration check finds the personal Hub not migrated and asks; the user keeps this one, read-only.
        SignInAtBrowser(opened, "personaluser@example.test");
        Gtk.Button keep = null;
        Assert.True(SpinWait.SpinUntil(() => (keep = gtk.Run(() => Gtk.Window.ListToplevels().Where(w => w.Visible).SelectMany(w => Descendants(w)).OfType<Gtk.Button>()
            .FirstOrDefault(b => b.Label == "butContinueReadOnly"))) != null, TimeSpan.FromSeconds(30)));
        gtk.Run(keep.Click);
        Loaded(() => ConnectionManager.DataSource is HubPersonalConnectionDataSource { IsLogged: true } && ConnectionManager.DataSource.Engine.Connections.Length > 0);
        Assert.Equal(["Personal mail", "Personal web"], gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Select(c => c.Name).Order().ToArray()));
        SwitchTo(local.IDString);
    }
}
