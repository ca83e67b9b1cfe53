using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Core;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The main window as a new user sees it: its panes on screen, and the windows its buttons and the GTK UI service open.
/// </summary>
public partial class StartTests
{
    [Fact]
    public void TheMainWindowShowsItsNavigationTreeContentAreaAndStatusBar()
    {
        Start();
        gtk.Settle();

        // The options of a new application folder (only AllowMultiInstance set) show every pane (the content area holds
        // the tabs; its notebook hides once its last tab closes).
        var shown = gtk.Run(() => new Gtk.Widget[] { Field<Gtk.Box>(window, "navigationPanel"), (Gtk.Widget)window.CurrentAllConnectionTree, Field<AdvancedPaned>(window, "advancedPaned"), Field<RDMStatusBar>(window, "statusBar") }
            .Select(w => w.IsMapped && w.AllocatedWidth > 1 && w.AllocatedHeight > 1).ToArray());
        Assert.Equal([true, true, true, true], shown);
    }

    [Fact]
    public void QuickConnectOpensItsWindow()
    {
        Start();

        // The Quick Connect button's command, past its licence check (QuickConnectWindow's layout is found from its source path).
        Later(() => ActionStateManager.ShowQuickConnectState.Command(EngineCurrencyManager.CurrentUIEngine, window));
        var quick = NextDialog<Client.Windows.QuickConnectWindow>();
        gtk.Run(() => quick.Respond(Gtk.ResponseType.Cancel));
    }

    [Fact]
    public void TheAddButtonsTypePickerOffersTheEntryKinds()
    {
        Start();

        // The Add button's command, past its licence check.
        Later(() => ActionStateManager.AddEntryState.Command(EngineCurrencyManager.CurrentUIEngine, window));
        var picker = NextDialog<Client.Windows.AddConnectionWindow>();
        try
        {
            Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => Field<Gtk.FlowBox>(picker, "fbConnectionTypes").Children.Length) > 0, TimeSpan.FromSeconds(10)));
        }
        finally
        {
            gtk.Run(() => picker.Respond(Gtk.ResponseType.Cancel));
        }
    }

    [Fact]
    public void TheEntryEditorSavesTheVpnLinkPage()
    {
        Start();

        var office = new Connection { Name = "Office VPN", ConnectionType = ConnectionType.VPN };
        office.VPN.Application = VPNApplication.OpenVPN;
        gtk.Run(() => ConnectionManager.AddConnection(ConnectionManager.DataSource, office));

        // The add action's steps once a type is chosen, as in the other entry pages' tests.
        var entry = new Connection { ConnectionType = ConnectionType.VPN };
        entry.VPN.Application = VPNApplication.VPNLink;
        Later(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
        });
        var editor = NextDialog<Client.Windows.ConnectionSettings.BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.VPNSettings.VPNGeneralSettingsView>().Single(), "bpd").Text = "Linked VPN";
            // The page lists the VPN entries a link may point at; the Linux one is chosen.
            var link = Descendants(editor).OfType<Client.Views.Connections.VPNSettings.VPNLinkSettingsView>().Single();
            Field<Gtk.ComboBox>(link, "cbLinuxVPN").Active = 0;
            Field<Gtk.Button>(editor, "butSave").Click();
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID && c.VPN.VPNLinkLinuxID == office.ID.ToString())), TimeSpan.FromSeconds(30)));
        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }

    [Fact]
    public void TheUIServiceOpensThePleasantPasswordServerEntryPicker()
    {
        Start();

        // A Pleasant Password Server credential's entry is picked in the GTK window (no server address: its tree stays empty).
        var credential = new Connection { Name = "Pleasant", ConnectionType = ConnectionType.Credential };
        ISelectPleasantPasswordServerEntry picked = null;
        Later(() => picked = Kernel.UIService.ShowSelectPleasantPasswordServerEntry(credential));
        var picker = NextDialog<Client.Windows.Select.SelectPleasantPasswordServerEntryWindow>();
        gtk.Run(() => picker.Respond(Gtk.ResponseType.Cancel));

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => picked) != null, TimeSpan.FromSeconds(10)));
        Assert.True(picked.Canceled);
    }

    /// <summary>
    /// The tray menu's Open item holds a reference of its own to its native item, as the menu's other items do, so the
    /// item outlives the builder it was loaded from.
    /// </summary>
    [Fact]
    public void TheTrayMenusOpenItemHoldsItsOwnReference()
    {
        Start();
        static int References(Gtk.Widget item) => System.Runtime.InteropServices.Marshal.ReadInt32(item.Handle, IntPtr.Size);
        var (open, quit) = gtk.Run(() =>
        {
            var menu = new Client.Menus.TrayiconMenu();
            var counts = (References(menu.MnuOpen), References(menu.Children.Last()));
            menu.Destroy();
            return counts;
        });

        Assert.Equal(quit, open);
    }
}
