using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Gateway for reachability checks and host name lookup.
	/// </summary>
	static class PingManager
	{
        /// <summary>
        /// The last availability found for each entry, by entry ID.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<System.Guid, ConnectionIsAvailable> isOnlineResults = new System.Collections.Concurrent.ConcurrentDictionary<System.Guid, ConnectionIsAvailable>();

        /// <summary>
        /// The views check and show the entries' availability when the option asks for it.
        /// </summary>
        internal static bool CheckForServerAvailability => Kernel.OptionService.Options.CheckForServerAvailability;

        /// <summary>
        /// The entry's availability as last found. The first time an entry is asked for, its host is checked in
        /// the background (NotChecked until the check ends); an entry with no host to check is Disabled.
        /// </summary>
        internal static ConnectionIsAvailable GetIsOnlineResult(ConnectionEngine engine, Connection connection)
        {
            if (connection == null)
            {
                return ConnectionIsAvailable.Undefined;
            }

            if (isOnlineResults.TryGetValue(connection.ID, out var result))
            {
                return result;
            }

            if (!Kernel.PingService.CanCheckIsOnline(connection))
            {
                return ConnectionIsAvailable.Disabled;
            }

            var parameters = connection.ToIsOnlineParameter();
            isOnlineResults[connection.ID] = ConnectionIsAvailable.NotChecked;
            System.Threading.Tasks.Task.Run(() => isOnlineResults[connection.ID] = IsOnline(parameters) ? ConnectionIsAvailable.Online : ConnectionIsAvailable.Offline);
            return ConnectionIsAvailable.NotChecked;
        }

        /// <summary>
        /// showErrorMessage is forwarded unchanged.
        /// </summary>
        internal static string GetHostName(string host, bool showErrorMessage) => Kernel.PingService.GetHostName(host, showErrorMessage);

        internal static bool IsOnline(IsOnlineParameter parameters) => Kernel.PingService.IsOnline(parameters);

        /// <summary>
        /// Returns a string from the alternate host list; the check method is chosen by the caller.
        /// </summary>
        internal static string IsOnlineAlternateHostList(Connection connection, IEnumerable<string> alternateHostList, PingConnectionMethod method) => Kernel.PingService.IsOnlineAlternateHostList(connection, alternateHostList, method);

        /// <summary>
        /// Whether the host's TCP port accepts a connection within the timeout, in seconds.
        /// </summary>
        /// <summary>
        /// Pings the address up to count times, each waiting timeout milliseconds; true once one is answered.
        /// </summary>
        internal static bool ExecutePing(System.Net.IPAddress ip, int timeout, int count)
        {
            using var ping = new System.Net.NetworkInformation.Ping();
            return System.Linq.Enumerable.Any(System.Linq.Enumerable.Range(0, count), _ => ping.Send(ip, timeout).Status == System.Net.NetworkInformation.IPStatus.Success);
        }

        internal static bool ExecutePortScan(string host, int port, int timeout) => Core.TcpHelper.IsPortOpen(host, port, timeout * 1000);

        internal static bool IsUrlOnline(string url) => Kernel.PingService.IsUrlOnline(url);

        internal static bool IsValidIP(string fromIp) => Kernel.PingService.IsValidIP(fromIp);

        /// <summary>
        /// The host's address in ip, as ResolveHostIP finds it; false when it can't be resolved.
        /// </summary>
        internal static bool GetResolvedConnetionIPAddress(string host, out System.Net.IPAddress ip)
        {
            ip = ResolveHostIP(host);
            return ip != null;
        }

        /// <summary>
        /// The host's address, an IPv4 one first; null when the host can't be resolved, after a
        /// warning when showErrorMessage is set.
        /// </summary>
        internal static System.Net.IPAddress ResolveHostIP(string host, bool showErrorMessage = false)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                return null;
            }

            if (System.Net.IPAddress.TryParse(host.Trim(), out var address))
            {
                return address;
            }

            try
            {
                var addresses = System.Net.Dns.GetHostAddresses(host.Trim());
                return System.Linq.Enumerable.FirstOrDefault(addresses, a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ?? System.Linq.Enumerable.FirstOrDefault(addresses);
            }
            catch (System.Exception e) when (e is System.Net.Sockets.SocketException || e is System.ArgumentException)
            {
                if (showErrorMessage)
                {
                    Kernel.UIService.ShowWarningMessage(e.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// The MAC address of a host on the local network, as aa:bb:cc:dd:ee:ff: the host is pinged so
        /// that the system learns it, then looked up in the neighbour table (/proc/net/arp, else
        /// "arp -n"). Null when the host can't be resolved or isn't in the table.
        /// </summary>
        internal static string GetMACAddress(string host)
        {
            var address = ResolveHostIP(host);
            if (address == null)
            {
                return null;
            }

            var ip = address.ToString();
            try
            {
                using (var ping = new System.Net.NetworkInformation.Ping())
                {
                    ping.Send(address, 1000);
                }
            }
            catch (System.Net.NetworkInformation.PingException)
            {
                // An unanswered ping can still have filled the table.
            }

            var macPattern = new System.Text.RegularExpressions.Regex("([0-9A-Fa-f]{1,2}[:-]){5}[0-9A-Fa-f]{1,2}");
            string table = null;
            if (System.IO.File.Exists("/proc/net/arp"))
            {
                table = System.IO.File.ReadAllText("/proc/net/arp");
            }
            else
            {
                try
                {
                    var startInfo = new System.Diagnostics.ProcessStartInfo("arp", "-n " + ip) { RedirectStandardOutput = true, UseShellExecute = false };
                    using (var process = System.Diagnostics.Process.Start(startInfo))
                    {
                        table = process?.StandardOutput.ReadToEnd();
                        process?.WaitForExit(2000);
                    }
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    return null;
                }
            }

            foreach (var line in (table ?? string.Empty).Split('\n'))
            {
                var fields = line.Split(new[] { ' ', '\t', '(', ')' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (System.Array.IndexOf(fields, ip) < 0)
                {
                    continue;
                }

                var match = macPattern.Match(line);
                if (match.Success && match.Value != "00:00:00:00:00:00")
                {
                    return match.Value.Replace('-', ':').ToLowerInvariant();
                }
            }

            return null;
        }
    }
}
