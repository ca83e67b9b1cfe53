/*
 * Passes device-key and refresh-token handling to Kernel.LucidService. Refresh tokens are added,
 * read and removed by user name. GetDeviceKey and GetOrSetDeviceKey are separate service calls,
 * and both return a LucidDeviceKey.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;

namespace Daldevel.RemoteDesktopManager.Managers
{
	static class LucidManager
	{
		internal static void AddRefreshToken(string username, string refreshToken) => Kernel.LucidService.AddRefreshToken(username, refreshToken);

		internal static LucidDeviceKey GetDeviceKey() => Kernel.LucidService.GetDeviceKey();

		internal static LucidDeviceKey GetOrSetDeviceKey() => Kernel.LucidService.GetOrSetDeviceKey();

		internal static string GetRefreshToken(string username) => Kernel.LucidService.GetRefreshToken(username);

		internal static void RemoveRefreshToken(string username) => Kernel.LucidService.RemoveRefreshToken(username);
	}
}
