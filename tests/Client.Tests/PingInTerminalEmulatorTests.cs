using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Tests;

/// <summary>
/// The entry menu's Ping with the options of a new application folder (no terminal emulator chosen): the core looks
/// the machine's terminal emulator up through GLib (Debian's x-terminal-emulator, xterm here) and runs each selected
/// entry's ping in one, on the display the tests start.
/// </summary>
public class PingInTerminalEmulatorTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void PingOnTwoEntriesRunsEachPingInTheMachinesTerminalEmulator()
    {
        Assert.Null(Kernel.OptionService.Options.DefaultTerminalEmulator);
        var hosts = new[] { "127.0.0.65", "127.0.0.66" };
        var entries = hosts.Select(h => new Connection { Name = "Ping " + h, ConnectionType = ConnectionType.RDPConfigured, Url = h }).ToArray();
        try
        {
            StartedProgram.OnMain(() => SessionToolManager.Ping(new VirtualConnectionSource(entries), true, false));

            // Each terminal closes once its ping ends (four seconds at most): the hosts are noted as their terminals show.
            var seen = new HashSet<string>();
            Assert.True(SpinWait.SpinUntil(() => { seen.UnionWith(hosts.Where(h => Terminals(h).Any())); return seen.Count == hosts.Length; }, TimeSpan.FromSeconds(20)), string.Join(", ", seen));
        }
        finally
        {
            foreach (var terminal in hosts.SelectMany(Terminals))
            {
                terminal.Kill();
            }
        }
    }

    /// <summary>The xterm processes this run started whose command runs `ping -c 4 -w 4 host`.</summary>
    static IEnumerable<System.Diagnostics.Process> Terminals(string host) =>
        System.Diagnostics.Process.GetProcessesByName("xterm").Where(p =>
        {
            try { return File.ReadAllText($"/proc/{p.Id}/cmdline").Replace('\0', ' ').Contains($"bash -c 'ping -c 4 -w 4 {host}'"); }
            catch (IOException) { return false; }
        }).ToArray();
}
