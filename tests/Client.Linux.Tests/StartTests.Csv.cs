using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    [Fact]
    public void TheEntriesExportedToCsvAreWrittenToTheFileChosen()
    {
        Start();

        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell, Name = "Csv server", Host = "127.0.0.1" };
        gtk.Run(() =>
        {
            entry.RepositoryID = engine.RepositoryID;
            entry.IsPrivate = engine.IsPrivate;
            ConnectionManager.AddConnection(engine, entry);
        });
        var file = Path.Combine(Directory.CreateTempSubdirectory("export-csv").FullName, "entries.csv");

        // The Export (CSV) action on the vault: its confirmation, the export dialog (one entry or several), then the
        // save panel.
        gtk.Run(() => GLib.Idle.Add(() => { ActionStateManager.ExportAllConnectionsCsvState.Command(engine, window); return false; }));
        var confirmation = NextMessage("AreYouSureYouWantToExportAllEntries");
        gtk.Run(() => confirmation.Respond((Gtk.ResponseType)0));
        Gtk.Dialog options = null;
        Assert.True(SpinWait.SpinUntil(() => (options = gtk.Run(() => Gtk.Window.ListToplevels().OfType<Gtk.Dialog>().FirstOrDefault(d => d.Visible
            && d is Client.Windows.Export.ExportMultipleConnectionsWindow or Client.Windows.Export.ExportSingleConnectionWindow))) != null, TimeSpan.FromSeconds(30)));
        gtk.Run(() => options.Respond(Gtk.ResponseType.Ok));
        SaveAs(file);

        Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("Csv server"), TimeSpan.FromSeconds(30)));
        Assert.StartsWith("Name,Group,Host", File.ReadAllText(file));
        gtk.Run(() => ConnectionManager.DeleteConnection(engine.DataSource, entry));
    }
}
