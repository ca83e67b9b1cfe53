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
}
