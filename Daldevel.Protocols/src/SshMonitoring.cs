/*
 * Turns a Monitoring snapshot into display values: CPU and swap loads are multiplied by 100, RAM
 * load is derived from the used and total memory, and the collections are copied. A null snapshot
 * gives IsOk false, NaN loads, empty collections and empty strings. All properties are set only in
 * the constructor.
 */
using System.Collections.Concurrent;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

public class SshMonitoring
{
    internal SshMonitoring(Monitoring? monitoring)
    {
        if (monitoring == null)
        {
            // MemTotal, MemUsed and Uptime stay at 0 in this case.
            IsOk = false;
            CpuLoad = Single.NaN;
            RamLoad = Single.NaN;
            SwapLoad = Single.NaN;
            FileSystems = Array.Empty<string>();
            Users = Array.Empty<string>();
            Network = new Dictionary<string, NetworkMetrics>();
            Hostname = String.Empty;
            Version = String.Empty;
        }
        else
        {
            IsOk = true;
            // Multiplied by 100, so 0.25 becomes 25.
            CpuLoad = monitoring.CpuLoad * 100;
            // Copies, so later changes to the snapshot's collections do not show here.
            FileSystems = monitoring.FileSystems.ToArray();
            MemTotal = monitoring.MemTotal;
            MemUsed = monitoring.MemUsed;
            // Computed in floating point, so 3 of 8 gives 37.5. A MemTotal of zero gives NaN.
            RamLoad = monitoring.MemTotal == 0 ? Single.NaN : (float)monitoring.MemUsed * 100 / monitoring.MemTotal;
            SwapLoad = monitoring.SwapLoad * 100;
            Uptime = (long)monitoring.Uptime;
            Users = monitoring.Users.ToArray();
            // A new dictionary, so entries added to or removed from the snapshot's map later do
            // not appear.
            Network = new Dictionary<string, NetworkMetrics>(monitoring.Network);
            Hostname = monitoring.Hostname;
            Version = monitoring.Version;
        }
    }

    public float CpuLoad { get; private set; }

    public string[] FileSystems { get; private set; }

    public string Hostname { get; private set; }

    public ulong MemAvailable { get; private set; }

    public ulong MemBuffers { get; private set; }

    public ulong MemCached { get; private set; }

    public ulong MemFree { get; private set; }

    public ulong MemTotal { get; private set; }

    public ulong MemUsed { get; private set; }

    public Dictionary<string, NetworkMetrics> Network { get; private set; }

    public float RamLoad { get; private set; }

    public float SwapLoad { get; private set; }
    
    public long Uptime { get; private set; }

    public string[] Users { get; private set; }

    public string Version { get; private set; }

    /// <summary>
    /// False only when the snapshot was null.
    /// </summary>
    public bool IsOk { get; private set; }
}
