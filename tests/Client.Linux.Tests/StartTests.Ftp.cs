using System.Reflection;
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
    /// An FTP entry opened behind the registration check: the file view opens in a tab of the main window, connects to
    /// Debian's vsftpd (the Linux tests' own account) and lists the entry's folder, with the file put there, in its list;
    /// then the tab is closed.
    /// </summary>
    [Fact]
    public async Task AnFtpEntryListsItsFolderFromVsftpd()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        string folder = Path.Combine(peers.Dir, "ftp");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "listed.txt"), "listed");
        Peers.Run("chmod", "-R 755 " + folder);

        var connection = new Connection { ConnectionType = ConnectionType.FtpNative, Name = "Open FTP", OpenEmbedded = true };
        connection.Ftp.Host = "127.0.0.1";
        connection.Ftp.Port = peers.FtpPort;
        connection.Ftp.UserName = Peers.User;
        connection.Ftp.Password = peers.Password;
        connection.Ftp.Directory = folder;
        var view = gtk.Run(() =>
        {
            Assert.True(RegistrationManager.IsLimitedMode());
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            var result = descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
            return Assert.IsType<EmbeddedNativeFtpView>(Assert.IsAssignableFrom<IFormConnectionContainer>(Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer).EmbeddedView);
        });
        Assert.True(SpinWait.SpinUntil(() => Listed(view).Contains("listed.txt"), TimeSpan.FromSeconds(30)), Listed(view));
        Assert.Equal(folder, gtk.Run(() => view.CurrentListPath));

        gtk.Run(() => EmbeddedViewManager.Close(view));
        Assert.DoesNotContain(gtk.Run(() => EmbeddedViewManager.Children), page => page.EmbeddedView == view);
    }

    /// <summary>
    /// vsftpd refuses a wrong password: the FTP view learns it is disconnected and, as the options ask, marks its tab so.
    /// </summary>
    [Fact]
    public async Task AnFtpEntryWithAWrongPasswordMarksItsTabDisconnected()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        var connection = new Connection { ConnectionType = ConnectionType.FtpNative, Name = "Refused FTP", OpenEmbedded = true };
        connection.Ftp.Host = "127.0.0.1";
        connection.Ftp.Port = peers.FtpPort;
        connection.Ftp.UserName = Peers.User;
        connection.Ftp.Password = "wrong-" + peers.Password;
        var behavior = Kernel.OptionService.Options.DisconnectedTabBehavior;
        Kernel.OptionService.Options.DisconnectedTabBehavior = DisconnectedTabBehavior.Message;
        try
        {
            var view = gtk.Run(() => (EmbeddedNativeFtpView)((IFormConnectionContainer)((EmbeddedConnectionResult)Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType)
                .CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null)).EmbeddedContainer).EmbeddedView);
            string Tab() => gtk.Run(() => string.Join(" ", Descendants(EmbeddedViewManager.GetTabHeader((Client.Views.Controls.TabPage)EmbeddedViewManager.GetTabContainerForView(view).CurrentPageWidget)).OfType<Gtk.Label>().Select(l => l.Text)));

            Assert.True(SpinWait.SpinUntil(() => Tab().Contains("lblDisconnected"), TimeSpan.FromSeconds(30)), Tab());
            Assert.False(view.IsConnected);
            gtk.Run(() => EmbeddedViewManager.Close(view));
        }
        finally
        {
            Kernel.OptionService.Options.DisconnectedTabBehavior = behavior;
        }
    }

    /// <summary>
    /// A failed download (a file gone from the server) and a listing of another folder finish before the FTP view handles
    /// them: the view still shows that folder's listing after the failure.
    /// </summary>
    [Fact]
    public async Task AnFtpListingFinishedAfterAFailedDownloadIsStillShown()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        string folder = Path.Combine(peers.Dir, "ftp-batch"), later = Path.Combine(folder, "later");
        Directory.CreateDirectory(later);
        File.WriteAllText(Path.Combine(later, "later.txt"), "later");
        Peers.Run("chmod", "-R 755 " + folder);

        var connection = new Connection { ConnectionType = ConnectionType.FtpNative, Name = "Batch FTP", OpenEmbedded = true };
        connection.Ftp.Host = "127.0.0.1";
        connection.Ftp.Port = peers.FtpPort;
        connection.Ftp.UserName = Peers.User;
        connection.Ftp.Password = peers.Password;
        connection.Ftp.Directory = folder;
        var view = gtk.Run(() => (EmbeddedNativeFtpView)((IFormConnectionContainer)((EmbeddedConnectionResult)Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType)
            .CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null)).EmbeddedContainer).EmbeddedView);
        Assert.True(SpinWait.SpinUntil(() => Listed(view).Contains("later"), TimeSpan.FromSeconds(30)), Listed(view));

        // The view's handler is held back until both have finished, so it gets them in one batch, the failure first.
        var client = Field<Daldevel.Protocols.FtpClient>(view, "client");
        var handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), view, "OnCompleted");
        gtk.Run(() => client.Completed -= handler);
        gtk.Run(() => client.Download(folder + "/missing.txt", peers.Dir));
        Assert.True(SpinWait.SpinUntil(() => client.CompletedTransferCount == 1, TimeSpan.FromSeconds(30)));
        gtk.Run(() => typeof(EmbeddedNativeFtpView).GetMethod("GetList", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(view, [later, false, true]));
        Assert.True(SpinWait.SpinUntil(() => client.CompletedTransferCount == 2, TimeSpan.FromSeconds(30)));
        gtk.Run(() =>
        {
            client.Completed += handler;
            handler(client, EventArgs.Empty);
        });

        Assert.Contains("later.txt", Listed(view));
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }

    /// <summary>The names a file view's list shows.</summary>
    string Listed(EmbeddedFileExplorerGenericView view) => gtk.Run(() =>
    {
        var names = new List<string>();
        Field<Gtk.TreeView>(view, "tvList").Model.Foreach((model, _, iter) => { names.Add((string)model.GetValue(iter, 1)); return false; });
        return string.Join(" ", names);
    });
}
