using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Server health read over an SSH channel: GetCommand is a shell loop that prints one record
    /// every few seconds from /proc and the usual tools, and ParseData reads the records.
    /// </summary>
    internal class Monitoring
    {
        private ulong lastCpuBusy;
        private ulong lastCpuTotal;
        private DateTime lastTime;
        private readonly Dictionary<string, NetworkMetrics> lastNetwork = new();

        public float CpuLoad { get; private set; }
        public List<string> FileSystems { get; } = new();
        public string Hostname { get; private set; } = string.Empty;
        public ulong MemTotal { get; private set; }
        public ulong MemUsed { get; private set; }
        public Dictionary<string, NetworkMetrics> Network { get; } = new();
        public float SwapLoad { get; private set; }
        public double Uptime { get; private set; }
        public List<string> Users { get; } = new();
        public string Version { get; private set; } = string.Empty;

        /// <summary>
        /// A record is a set of tagged lines ending with a line "E".
        /// </summary>
        public static string GetCommand(int delay)
        {
            return "sh -c 'while true; do "
                + "echo \"H $(hostname)\"; echo \"V $(uname -sr)\"; "
                + "echo \"U $(cut -d\" \" -f1 /proc/uptime)\"; "
                + "head -n1 /proc/stat; "
                + "grep -E \"^(MemTotal|MemAvailable|SwapTotal|SwapFree):\" /proc/meminfo; "
                + "df -P 2>/dev/null | tail -n +2 | while read f b u a p m; do echo \"F $m $p\"; done; "
                + "who 2>/dev/null | while read u r; do echo \"W $u\"; done; "
                + "tail -n +3 /proc/net/dev | tr \":\" \" \"; "
                + "echo E; sleep " + delay.ToString(CultureInfo.InvariantCulture) + "; done'\n";
        }

        /// <summary>
        /// Returns how many bytes complete records took; a partial record is left for later.
        /// </summary>
        public int ParseData(ReadOnlySpan<byte> data)
        {
            int consumed = 0;
            int start = 0;
            List<string> record = new();
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] != '\n')
                {
                    continue;
                }

                string line = Encoding.UTF8.GetString(data.Slice(start, i - start)).Trim();
                start = i + 1;
                if (line == "E")
                {
                    this.Apply(record);
                    record.Clear();
                    consumed = start;
                }
                else
                {
                    record.Add(line);
                }
            }

            return consumed;
        }

        private void Apply(List<string> record)
        {
            DateTime now = DateTime.UtcNow;
            double seconds = this.lastTime == default ? 0 : (now - this.lastTime).TotalSeconds;
            this.lastTime = now;
            ulong memAvailable = 0, swapTotal = 0, swapFree = 0;
            this.FileSystems.Clear();
            this.Users.Clear();
            this.Network.Clear();

            foreach (string line in record)
            {
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0)
                {
                    continue;
                }

                string rest = line.Length > f[0].Length ? line.Substring(f[0].Length).Trim() : string.Empty;
                switch (f[0])
                {
                    case "H": this.Hostname = rest; break;
                    case "V": this.Version = rest; break;
                    case "U": this.Uptime = double.Parse(rest, CultureInfo.InvariantCulture); break;
                    case "F": this.FileSystems.Add(rest); break;
                    case "W": this.Users.Add(rest); break;
                    case "MemTotal:": this.MemTotal = Number(f, 1) * 1024; break;
                    case "MemAvailable:": memAvailable = Number(f, 1) * 1024; break;
                    case "SwapTotal:": swapTotal = Number(f, 1); break;
                    case "SwapFree:": swapFree = Number(f, 1); break;
                    case "cpu":
                    {
                        ulong total = 0;
                        for (int k = 1; k < f.Length; k++)
                        {
                            total += Number(f, k);
                        }

                        // idle and iowait are the fourth and fifth figures.
                        ulong busy = total - Number(f, 4) - Number(f, 5);
                        if (total > this.lastCpuTotal && this.lastCpuTotal != 0)
                        {
                            this.CpuLoad = (float)(busy - this.lastCpuBusy) / (total - this.lastCpuTotal);
                        }

                        this.lastCpuBusy = busy;
                        this.lastCpuTotal = total;
                        break;
                    }
                    default:
                        if (f.Length >= 17)
                        {
                            this.AddNetwork(f, seconds);
                        }

                        break;
                }
            }

            this.MemUsed = this.MemTotal > memAvailable ? this.MemTotal - memAvailable : 0;
            this.SwapLoad = swapTotal == 0 ? 0 : (float)(swapTotal - swapFree) / swapTotal;
        }

        /// <summary>
        /// A /proc/net/dev line: receive bytes, packets, errors, drops, then the same for sending
        /// from the ninth figure on.
        /// </summary>
        private void AddNetwork(string[] f, double seconds)
        {
            NetworkMetrics metrics = new()
            {
                ReceiveTotal = Number(f, 1),
                ReceiveErrors = (int)Number(f, 3),
                ReceiveDropped = (int)Number(f, 4),
                SendTotal = Number(f, 9),
                SendErrors = (int)Number(f, 11),
                SendDropped = (int)Number(f, 12),
            };
            if (seconds > 0 && this.lastNetwork.TryGetValue(f[0], out NetworkMetrics last))
            {
                metrics.ReceiveRate = (int)((metrics.ReceiveTotal - last.ReceiveTotal) / seconds);
                metrics.SendRate = (int)((metrics.SendTotal - last.SendTotal) / seconds);
            }

            this.lastNetwork[f[0]] = metrics;
            this.Network[f[0]] = metrics;
        }

        private static ulong Number(string[] f, int index)
        {
            return index < f.Length && ulong.TryParse(f[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong v) ? v : 0;
        }
    }
}
