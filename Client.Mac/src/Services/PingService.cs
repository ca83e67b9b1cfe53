using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The ping service Kernel hands out: whether a host answers (ICMP echo or a TCP connection to its port, as the
    /// parameter's method says), host name lookups, and the wake-on-LAN magic packet.
    /// </summary>
    public class PingService : IPingService
    {
        public string ServiceName => "PingService";

        public bool HasActiveInternetConnection => Kernel.SystemService.IsInternetConnected;

        /// <summary>
        /// The IPv4 address of the primary network interface; empty when there is none.
        /// </summary>
        public string LocalIP => Kernel.NetworkService.GetPrimaryIPv4Address();

        /// <summary>
        /// An entry can be checked when it has a host to probe.
        /// </summary>
        public bool CanCheckIsOnline(Connection connection) => connection != null && !string.IsNullOrEmpty(connection.ToIsOnlineParameter().Host);

        /// <summary>
        /// The host's name from DNS; null when it can't be resolved, after a warning when showErrorMessage is set.
        /// </summary>
        public string GetHostName(string host, bool showErrorMessage)
        {
            try
            {
                return Dns.GetHostEntry(host.Trim()).HostName;
            }
            catch (Exception e) when (e is SocketException || e is ArgumentException)
            {
                if (showErrorMessage)
                {
                    Kernel.UIService.ShowWarningMessage(e.Message);
                }

                return null;
            }
        }

        public bool IsOnline(IsOnlineParameter parameters)
        {
            var address = parameters.ResolvedHostIP ?? PingManager.ResolveHostIP(parameters.Host);
            if (address == null)
            {
                return false;
            }

            switch (parameters.Method)
            {
                case PingConnectionMethod.PortScan:
                case PingConnectionMethod.Connect:
                case PingConnectionMethod.TcpConnection:
                    return IsPortOpen(address, parameters.Port, parameters.PingTimeout);
                default:
                    return Echo(address, Math.Max(1, parameters.PacketCount), parameters.PingTimeout);
            }
        }

        /// <summary>
        /// The first host of the list that answers by the method, on the entry's port; null when none does.
        /// </summary>
        public string IsOnlineAlternateHostList(Connection connection, IEnumerable<string> alternateHostList, PingConnectionMethod method)
        {
            var port = connection.ToIsOnlineParameter().Port;
            return alternateHostList.FirstOrDefault(host => !string.IsNullOrEmpty(host) && IsOnline(new IsOnlineParameter(host, port) { Method = method }));
        }

        /// <summary>
        /// The web server at url answers a request, whatever its status.
        /// </summary>
        public bool IsUrlOnline(string url)
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Math.Max(1000, Kernel.OptionService.PingTimeout)) };
                using var response = client.Send(new HttpRequestMessage(HttpMethod.Head, url));
                return true;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                return false;
            }
        }

        public bool IsValidIP(string fromIp) => IPAddress.TryParse(fromIp, out _);

        public string ResolveHostIP(string host) => PingManager.ResolveHostIP(host)?.ToString();

        /// <summary>
        /// Broadcasts the magic packet (six 0xFF bytes, then the MAC address sixteen times) to the wake-on-LAN port of the
        /// options (9 when unset); false when the entry's MAC address is not six hexadecimal bytes or the packet can't be sent.
        /// </summary>
        public bool WakeUp(Connection connection)
        {
            var hex = new string((connection?.MetaInformation?.MAC ?? string.Empty).Where(Uri.IsHexDigit).ToArray());
            if (hex.Length != 12)
            {
                return false;
            }

            var mac = Enumerable.Range(0, 6).Select(i => byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber)).ToArray();
            var packet = Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(mac, 16).SelectMany(b => b)).ToArray();
            var port = Kernel.OptionService.Options.WakeOnLanPort > 0 ? Kernel.OptionService.Options.WakeOnLanPort : 9;
            try
            {
                using var client = new UdpClient { EnableBroadcast = true };
                client.Send(packet, packet.Length, new IPEndPoint(IPAddress.Broadcast, port));
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static bool Echo(IPAddress address, int count, int timeout)
        {
            using var ping = new Ping();
            for (int i = 0; i < count; i++)
            {
                try
                {
                    if (ping.Send(address, Math.Max(1, timeout)).Status == IPStatus.Success)
                    {
                        return true;
                    }
                }
                catch (PingException)
                {
                    return false;
                }
            }

            return false;
        }

        private static bool IsPortOpen(IPAddress address, int port, int timeout)
        {
            if (port < 1 || port > 65535)
            {
                return false;
            }

            try
            {
                using var client = new TcpClient(address.AddressFamily);
                return client.ConnectAsync(address, port).Wait(Math.Max(1, timeout)) && client.Connected;
            }
            catch (Exception e) when (e is SocketException || e is AggregateException)
            {
                return false;
            }
        }
    }
}
