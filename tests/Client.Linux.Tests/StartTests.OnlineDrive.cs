using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// An online drive data source added through File > Data Sources and made current, against stubs/HubServer (its sign-in
/// service and the drive, at the addresses a run sets: StartTests.HubServer.cs): the user signs in at the browser, and
/// the data source lists the entries of its file on the drive.
/// </summary>
public partial class StartTests
{
    [Fact(Skip = "not done: once loaded, the deprecated drive opens its migration to the personal Hub (DODMigrationManager), whose window lists the drive's data sources (GetDriveDataSources, not served) and signs in again, refused (401)")]
    public void AnOnlineDriveDataSourceSignsInAndListsTheEntriesOfItsDriveFile()
    {
        Start();
        var local = ConnectionManager.DataSource;
        var drive = Directory.CreateTempSubdirectory("drive").FullName;
        // The drive's file as the data source writes one (its protected, compressed XML).
        var write = typeof(BaseXmlConnectionDataSource).GetMethod("WriteXml", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        File.WriteAllText(Path.Combine(drive, "team.dod"), (string)write.Invoke(new DaldevelOnlineDriveConnectionDataSource(), [new Connection[]
        {
            new() { Name = "Drive web", ConnectionType = ConnectionType.SSHShell },
            new() { Name = "Drive mail", ConnectionType = ConnectionType.SSHShell },
        }]));
        StartHubServer("driveuser@example.test", "--drive", drive);
        var opened = StandInBrowser();

        Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
        var manager = NextDialog<DataSourceOptionsWindow>();
        Later(() => Field<Gtk.Button>(manager, "butAdd").Click());
        var add = NextDialog<AddDataSourceWindow>();
        gtk.Run(() =>
        {
            var types = Field<Gtk.FlowBox>(add, "fbDataSources");
            types.SelectChild(types.Children.OfType<DataSourceEntry>().First(e => e.DataSource is DaldevelOnlineDriveConnectionDataSource));
            Field<Gtk.Button>(add, "butOk").Click();
        });
        var editor = NextDialog<DataSourceWindow>();
        gtk.Run(() =>
        {
            var view = Descendants(editor).OfType<DODConnectionView>().Single();
            Field<Gtk.Entry>(view, "txtName").Text = "Team drive";
            Field<Gtk.Entry>(view, "txtUsername").Text = "driveuser@example.test";
            Field<Gtk.Entry>(view, "txtFilename").Text = "team.dod";
            Named(editor, "lblSave").Click();
        });
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !editor.Visible && manager.CurrentDataSource is DaldevelOnlineDriveConnectionDataSource), TimeSpan.FromSeconds(10)));
        Later(() => Named(manager, "butOk").Click());

        SignInAtBrowser(opened, "driveuser@example.test");
        // Loaded, the data source asks for a master key for its file, as an XML file data source with none does; the user sets none.
        var masterKey = NextDialog<ChangeMasterKeyWindow>();
        gtk.Run(() => masterKey.Respond(Gtk.ResponseType.Cancel));
        Loaded(() => ConnectionManager.DataSource is DaldevelOnlineDriveConnectionDataSource { IsLogged: true } && ConnectionManager.DataSource.Engine.Connections.Length > 0);
        Assert.Equal(["Drive mail", "Drive web"], gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Select(c => c.Name).Order().ToArray()));
        SwitchTo(local.IDString);
    }
}
