using Client.Views.Connections.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A new Gateway tunnel entry: its editor opens past the data source's warning (its VPN page shows the entry's VPN
    /// type), saves the listener it is given once the user agrees to a VPN other than the gateway's, and the next Add
    /// (an RDP entry) still opens its editor.
    /// </summary>
    [Fact]
    public void ANewGatewayTunnelEntrySavesAndTheNextAddStillOpens()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.DaldevelGatewayTunnel };
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        var unsupported = NextMessage("DaldevelGatewayIsNotSupported");
        gtk.Run(() => unsupported.Respond(Gtk.ResponseType.Ok));
        var editor = NextDialog<Client.Windows.ConnectionSettings.BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Gateway tunnel";
            var page = Descendants(editor).OfType<DaldevelGatewayTunnelConnectionSettingsView>().Single();
            Field<Client.Views.DaldevelGatewayTunnelListenersView>(page, "listenersView").LoadListeners([new JetsocatListener(JetsocatListenerMode.Forward, "127.0.0.1:8080", "intranet:80")]);
            GLib.Idle.Add(() => { Field<Gtk.Button>(editor, "butSave").Click(); return false; });
        });
        var otherVpn = NextMessage("TheConnectionVPNMustBeDaldevelGatewayDoYouWishToContinue");
        // Yes: its first button.
        gtk.Run(() => otherVpn.Respond((Gtk.ResponseType)0));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID
            && c.DaldevelGatewayTunnel.Listeners is [{ Target: "intranet:80" }])), TimeSpan.FromSeconds(30)));
        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));

        var next = OpenNewEntryEditor(new Connection { ConnectionType = ConnectionType.RDPConfigured });
        gtk.Run(() =>
        {
            Assert.Single(Descendants(next).OfType<RDPConnectionSettingsView>());
            next.Respond(Gtk.ResponseType.Cancel);
        });
    }
}
