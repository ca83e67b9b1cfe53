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
    }
}
