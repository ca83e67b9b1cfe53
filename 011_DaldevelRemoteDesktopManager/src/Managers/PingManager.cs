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
        /// showErrorMessage is forwarded unchanged.
        /// </summary>
        internal static string GetHostName(string host, bool showErrorMessage) => Kernel.PingService.GetHostName(host, showErrorMessage);

        internal static bool IsOnline(IsOnlineParameter parameters) => Kernel.PingService.IsOnline(parameters);

        /// <summary>
        /// Returns a string from the alternate host list; the check method is chosen by the caller.
        /// </summary>
        internal static string IsOnlineAlternateHostList(Connection connection, IEnumerable<string> alternateHostList, PingConnectionMethod method) => Kernel.PingService.IsOnlineAlternateHostList(connection, alternateHostList, method);

        internal static bool IsUrlOnline(string url) => Kernel.PingService.IsUrlOnline(url);

        internal static bool IsValidIP(string fromIp) => Kernel.PingService.IsValidIP(fromIp);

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
    }
}
