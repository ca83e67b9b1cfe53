using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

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
            (new Connection { ConnectionType = ConnectionType.VNC }, c => c.VNC.Host),
            (new Connection { ConnectionType = ConnectionType.CommandLine }, c => c.Cmd.Host),
            (new Connection { ConnectionType = ConnectionType.Putty }, c => c.Putty.Host),
            (new Connection { ConnectionType = ConnectionType.WebDav }, c => c.WebDav.Host),
            (new Connection { ConnectionType = ConnectionType.HyperV }, c => c.HyperV.Host),
            (new Connection { ConnectionType = ConnectionType.Wayk }, c => c.Wayk.Host),
            (new Connection { ConnectionType = ConnectionType.InventoryReport }, c => c.InventoryReport.Host),
            (new Connection { ConnectionType = ConnectionType.Gateway }, c => c.RDP.GatewayHostname),
            (new Connection { ConnectionType = ConnectionType.BeyondTrustPasswordSafe }, c => c.BeyondTrustPasswordSafeConsole.Host),
            (new Connection { ConnectionType = ConnectionType.BeyondTrustPasswordSafeConsole }, c => c.BeyondTrustPasswordSafeConsole.Host),
            (new Connection { ConnectionType = ConnectionType.VPN, VPN = { Application = VPNApplication.AzureBastion } }, c => c.AzureBastion.Host),
            (new Connection { ConnectionType = ConnectionType.VPN, VPN = { Application = VPNApplication.SonicWall } }, c => c.VPN.SonicServer),
        };

        var failures = gtk.Run(() => kinds.Where(k =>
        {
            k.Entry.Host = "kind.example";
            return k.Own(k.Entry) != "kind.example" || k.Entry.Host != "kind.example";
        }).Select(k => k.Entry.ConnectionType + ": " + k.Own(k.Entry) + " / " + k.Entry.Host).ToList());

        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }

    /// <summary>
    /// The entry menu's Ping on a VNC entry (its host typed on its page, kept in its VNC settings) runs `ping` on that host
    /// in the terminal emulator (a stand-in on the PATH that writes down the command it is handed after -e).
    /// </summary>
    [Fact]
    public void PingOnAVncEntryPingsItsHost()
    {
        Start();
        string bin = Directory.CreateTempSubdirectory("term-").FullName, terminal = Path.Combine(bin, "stand-in-terminal"), path = Environment.GetEnvironmentVariable("PATH"), emulator = Kernel.OptionService.Options.DefaultTerminalEmulator;
        File.WriteAllText(terminal, "#!/bin/sh\n[ \"$1\" = -e ] && shift\nprintf '%s\\n' \"$1\" > \"$0.part\" && mv \"$0.part\" \"$0.command\"\n");
        File.SetUnixFileMode(terminal, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Kernel.OptionService.Options.DefaultTerminalEmulator = terminal;
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            var entry = new Connection { Name = "Ping VNC", ConnectionType = ConnectionType.VNC };
            entry.VNC.Host = "127.0.0.1";
            gtk.Run(() => ActionStateManager.PingConnectionState.Command(EngineCurrencyManager.CurrentUIEngine, new VirtualConnectionSource(entry)));

            Assert.True(SpinWait.SpinUntil(() => File.Exists(terminal + ".command"), TimeSpan.FromSeconds(10)));
            Assert.Contains("ping -c 4 -w 4 127.0.0.1'", File.ReadAllText(terminal + ".command"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Kernel.OptionService.Options.DefaultTerminalEmulator = emulator;
            Directory.Delete(bin, true);
        }
    }
}
