using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Free ports for new sessions and tunnels: ports of a range drawn at random, without the kinds of ports the
    /// caller excludes (well-known 0-1023, registered 1024-49151, the ports of the data source's sessions, its own list,
    /// and with checkPortInUse the ports this machine listens on).
    /// </summary>
    public static class PortManager
    {
        private const int LastWellKnownPort = 1023;

        private const int LastRegisteredPort = 49151;

        private static readonly Random random = new Random();

        /// <summary>
        /// At most count ports, in increasing order; none when the range holds no allowed port.
        /// </summary>
        public static int[] RandomPorts(int fromValue, int toValue, bool excludeWellKnownPorts, bool excludeRegisteredPorts, bool excludeSessionsPorts, int[] excludedCustomPorts, int count = 32, bool checkPortInUse = false)
        {
            var excluded = new HashSet<int>(excludedCustomPorts ?? Array.Empty<int>());
            if (excludeSessionsPorts)
            {
                excluded.UnionWith((ConnectionManager.Connections ?? Array.Empty<Business.Connection>()).Where(c => c != null).Select(c => c.HostPort));
            }

            if (checkPortInUse)
            {
                excluded.UnionWith(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(e => e.Port));
            }

            int from = Math.Max(0, fromValue);
            int to = Math.Min(65535, toValue);
            return Enumerable.Range(from, Math.Max(0, to - from + 1))
                .Where(p => !(excludeWellKnownPorts && p <= LastWellKnownPort)
                            && !(excludeRegisteredPorts && p > LastWellKnownPort && p <= LastRegisteredPort)
                            && !excluded.Contains(p))
                .OrderBy(_ => random.Next())
                .Take(Math.Max(0, count))
                .OrderBy(p => p)
                .ToArray();
        }
    }
}
