using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A Remote Desktop entry behind an Azure Bastion VPN with no Azure sign-in method chosen: opening its VPN (the VPN
    /// service, through the opener the factory finds) runs the bastion lookup under the wait window; the authenticator
    /// has no token to give, so the lookup fails before any request, and the opener shows the not-authorized error for
    /// the bastion host with the library's message, and the VPN is not opened.
    /// </summary>
    [Fact]
    public void AnAzureBastionVpnWithoutSignInShowsTheNotAuthorizedError()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.RemoteDesktop, Name = "Behind a bastion", Host = "vm1" };
        entry.VPN.Application = VPNApplication.AzureBastion;
        entry.VPN.Enabled = true;
        (entry.AzureBastion.Host, entry.AzureBastion.SubscriptionID, entry.AzureBastion.ResourceGroup) = ("bastion1", "sub1", "rg1");
        entry.AzureBastion.VPNMode = AzureBastionVPNMode.Tunnel;

        object result = entry;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            result = ConnectionManager.PrepareAzureBastionVPN(entry, entry.VPN) ? Kernel.VPNService.OpenVPN(entry) : null;
            return false;
        }));
        var error = NextMessage("AzureBastionAccessToResourceXNotAuthorized");
        string text = gtk.Run(() => string.Join(" ", Descendants(error).OfType<Gtk.Label>().Select(l => l.Text)));
        Assert.Contains("AzureBastionAccessToResourceXNotAuthorized", text);
        Assert.Contains("No access token for https://management.azure.com/.default", text);
        gtk.Run(() => error.Respond(Gtk.ResponseType.Ok));
        Assert.True(SpinWait.SpinUntil(() => result is not Connection, TimeSpan.FromSeconds(30)));
        var vpn = Assert.IsType<VpnResult>(result);
        Assert.False(vpn.Opened);
        Assert.Equal("bastion1", vpn.Name);
    }
}
