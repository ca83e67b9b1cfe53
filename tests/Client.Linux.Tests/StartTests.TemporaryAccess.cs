using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The entries a temporary access grant or request covers beside the entry (TemporaryAccessManager.GetLinkedConnections,
/// which both windows list).
/// </summary>
public partial class StartTests
{
    /// <summary>
    /// An entry using another entry's session as its VPN links that session; an entry with no VPN links nothing (the
    /// VPN service names no entry for it).
    /// </summary>
    [Fact]
    public void TemporaryAccessCoversTheSessionAnEntryUsesAsItsVpn()
    {
        Start();
        var engine = gtk.Run(() => ConnectionManager.DataSource.Engine);
        var session = Saved("VPN session");
        var entry = new Connection { Name = "Behind the VPN", ConnectionType = ConnectionType.SSHShell, Host = "127.0.0.1" };
        entry.VPN.Mode = VPNMode.AlwaysConnect;
        entry.VPN.Application = VPNApplication.ExistingSession;
        entry.VPN.ExistingSessionID = session.IDString;
        gtk.Run(() => ConnectionManager.AddConnection(engine, entry));

        Assert.Null(gtk.Run(() => Kernel.VPNService.GetInheritedVPNConnection(session, null, engine)));
        Assert.Empty(gtk.Run(() => TemporaryAccessManager.GetLinkedConnections(session, engine)));
        // Once the refresh after the adds has both in the engine again.
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => engine.FindConnection(session.ID) != null && engine.FindConnection(entry.ID) != null), TimeSpan.FromSeconds(30)));
        Assert.Equal([session.ID], gtk.Run(() => TemporaryAccessManager.GetLinkedConnections(entry, engine).Select(c => c.ID).ToArray()));
    }
}
