using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Daldevel.Utils
{
    /// <summary>
    /// Network helpers for the sign-in checks that send the user's address.
    /// </summary>
    public static class NetworkUtils
    {
        /// <summary>
        /// The IPv4 address of the first network interface that is up and not a loopback, an empty string when
        /// there is none. It is read from this machine; no outside service is asked.
        /// </summary>
        public static string GetPublicIPAddress()
        {
            var address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(i => i.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);

            return address?.ToString() ?? string.Empty;
        }
    }
}
