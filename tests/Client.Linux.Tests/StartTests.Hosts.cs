using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// An entry's host, set and read as the lists, search and exports do (Connection.Host), is the one its kind's page
    /// keeps in the kind's own settings.
    /// </summary>
    [Fact]
    public void AnEntrysHostIsTheOneItsKindsPageKeeps()
    {
        Start();
        var kinds = new (Connection Entry, Func<Connection, string> Own)[]
        {
            (new Connection { ConnectionType = ConnectionType.AppleRemoteDesktop }, c => c.VNC.Host),
            (new Connection { ConnectionType = ConnectionType.Sftp }, c => c.Ftp.Host),
            (new Connection { ConnectionType = ConnectionType.FtpNative }, c => c.Ftp.Host),
            (new Connection { ConnectionType = ConnectionType.Scp }, c => c.Scp.Host),
            (new Connection { ConnectionType = ConnectionType.PowerShell }, c => c.PowerShell.Host),
            (new Connection { ConnectionType = ConnectionType.ActiveDirectoryConsole }, c => c.ActiveDirectoryConsole.Host),
            (new Connection { ConnectionType = ConnectionType.Host }, c => c.HostDetails.Host),
            (new Connection { ConnectionType = ConnectionType.Group, GroupDetails = { GroupType = GroupConnectionType.Server } }, c => c.GroupDetails.Host),
            (new Connection { ConnectionType = ConnectionType.VPN, VPN = { Application = VPNApplication.SSHNative } }, c => c.Terminal.Host),
        };

        var failures = gtk.Run(() => kinds.Where(k =>
        {
            k.Entry.Host = "kind.example";
            return k.Own(k.Entry) != "kind.example" || k.Entry.Host != "kind.example";
        }).Select(k => k.Entry.ConnectionType + ": " + k.Own(k.Entry) + " / " + k.Entry.Host).ToList());

        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }
}
