using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The network service Kernel hands out: this machine's primary network interface (the first one up, other than
    /// loopback, with a gateway) and the IPv4 addresses of its interfaces.
    /// </summary>
    public class NetworkService : INetworkService
    {
        public string ServiceName => "NetworkService";

        /// <summary>
        /// Empty when no interface of that name is up with an IPv4 address.
        /// </summary>
        public string GetIPv4Address(string networkInterface)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.Name == networkInterface && n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString() ?? string.Empty;
        }

        public string GetPrimaryIPv4Address() => GetIPv4Address(GetPrimaryNetworkInterface());

        /// <summary>
        /// The interface's name; empty when none is up with a gateway.
        /// </summary>
        public string GetPrimaryNetworkInterface()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up &&
                                     n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                     n.GetIPProperties().GatewayAddresses.Count > 0)?.Name ?? string.Empty;
        }
    }
}
