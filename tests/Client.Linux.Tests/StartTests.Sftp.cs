using System.Reflection;
using Client.Interfaces;
using Client.Tests;
using Client.Views.Controls;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// An SFTP entry opened behind the registration check: the file view connects to Debian's sshd, the user accepts its
    /// host key once in the question the view asks, and the view lists the entry's folder, with the file put there.
    /// </summary>
    [Fact]
    public async Task AnSftpEntryListsItsFolderFromSshd()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        string folder = Path.Combine(peers.Dir, "sftp");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "listed-sftp.txt"), "listed");
        Peers.Run("chmod", "-R 755 " + folder);

        var connection = new Connection { ConnectionType = ConnectionType.Sftp, Name = "Open SFTP", OpenEmbedded = true };
        connection.Ftp.Host = "127.0.0.1";
        connection.Ftp.Port = peers.SshPort;
        connection.Ftp.UserName = Peers.User;
        connection.Ftp.Password = peers.Password;
        connection.Ftp.Directory = folder;
        var view = gtk.Run(() =>
        {
            Assert.True(RegistrationManager.IsLimitedMode());
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            var result = descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
            return Assert.IsType<EmbeddedNativeSftpView>(Assert.IsAssignableFrom<IFormConnectionContainer>(Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer).EmbeddedView);
        });

        var question = NextMessage("lblTheFingerprintSentByTheRemoteHostIs");
        gtk.Run(() => question.Respond((Gtk.ResponseType)0));
        Assert.True(SpinWait.SpinUntil(() => Listed(view).Contains("listed-sftp.txt"), TimeSpan.FromSeconds(30)), Listed(view));

        gtk.Run(() => EmbeddedViewManager.Close(view));
    }

    /// <summary>
    /// A file opened for editing from the SSH view's SFTP tree (its editor: xdg-open, here a script on the PATH that stays
    /// open until the test ends), saved while the UI thread is busy: the tree's pending commands are left alone until that
    /// thread is free, and the save's upload is recorded then.
    /// </summary>
    [Fact]
    public void AnSftpFileSavedInItsEditorIsRecordedOnTheUiThread()
    {
        Start();
        string bin = Directory.CreateTempSubdirectory("xdg-").FullName, path = Environment.GetEnvironmentVariable("PATH");
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\nwhile [ ! -e {bin}/closed ]; do sleep 0.1; done\n");
        Peers.Run("chmod", "755 " + Path.Combine(bin, "xdg-open"));
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        string name = "edited-" + Guid.NewGuid().ToString("N") + ".txt", local = Path.Combine(Kernel.FileService.TempDirectory, name);
        File.WriteAllText(local, "before");
        try
        {
            var tree = gtk.Run(() => new SFTPTreeView(new Daldevel.Protocols.SftpClient()));
            var pending = Field<Dictionary<nint, string>>(tree, "currentTreeCommands");
            gtk.Run(() => typeof(SFTPTreeView).GetMethod("OpenEdit", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(tree, [new EmbeddedFileExplorerGenericView.ItemData { Name = name, FullPath = "/home/" + name }, true]));
            var whileBusy = gtk.Run(() =>
            {
                File.WriteAllText(local, "after, saved");
                Thread.Sleep(2000);
                return pending.Count;
            });

            Assert.Equal(0, whileBusy);
            Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => pending.Count) == 1, TimeSpan.FromSeconds(30)));
        }
        finally
        {
            File.WriteAllText(Path.Combine(bin, "closed"), "");
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    /// <summary>
    /// A failed download (a file gone from the server) and a download of a file that is there finish before the SSH view's
    /// SFTP tree handles them: the tree still passes the whole batch on to the view (which drops the failure's progress row
    /// and refreshes the other's folder).
    /// </summary>
    [Fact]
    public async Task AnSftpBatchWithAFailedDownloadIsStillPassedOn()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        string folder = Path.Combine(peers.Dir, "sftp-batch"), local = Directory.CreateTempSubdirectory("sftp-batch").FullName;
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "present.txt"), "present");
        Peers.Run("chmod", "-R 755 " + folder);
        var client = new Daldevel.Protocols.SftpClient { Host = "127.0.0.1", Port = peers.SshPort, User = Peers.User, Password = Daldevel.Protocols.SecretStringUtils.FromString(peers.Password) };
        var tree = gtk.Run(() => new SFTPTreeView(client) { RootDirectory = folder });
        Daldevel.Protocols.SftpResult[] passed = null;
        gtk.Run(() =>
        {
            tree.Completed += results => passed = results;
            tree.Connect();
        });
        var question = NextMessage("lblTheFingerprintSentByTheRemoteHostIs");
        gtk.Run(() => question.Respond((Gtk.ResponseType)0));
        Assert.True(SpinWait.SpinUntil(() => passed != null, TimeSpan.FromSeconds(30)));

        // The tree's handler is held back until both have finished, so it gets them in one batch, the failure first.
        var handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), tree, "OnCompleted");
        client.Completed -= handler;
        passed = null;
        client.Download(folder + "/missing.txt", local);
        Assert.True(SpinWait.SpinUntil(() => client.CompletedTransferCount == 1, TimeSpan.FromSeconds(30)));
        client.Download(folder + "/present.txt", local);
        Assert.True(SpinWait.SpinUntil(() => client.CompletedTransferCount == 2, TimeSpan.FromSeconds(30)));
        client.Completed += handler;
        handler(client, EventArgs.Empty);

        Assert.Equal(2, passed?.Length);
        gtk.Run(() =>
        {
            tree.Disconnect();
            tree.Destroy();
        });
    }
}
