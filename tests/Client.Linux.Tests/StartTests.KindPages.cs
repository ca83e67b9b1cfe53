using Client.Views.Connections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>Per kind the Linux program opens: a new entry, its page (by class name), the page's main field and where its connector reads it.</summary>
    static readonly Dictionary<string, (Func<Connection> Entry, string Page, string Field, Func<Connection, string> Read)> KindPages = new()
    {
        ["Putty"] = (() => new Connection { ConnectionType = ConnectionType.Putty }, "PuttyConnectionSettingsView", "txtHost", c => c.Putty.Host),
        ["WebDav"] = (() => new Connection { ConnectionType = ConnectionType.WebDav }, "WebDavConnectionSettingsView", "txtHost", c => c.WebDav.Host),
        ["Serial"] = (() => new Connection { ConnectionType = ConnectionType.NativeSerial }, "NativeSerialConnectionSettingsView", "txtSerialLine", c => c.Terminal.SerialLine),
        ["HyperV"] = (() => new Connection { ConnectionType = ConnectionType.HyperV }, "HyperVConnectionSettingsView", "txtHost", c => c.HyperV.Host),
        ["VMRC"] = (() => new Connection { ConnectionType = ConnectionType.VMWare }, "VMwareVmrcConnectionSettingsView", "txtHost", c => c.VMRC.Hostname),
        ["DataSource"] = (() => new Connection { ConnectionType = ConnectionType.DataSource }, "DataSourceConnectionSettingsView", "cbDataSource", c => c.SwitchDataSourceID),
        ["PlayList"] = (() => new Connection { ConnectionType = ConnectionType.PlayList }, "PlayListConnectionSettingsView", "boxEntries", c => c.PlayList.ConnectionPlayList.List.FirstOrDefault()?.ConnectionID.ToString()),
        ["IDrac"] = (() => new Connection { ConnectionType = ConnectionType.IDrac }, "IDracConnectionSettingsView", "txtUrl", c => c.IDrac.Url),
        ["HPIntegratedLightsOut"] = (() => new Connection { ConnectionType = ConnectionType.HPIntegratedLightsOut }, "HPIntegratedLightsOutConnectionSettingsView", "txtHost", c => c.HPIntegratedLightsOut.Host),
        ["ProxyTunnel"] = (() => new Connection { ConnectionType = ConnectionType.ProxyTunnel }, "ProxyTunnelConnectionSettingsView", "txtHost", c => c.ProxyTunnel.Host),
        ["CitrixWeb"] = (() => new Connection { ConnectionType = ConnectionType.CitrixWeb }, "CitrixWebConnectionSettingsView", "txtUrl", c => c.Citrix.Url),
        ["LogMeIn"] = (() => new Connection { ConnectionType = ConnectionType.LogMeIn }, "LogMeInConnectionSettingsView", "txtUrl", c => c.LogMeIn.Url),
        ["VPN CustomPowerShell"] = (() => Vpn(VPNApplication.CustomPowerShell), "CustomPowerShellVPNSettingsView", "txtConnectScript", c => c.VPN.EmbeddedConnectScript),
        ["VPN Tailscale"] = (() => Vpn(VPNApplication.Tailscale), "TailscaleVPNSettingsView", "txtAdditionalParameter", c => c.VPN.TailscaleAdditionalParameter),
        ["VPN AzureBastion"] = (() => Vpn(VPNApplication.AzureBastion), "AzureBastionVPNSettingsView", "txtHost", c => c.AzureBastion.Host),
        ["VPN ProxyTunnel"] = (() => Vpn(VPNApplication.ProxyTunnel), "ProxyTunnelVPNSettingsView", "txtHost", c => c.ProxyTunnel.Host),
        ["VPN SonicWall"] = (() => Vpn(VPNApplication.SonicWall), "SonicWallVPNSettingsView", "txtServer", c => c.VPN.SonicServer),
        ["VPN Tunnelblick"] = (() => Vpn(VPNApplication.Tunnelblick), "TunnelblickVPNSettingsView", "txtConfiguration", c => c.VPN.TunnelblickConfiguration),
    };

    static Connection Vpn(VPNApplication application) => new Connection { ConnectionType = ConnectionType.VPN, VPN = { Application = application } };

    /// <summary>
    /// A kind with a built connector but only macOS pages: a new entry's editor, from the Add path, shows the kind's page;
    /// the main field typed there is saved where the connector reads it.
    /// </summary>
    [Theory]
    [InlineData("Putty")]
    [InlineData("WebDav")]
    [InlineData("Serial")]
    [InlineData("HyperV")]
    [InlineData("VMRC")]
    [InlineData("IDrac")]
    [InlineData("HPIntegratedLightsOut")]
    [InlineData("ProxyTunnel")]
    [InlineData("CitrixWeb")]
    [InlineData("LogMeIn")]
    [InlineData("DataSource")]
    [InlineData("PlayList")]
    [InlineData("VPN CustomPowerShell")]
    [InlineData("VPN Tailscale")]
    [InlineData("VPN AzureBastion")]
    [InlineData("VPN ProxyTunnel")]
    [InlineData("VPN SonicWall")]
    [InlineData("VPN Tunnelblick")]
    public void TheEntryEditorSavesTheKindsOwnPage(string kind)
    {
        var (newEntry, pageName, field, read) = KindPages[kind];
        var entry = newEntry();
        if (kind == "PlayList")
        {
            Start();
            SavedEntry(gtk.Run(() => EngineCurrencyManager.CurrentUIEngine), "Played entry");
        }

        var editor = OpenNewEntryEditor(entry);
        string value = "kind-field.example";
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<BaseGeneralSettingsView>().Single(), "bpd").Text = kind + " entry";
            var page = Descendants(editor).Single(w => w.GetType().Name == pageName);
            switch (Field<object>(page, field))
            {
                case Gtk.TextView text:
                    text.Buffer.Text = value;
                    break;
                case Gtk.ComboBoxText list:
                    list.Active = 0;
                    value = list.ActiveId;
                    break;
                case Gtk.Box checks:
                    var first = checks.Children.OfType<Gtk.CheckButton>().First();
                    first.Active = true;
                    value = Field<Dictionary<Gtk.CheckButton, Connection>>(page, "entries")[first].ID.ToString();
                    break;
                case Gtk.Entry typed:
                    typed.Text = value;
                    break;
            }
        });

        Assert.False(string.IsNullOrEmpty(value));
        SaveAndFind(editor, entry, c => read(c) == value);
    }
}
