using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Windows;
using Client.Windows.DataSources;
using Client.Windows.Messages;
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
    [Fact]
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
        // Each load asks for a master key for its file, as an XML file data source with none does (the user sets none), and
        // checks the registration (its warning closed as at the start). The first offers the deprecated drive's migration to
        // the personal Hub: the user says yes, sees the drive's files listed in its window (signed in again), and cancels.
        string[] listed = null;
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() =>
        {
            var open = Gtk.Window.ListToplevels().Where(w => w.Visible).OfType<Gtk.Dialog>().ToArray();
            foreach (var dialog in open)
            {
                switch (dialog)
                {
                    case MigrateDODToHubPersonalWindow migration:
                        var files = new List<string>();
                        Field<Gtk.ListStore>(migration, "storeSelectDataSources").Foreach((model, _, row) => { files.Add((string)model.GetValue(row, 0)); return false; });
                        listed = files.ToArray();
                        Field<Gtk.Button>(migration, "butCancel").Click();
                        break;
                    case DontAskAgainActionsMessageDialog question:
                        question.Respond(0);
                        break;
                    case ChangeMasterKeyWindow or ActionsMessageDialog:
                        dialog.Respond(dialog is ChangeMasterKeyWindow ? Gtk.ResponseType.Cancel : Gtk.ResponseType.Ok);
                        break;
                }
            }

            return open.Length == 0 && listed != null && UIManager.Ready
                && ConnectionManager.DataSource is DaldevelOnlineDriveConnectionDataSource { IsLogged: true, Client.IsLogged: true } && ConnectionManager.DataSource.Engine.Connections.Length > 0;
        }), TimeSpan.FromSeconds(60)), "open: " + gtk.Run(() => string.Join(", ", Gtk.Window.ListToplevels().Where(w => w.Visible).Select(w => w.GetType().Name))));
        Assert.Equal(["team.dod"], listed);
        Assert.Equal(["Drive mail", "Drive web"], gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Select(c => c.Name).Order().ToArray()));
        SwitchTo(local.IDString);
    }
}
