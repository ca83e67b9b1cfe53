using Client.Utils;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The private key entry's page: the configuration prompt a new entry asks is cancelled, then the file type, the
    /// key file and the user typed are saved into the entry's credentials.
    /// </summary>
    [Fact]
    public void TheEntryEditorSavesAPrivateKeyEntrysPage()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        // Generate, import, link, cancel: the last button.
        var prompt = NextMessage("lblConfigurationMode");
        gtk.Run(() => prompt.Respond((Gtk.ResponseType)3));
        var editor = NextDialog<BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.BaseGeneralSettingsView>().Single(), "bpd").Text = "Deploy key";
            var page = Descendants(editor).OfType<Client.Views.Connections.CredentialSettings.CredentialResolverPrivateKeySettingsView>().Single();
            Field<Gtk.ComboBox>(page, "cbPrivateKeyType").SetValue(PrivateKeyType.File);
            Field<Gtk.Entry>(page, "txtFile").Text = "/home/deploy/.ssh/id_ed25519";
            Field<Gtk.Entry>(page, "txtUsername").Text = "deploy";
        });

        SaveAndFind(editor, entry, c => c.Credentials.PrivateKeyType == PrivateKeyType.File
            && c.Credentials.PrivateKeyFileName == "/home/deploy/.ssh/id_ed25519" && c.Credentials.PrivateKeyOverrideUsername == "deploy");
    }

    /// <summary>
    /// The SSH tunnel entry's page: the host, the user and the forward's destination typed are saved into the
    /// entry's terminal settings and its one forward (from the loopback address the page offers).
    /// </summary>
    [Fact]
    public void TheEntryEditorSavesAnSshTunnelEntrysPage()
    {
        var entry = new Connection { ConnectionType = ConnectionType.SSHTunnel };
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.BaseGeneralSettingsView>().Single(), "bpd").Text = "Jump host tunnel";
            var page = Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.SshTunnelConnectionSettingsView>().Single();
            Field<Gtk.Entry>(page, "txtHost").Text = "jump.example";
            Field<Gtk.Entry>(page, "txtUsername").Text = "tunnel";
            Field<Gtk.Entry>(page, "txtDestinationHost").Text = "db.internal";
        });

        SaveAndFind(editor, entry, c => c.Terminal.Host == "jump.example" && c.Terminal.Username == "tunnel"
            && c.Terminal.PortForwards is [{ Source: "127.0.0.1", Destination: "db.internal", DestinationPort: 3389, Mode: PortForwardMode.Local }]);
    }

    /// <summary>
    /// The native SSH VPN's page, made as an entry's VPN tab makes it (the factory, then LoadInControls): it saves
    /// through the SSH tunnel page in VPN mode, which keeps the dynamic port (a tunnel entry's own page doesn't).
    /// </summary>
    [Fact]
    public void TheNativeSshVpnPageSavesTheTunnelWithItsDynamicPort()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        var saved = gtk.Run(() =>
        {
            var vpn = (Client.Views.Connections.VPNSettings.BaseVPNSettingsView)SettingsViewFactories.SettingsView.Create(
                new Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.NativeSshVPNTypeDescriptor(), EngineCurrencyManager.CurrentUIEngine, entry, ConnectionEditMode.New);
            vpn.LoadInControls(entry);
            var tunnel = Descendants(vpn).OfType<Client.Views.Connections.ConnectionSettings.SshTunnelConnectionSettingsView>().Single();
            Field<Gtk.Entry>(tunnel, "txtHost").Text = "vpn-gateway";
            Field<Gtk.Entry>(tunnel, "txtDestinationHost").Text = "intranet";
            Field<Gtk.CheckButton>(tunnel, "chkUseDynamicPort").Active = true;
            var result = vpn.SaveInConnection(entry);
            vpn.Destroy();
            return result;
        });

        Assert.True(saved);
        Assert.True(entry is { VPN.UseDynamicPort: true, Terminal.Host: "vpn-gateway" } && entry.Terminal.PortForwards[0].Destination == "intranet");
    }

    /// <summary>
    /// The website entry's page: the address, the user, the private session mode and the external browser's user
    /// data folder (checked) typed are saved into the entry.
    /// </summary>
    [Fact]
    public void TheEntryEditorSavesAWebsiteEntrysPage()
    {
        var entry = new Connection { ConnectionType = ConnectionType.WebBrowser };
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.BaseGeneralSettingsView>().Single(), "bpd").Text = "Intranet";
            var page = Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings.WebBrowserConnectionSettingsView>().Single();
            Field<Gtk.Entry>(page, "txtUrl").Text = "https://intranet.example/login";
            Field<Gtk.Entry>(page, "txtUsername").Text = "webuser";
            Field<Gtk.ComboBox>(page, "cbPrivateSession").SetValue(WebPrivateSessionMode.NonPersistent);
            Field<Gtk.CheckButton>(page, "chkUserDataPath").Active = true;
            Field<Gtk.Entry>(page, "txtUserDataPath").Text = "/tmp/intranet-profile";
        });

        SaveAndFind(editor, entry, c => c.WebBrowserUrl == "https://intranet.example/login" && c.Web.UserName == "webuser"
            && c.Web.PrivateSessionMode == WebPrivateSessionMode.NonPersistent && c.Web.UserDataPath == "/tmp/intranet-profile");
    }
}
