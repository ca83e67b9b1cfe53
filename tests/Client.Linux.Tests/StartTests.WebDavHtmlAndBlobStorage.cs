using Client.Interfaces;
using Client.Tests;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A WebDAV entry opened as the FTP entry is (its kind's connector): the WebDAV file view opens in a tab, connects to
    /// lighttpd's WebDAV module and lists the entry's folder, with the file put there.
    /// </summary>
    [Fact]
    public async Task AWebDavEntryListsItsFolderFromLighttpd()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        Directory.CreateDirectory(Path.Combine(peers.Dir, "dav"));
        File.WriteAllText(Path.Combine(peers.Dir, "dav", "listed.txt"), "listed");

        var connection = new Connection { ConnectionType = ConnectionType.WebDav, Name = "Open WebDAV", OpenEmbedded = true };
        connection.WebDav.Host = "127.0.0.1";
        connection.WebDav.Port = peers.WebDavPort;
        connection.WebDav.UserName = Peers.User;
        connection.WebDav.Password = peers.Password;
        connection.WebDav.Directory = "dav";
        var view = gtk.Run(() =>
        {
            var result = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType).CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
            return Assert.IsType<EmbeddedWebDavView>(((IFormConnectionContainer)Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer).EmbeddedView);
        });
        Assert.True(SpinWait.SpinUntil(() => Listed(view).Contains("listed.txt"), TimeSpan.FromSeconds(30)), Listed(view));
        Assert.Equal("/dav", gtk.Run(() => view.CurrentListPath));
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }

    /// <summary>An HTML editor document opened through its kind's connector: its tab's web view shows the document's page.</summary>
    [Fact]
    public void AnHtmlEditorDocumentShowsItsPage()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.Document, Name = "Notes page", OpenEmbedded = true };
        entry.Document.DocumentType = DocumentConnectionType.HtmlEditor;
        entry.Document.DocumentDataMode = DocumentDataMode.Embedded;
        entry.Document.Data = System.Text.Encoding.UTF8.GetBytes("<html><head><title>Shown page</title></head><body>notes</body></html>");

        var view = gtk.Run(() =>
        {
            var result = Kernel.DocumentTypeService.Find(entry.Document.DocumentType, entry.Document.ConnectionSubType).CreateConnector(entry, OpenConnectionMode.Default).Connect(entry, OpenConnectionMode.Default, null);
            return Assert.IsType<EmbeddedHTMLEditorView>(((IFormConnectionContainer)Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer).EmbeddedView);
        });
        string title = null;
        Assert.True(SpinWait.SpinUntil(() => (title = gtk.Run(() => view.WebView.EvaluateJavaScript("document.title", out _))) == "Shown page", TimeSpan.FromSeconds(30)), title);
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }
    /// <summary>
    /// An Azure Blob storage entry on the local storage emulator, where none listens (127.0.0.1:10000): opening it through its
    /// kind's connector, its view tries the account (on the GTK thread, with the client's retries), shows the error the
    /// code gives and opens no tab.
    /// </summary>
    [Fact]
    public void AnUnreachableAzureBlobStorageAccountShowsTheError()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.AzureBlobStorage, Name = "Blob store", OpenEmbedded = true };
        entry.AzureStorage.AccountName = "cltestnoaccount";
        entry.AzureStorage.AccountSharedKey = Convert.ToBase64String(new byte[64]);
        entry.AzureStorage.UseDevelopmentStorage = true;

        object result = entry;
        var started = false;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            started = true;
            result = Kernel.ConnectionTypeService.FindConnector(entry.ConnectionType, entry.ConnectionSubType).CreateConnector(entry, OpenConnectionMode.Default).Connect(entry, OpenConnectionMode.Default, null);
            return false;
        }));
        // The client's five retries hold the GTK thread (about 25 s, up to a minute under load); it answers again once the error shows.
        Assert.True(SpinWait.SpinUntil(() => started, TimeSpan.FromSeconds(30)));
        Assert.True(SpinWait.SpinUntil(() => { try { return gtk.Run(() => true); } catch (TimeoutException) { return false; } }, TimeSpan.FromSeconds(180)));
        var error = NextMessage("ConnectionCannotOpenedCurrentConfiguration");
        Assert.Contains("ConnectionCannotOpenedCurrentConfiguration", gtk.Run(() => string.Join(" ", Descendants(error).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => error.Respond(Gtk.ResponseType.Ok));
        Assert.True(SpinWait.SpinUntil(() => result == null, TimeSpan.FromSeconds(30)));
        Assert.DoesNotContain(gtk.Run(() => EmbeddedViewManager.Children), page => page.EmbeddedView is EmbeddedAzureBlobStorageView);
    }
}
