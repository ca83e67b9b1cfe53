using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    Connection SavedEntry(ConnectionEngine engine, string name)
    {
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell, Name = name, Host = "127.0.0.1" };
        gtk.Run(() =>
        {
            entry.RepositoryID = engine.RepositoryID;
            entry.IsPrivate = engine.IsPrivate;
            ConnectionManager.AddConnection(engine, entry);
        });
        return entry;
    }

    // The save panel drops an Accept that comes while it is still changing folder (nothing is saved and it stays open):
    // it is answered once it shows the folder, as a user answers it.
    void SaveAs(string file)
    {
        var save = NextDialog<Gtk.FileChooserDialog>();
        gtk.Run(() =>
        {
            save.SetCurrentFolder(Path.GetDirectoryName(file));
            save.CurrentName = Path.GetFileName(file);
        });
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => save.CurrentFolder) == Path.GetDirectoryName(file), TimeSpan.FromSeconds(30)));
        gtk.Run(() => save.Respond(Gtk.ResponseType.Accept));
    }

    [Fact]
    public void TheEntriesExportedToHtmlAreWrittenToTheFileChosen()
    {
        Start();

        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);
        var entry = SavedEntry(engine, "Html server");
        var file = Path.Combine(Directory.CreateTempSubdirectory("export-html").FullName, "entries.html");

        // The Export (HTML) action on the vault: its confirmation, the export dialog, then the save panel.
        gtk.Run(() => GLib.Idle.Add(() => { ActionStateManager.ExportAllConnectionsHtmlState.Command(engine, window); return false; }));
        var confirmation = NextMessage("AreYouSureYouWantToExportAllEntries");
        gtk.Run(() => confirmation.Respond((Gtk.ResponseType)0));
        Gtk.Dialog options = null;
        Assert.True(SpinWait.SpinUntil(() => (options = gtk.Run(() => Gtk.Window.ListToplevels().OfType<Gtk.Dialog>().FirstOrDefault(d => d.Visible
            && d is Client.Windows.Export.ExportMultipleConnectionsWindow or Client.Windows.Export.ExportSingleConnectionWindow))) != null, TimeSpan.FromSeconds(30)));
        gtk.Run(() => options.Respond(Gtk.ResponseType.Ok));
        SaveAs(file);

        Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("Html server"), TimeSpan.FromSeconds(30)));
        Assert.Contains("<html", File.ReadAllText(file), StringComparison.OrdinalIgnoreCase);
        gtk.Run(() => ConnectionManager.DeleteConnection(engine.DataSource, entry));
    }

    [Fact]
    public void TheVaultExportedAsJsonIsReadByTheJsonImport()
    {
        Start();

        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);
        var entry = SavedEntry(engine, "Json server");
        var file = Path.Combine(Directory.CreateTempSubdirectory("export-json").FullName, "entries.json");

        // The Export (JSON) action on the vault: its confirmation, the export options, then the save panel.
        gtk.Run(() => GLib.Idle.Add(() => { ActionStateManager.ExportAllConnectionsState.Command(engine, window); return false; }));
        var confirmation = NextMessage("AreYouSureYouWantToExportAllEntries");
        gtk.Run(() => confirmation.Respond((Gtk.ResponseType)0));
        var options = NextDialog<Client.Windows.Export.SelectExportModeWindow>();
        gtk.Run(() => options.Respond(Gtk.ResponseType.Ok));
        SaveAs(file);

        Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("Json server"), TimeSpan.FromSeconds(30)));
        // The main thread writes the file in one call (ImportExportService.ExportToRDMFile): its next turn comes once the
        // whole file is written.
        gtk.Run(() => 0);
        Assert.Contains(JsonImportManager.Import(engine, file, null).Connections, c => c.ID == entry.ID && c.Name == "Json server");
        gtk.Run(() => ConnectionManager.DeleteConnection(engine.DataSource, entry));
    }

    [Fact]
    public void ARemminaFileImportedIsLinkedAsAVncEntryOpeningIt()
    {
        Start();

        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);
        var file = Path.Combine(Directory.CreateTempSubdirectory("remmina").FullName, "lab-vnc.remmina");
        File.WriteAllText(file, "[remmina]\nname=Lab\nprotocol=VNC\nserver=127.0.0.1:5900\n");

        // The Remmina import action: the file added through the open panel, then the import dialog confirmed.
        gtk.Run(() => GLib.Idle.Add(() => { ActionStateManager.ImportRemminaState.Command(engine, window); return false; }));
        var import = NextDialog<Client.Windows.SelectImportFileWindow>();
        gtk.Run(() => GLib.Idle.Add(() => { Descendants(import).OfType<Gtk.Button>().Single(b => b.Name == "butAdd").Click(); return false; }));
        var open = NextDialog<Gtk.FileChooserDialog>();
        gtk.Run(() => open.SetFilename(file));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => open.Filename) == file, TimeSpan.FromSeconds(30)));
        gtk.Run(() => open.Respond(Gtk.ResponseType.Accept));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => import.FilesList.Length == 1), TimeSpan.FromSeconds(30)));
        gtk.Run(() => import.Respond(Gtk.ResponseType.Accept));

        Connection linked = null;
        Assert.True(SpinWait.SpinUntil(() => (linked = gtk.Run(() => engine.DataSource.GetConnections().FirstOrDefault(c => c.Name == "lab-vnc"))) != null, TimeSpan.FromSeconds(30)));
        Assert.Equal((ConnectionType.VNC, file), (linked.ConnectionType, linked.VNC.ConfigFileName));
        // The VNC connector opens such an entry from its file (VNCConnector.Connect's configuration-file branch).
        Assert.Equal(Daldevel.Hub.Interoperability.Common.VNCType.TigerVNC, linked.VNC.VNCType);
        var warning = NextMessage("TrialIsExpired");
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
        gtk.Run(() => ConnectionManager.DeleteConnection(engine.DataSource, linked));
    }
}
