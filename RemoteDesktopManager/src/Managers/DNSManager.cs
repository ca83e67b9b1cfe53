/*
 * Resolves a hostname against a given DNS server by passing both arguments straight to DNSService,
 * with no caching or handling of its own.
 */
using System.Net;
using System.Net.Sockets;
using System.Collections.Concurrent;
using Daldevel.Utils;
using Daldevel;
using System.Timers;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class DNSManager
    {
        internal static IPAddress GetHostByName(string hostname, string dns)
        {
            return DNSService.GetHostByName(hostname, dns);
        }
    }

}
