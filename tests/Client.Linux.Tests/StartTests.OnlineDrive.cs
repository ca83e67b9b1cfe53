using Client.Views.Connections.ConnectionSettings;
using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;
using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Views.Preferences.AdvancedPreferences;
using Client.Windows;
using Client.Windows.ConnectionSettings;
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
/// the data source lists the entries of its file on the drive. With the Preferences > Advanced "legacy online drive API"
/// check box off (the drive's API) and then on (the file's own address), entries added there are written to the drive's
/// file and listed again after a switch away and back, and one deleted is gone after the switch.
/// </summary>
public partial class StartTests
{
    [Fact]
    public void AnOnlineDriveDataSourceSignsInListsTheEntriesOfItsDriveFileAndSavesAddedAndDeletedOnes()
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
        // Later loads: the user says no to the migration.
        string[] listed = null;
        void DriveLoaded(Func<bool> done) => Assert.True(SpinWait.SpinUntil(() => gtk.Run(() =>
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
                        question.Respond(listed == null ? 0 : 1);
                        break;
                    case ChangeMasterKeyWindow or ActionsMessageDialog:
                        dialog.Respond(dialog is ChangeMasterKeyWindow ? Gtk.ResponseType.Cancel : Gtk.ResponseType.Ok);
                        break;
                }
            }

            return open.Length == 0 && listed != null && UIManager.Ready
                && ConnectionManager.DataSource is DaldevelOnlineDriveConnectionDataSource { IsLogged: true, Client.IsLogged: true } && ConnectionManager.DataSource.Engine.Connections.Length > 0 && done();
        }), TimeSpan.FromSeconds(60)), "open: " + gtk.Run(() => string.Join(", ", Gtk.Window.ListToplevels().Where(w => w.Visible).Select(w => w.GetType().Name))));
        DriveLoaded(() => true);
        Assert.Equal(["team.dod"], listed);
        string[] Listed() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Select(c => c.Name).Order().ToArray());
        Assert.Equal(["Drive mail", "Drive web"], Listed());

        var driveId = gtk.Run(() => ConnectionManager.DataSource.IDString);
        var read = typeof(BaseXmlConnectionDataSource).GetMethod("ReadXml", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        void SwitchAwayAndBack()
        {
            SwitchTo(local.IDString);
            Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
            var sources = NextDialog<DataSourceOptionsWindow>();
            gtk.Run(() =>
            {
                sources.CurrentDataSourceId = driveId;
                Named(sources, "butOk").Click();
            });
            DriveLoaded(() => ConnectionManager.DataSource.IDString == driveId);
        }

        foreach (var legacy in new[] { false, true })
        {
            // The ribbon's Preferences button: the Advanced page's check box.
            gtk.Run(() => ((Gtk.Button)((Gtk.ToolItem)UIManager.MainMenuManager.MnuOptions.Widget).Child).Click());
            var preferences = NextDialog<PreferencesWindow>();
            gtk.Run(() =>
            {
                Field<Gtk.CheckButton>(Descendants(preferences).OfType<AdvancedPreferencesView>().Single(), "chkUseLegacyOnlineDriveApi").Active = legacy;
                Descendants(preferences).OfType<Gtk.Button>().Single(b => b.Name == "lblClose").Click();
            });

            // Two entries added, through the add action's steps (past its licence-gated button) and the entry editor.
            var added = legacy ? new[] { "Legacy web", "Legacy mail" } : new[] { "Api web", "Api mail" };
            var expected = Listed().Concat(added).Order().ToArray();
            foreach (var name in added)
            {
                var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
                Later(() =>
                {
                    entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
                    ActionManager.PrepareAddConnection(window, entry);
                    ActionManager.AddConnection(entry, true, true, false);
                });
                var entryEditor = NextDialog<BaseConnectionSettingsWindow>();
                gtk.Run(() =>
                {
                    Field<Gtk.Entry>(Descendants(entryEditor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = name;
                    Field<Gtk.Entry>(Descendants(entryEditor).OfType<SshShellConnectionSettingsGeneralView>().Single(), "txtHost").Text = "10.0.0.5";
                    Field<Gtk.Button>(entryEditor, "butSave").Click();
                });
                DriveLoaded(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID));
            }

            // Away and back: both listed, and the drive's file holds them.
            SwitchAwayAndBack();
            Assert.Equal(expected, Listed());
            Assert.Equal(expected, ((Connection[])read.Invoke(new DaldevelOnlineDriveConnectionDataSource(), [File.ReadAllText(Path.Combine(drive, "team.dod"))])).Select(c => c.Name).Order());

            // One deleted, through the delete action's steps: gone after the switch.
            var deleted = gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Single(c => c.Name == added[1]));
            var question = Run<ActionsMessageDialog>(() => ActionStateManager.DeleteConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(deleted)));
            gtk.Run(() => Descendants(question).OfType<Gtk.Button>().Single(b => b.Label == "lblYes").Click());
            DriveLoaded(() => ConnectionManager.DataSource.Engine.Connections.All(c => c.ID != deleted.ID) && !Gtk.Window.ListToplevels().OfType<WaitProgressWindow>().Any(w => w.Visible));
            SwitchAwayAndBack();
            Assert.Equal(expected.Where(n => n != added[1]), Listed());
        }

        gtk.Run(() => Kernel.OptionService.Options.LegacyOnlineDriveApi = false);
        SwitchTo(local.IDString);
    }
}
