/*
 * Stores, reads and removes refresh tokens per username. It reads a device key, or gets one and
 * sets it through GetOrSetDeviceKey.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface ILucidService : IService
	{
		void AddRefreshToken(string username, string refreshToken);

		LucidDeviceKey GetDeviceKey();

		LucidDeviceKey GetOrSetDeviceKey();

		string GetRefreshToken(string username);

		void RemoveRefreshToken(string username);
	}
}
