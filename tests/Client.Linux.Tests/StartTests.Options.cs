using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The preferences and the export and import of the entries, in the started program: each through the main menu's
/// action and the windows it opens, as a user answers them.
/// </summary>
public partial class StartTests
{
    [Fact]
    public void ThePreferencesSaveAChangedOptionThatTheNextStartLoads()
    {
        Start();

        var checkUpdates = gtk.Run(() => Kernel.OptionService.Options.CheckForUpdateAtStartup);
        // The ribbon's Preferences button (the main menu manager's Options item).
        gtk.Run(() => ((Gtk.Button)((Gtk.ToolItem)UIManager.MainMenuManager.MnuOptions.Widget).Child).Click());
        var preferences = NextDialog<Client.Windows.PreferencesWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.CheckButton>(Descendants(preferences).OfType<Client.Views.Preferences.GeneralPreferences.ApplicationStartGeneralPreferencesView>().Single(), "chkCheckUpdates").Active = !checkUpdates;
            Descendants(preferences).OfType<Gtk.Button>().Single(b => b.Name == "lblClose").Click();
        });

        // The next start reads the options file of the application folder (OptionManager.LoadOptions: the option service).
        gtk.Run(Kernel.OptionService.LoadOptions);
        Assert.Equal(!checkUpdates, gtk.Run(() => Kernel.OptionService.Options.CheckForUpdateAtStartup));
        Assert.DoesNotContain(gtk.Run(() => Gtk.Window.ListToplevels().Where(w => w.Visible).ToArray()), w => w is Client.Windows.PreferencesWindow);
    }

    [Fact]
    public void TheEntriesExportedToAnRdmFileImportBack()
    {
        Start();

        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell, Name = "Exported server", Host = "127.0.0.1" };
        gtk.Run(() =>
        {
            entry.RepositoryID = engine.RepositoryID;
            entry.IsPrivate = engine.IsPrivate;
            ConnectionManager.AddConnection(engine, entry);
        });
        var file = Path.Combine(Directory.CreateTempSubdirectory("export").FullName, "entries.rdm");

        // The Export (.rdm XML) action on the vault (its button needs a selection, which the licence check's tree has
        // none of): its confirmation, the export options, then the save panel.
        gtk.Run(() => GLib.Idle.Add(() => { ActionStateManager.ExportAllConnectionsXmlState.Command(engine, window); return false; }));
        var confirmation = NextMessage("AreYouSureYouWantToExportAllEntries");
        gtk.Run(() => confirmation.Respond((Gtk.ResponseType)0));
        var options = NextDialog<Client.Windows.Export.SelectExportModeWindow>();
        gtk.Run(() => options.Respond(Gtk.ResponseType.Ok));
        SaveAs(file);
        Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("Exported server"), TimeSpan.FromSeconds(30)));

        gtk.Run(() => ConnectionManager.DeleteConnection(engine.DataSource, entry));
        Assert.DoesNotContain(gtk.Run(() => engine.DataSource.GetConnections()), c => c.ID == entry.ID);

        // The Import action behind its licence-gated button: the file is added through the open panel, then the list
        // confirmed.
        gtk.Run(() => GLib.Idle.Add(() => { ActionStateManager.ImportConnectionState.Command(engine, window); return false; }));
        var import = NextDialog<Client.Windows.SelectImportFileWindow>();
        gtk.Run(() => GLib.Idle.Add(() => { Descendants(import).OfType<Gtk.Button>().Single(b => b.Name == "butAdd").Click(); return false; }));
        var open = NextDialog<Gtk.FileChooserDialog>();
        gtk.Run(() => open.SetFilename(file));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => open.Filename) == file, TimeSpan.FromSeconds(30)));
        gtk.Run(() => open.Respond(Gtk.ResponseType.Accept));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => import.FilesList.Length == 1), TimeSpan.FromSeconds(30)));
        gtk.Run(() => import.Respond(Gtk.ResponseType.Accept));

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => engine.DataSource.GetConnections().Any(c => c.ID == entry.ID && c.Name == "Exported server")), TimeSpan.FromSeconds(30)));

        // The refresh after the import checks the registration again; its warning is closed as at the start.
        var warning = NextMessage("TrialIsExpired");
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }

    Client.Windows.Messages.ActionsMessageDialog NextMessage(string text)
    {
        Client.Windows.Messages.ActionsMessageDialog dialog = null;
        Assert.True(SpinWait.SpinUntil(() => (dialog = gtk.Run(() => Gtk.Window.ListToplevels().OfType<Client.Windows.Messages.ActionsMessageDialog>()
            .FirstOrDefault(d => d.Visible && Descendants(d).OfType<Gtk.Label>().Any(l => l.Text.Contains(text))))) != null, TimeSpan.FromSeconds(30)),
            text + " wasn't shown; open: " + gtk.Run(() => string.Join(", ", Gtk.Window.ListToplevels().Where(w => w.Visible && w is not Client.Windows.MainWindow).Select(w => w.GetType().Name + " " + string.Join(" ", Descendants(w).OfType<Gtk.Label>().Select(l => l.Text))))));
        return dialog;
    }
}
