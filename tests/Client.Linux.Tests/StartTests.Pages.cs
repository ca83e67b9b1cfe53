using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The SFTP and SCP entries' own pages in the entry editor: each saves the host and user typed on it into the
    /// entry's settings of its kind (Ftp for SFTP, Scp for SCP).
    /// </summary>
    [Theory]
    [InlineData(ConnectionType.Sftp)]
    [InlineData(ConnectionType.Scp)]
    public void TheEntryEditorSavesAFileTransferEntrysPage(ConnectionType kind)
    {
        Start();

        var entry = new Connection { ConnectionType = kind };
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        var editor = NextDialog<BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Files " + kind;
            Gtk.Widget page = kind == ConnectionType.Sftp
                ? Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.NativeSFTPConnectionSettingsView>().Single()
                : Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.FileBrowser.NativeSCPConnectionSettingsView>().Single();
            Field<Gtk.Entry>(page, "txtHost").Text = "files.example";
            Field<Gtk.Entry>(page, "txtUsername").Text = "deploy";
            Field<Gtk.Button>(editor, "butSave").Click();
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID && (kind == ConnectionType.Sftp
            ? c.Ftp.Host == "files.example" && c.Ftp.UserName == "deploy"
            : c.Scp.Host == "files.example" && c.Scp.UserName == "deploy"))), TimeSpan.FromSeconds(30)));

        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }
}
