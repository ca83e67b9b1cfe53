using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A KeePass XML synchronizer entry opened as the open path does (its connector, ConnectionSyncConnector): it opens
    /// no session but adds the export's entries (as websites) to the data source, marked as the synchronizer's own.
    /// </summary>
    [Fact]
    public void AKeePassSynchronizerEntryAddsTheExportsEntries()
    {
        Start();
        string file = Path.Combine(home, "export.xml");
        File.WriteAllText(file, "<KeePassFile><Root><Group><UUID>g1</UUID><Name>Servers</Name><Entry><UUID>e1</UUID>"
            + "<String><Key>Title</Key><Value>Synced mail</Value></String><String><Key>UserName</Key><Value>mailuser</Value></String>"
            + "<String><Key>Password</Key><Value>secret</Value></String></Entry></Group></Root></KeePassFile>");
        var sync = new Connection { ConnectionType = ConnectionType.Sync, Name = "KeePass sync" };
        sync.Sync.SyncType = SyncConnectionType.KeePassXML;
        sync.Sync.FileName = file;
        sync.Sync.DestinationGroup = "Synced";
        sync.Sync.KeePassEntryType = XmlTransferType.Website;

        object result = sync;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            try
            {
                sync.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
                var connector = Kernel.ConnectionTypeService.FindConnector(sync.ConnectionType, sync.ConnectionSubType).CreateConnector(sync, OpenConnectionMode.Default);
                result = connector is ConnectionSyncConnector ? connector.Connect(sync, OpenConnectionMode.Default, null) : connector;
            }
            catch (Exception e)
            {
                result = e;
            }

            return false;
        }));

        // The sync refreshes the main window, whose registration check warns again: closed as at the start.
        Connection added = null;
        Assert.True(SpinWait.SpinUntil(() => CloseRegistrationWarning() | (added = gtk.Run(() => ConnectionManager.DataSource.Engine.ConnectionWithSubConnections.SingleOrDefault(c => c.Name == "Synced mail"))) != null && result == null, TimeSpan.FromSeconds(60)),
            result + "; open: " + gtk.Run(() => string.Join(", ", Gtk.Window.ListToplevels().Where(w => w.Visible).Select(w => w.GetType().Name + " " + string.Join(" ", Descendants(w).OfType<Gtk.Label>().Select(l => l.Text))))));
        Assert.Equal(sync.IDString, added.CreationSource);
        Assert.Equal("mailuser", added.Web.UserName);
    }

    /// <summary>
    /// An entry whose VPN is a custom PowerShell one: opening the VPN (the VPN service, through the opener the factory
    /// finds) runs the entry's connect script in PowerShell, its parameter put in with each $ escaped for PowerShell. A
    /// small script stands in for pwsh (none here) and writes down what it was given.
    /// </summary>
    [Fact]
    public void ACustomPowerShellVpnRunsItsConnectScriptInPowerShell()
    {
        Start();
        string bin = Directory.CreateTempSubdirectory("pwsh").FullName, given = Path.Combine(bin, "given.txt"), pwsh = Path.Combine(bin, "pwsh");
        File.WriteAllText(pwsh, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + given + ".tmp' && mv '" + given + ".tmp' '" + given + "'\n");
        File.SetUnixFileMode(pwsh, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell, Name = "Behind a VPN" };
        entry.VPN.Application = VPNApplication.CustomPowerShell;
        entry.VPN.EmbeddedConnectScript = "Connect-Vpn -Key '$PARAMETER1$'";
        entry.VPN.CustomScriptParameter1 = "a$b";
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            Assert.True(gtk.Run(() => Kernel.VPNService.OpenVPN(entry)).Opened);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(given), TimeSpan.FromSeconds(10)));
            Assert.Equal(["-NoProfile", "-Command", "Connect-Vpn -Key 'a`$b'"], File.ReadAllLines(given));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    /// <summary>The registration check a refresh of the main window repeats, closed as at the start if it shows (false).</summary>
    bool CloseRegistrationWarning()
    {
        gtk.Run(() => Gtk.Window.ListToplevels().OfType<Client.Windows.Messages.ActionsMessageDialog>().FirstOrDefault(d => d.Visible)?.Respond(Gtk.ResponseType.Ok));
        return false;
    }
}
