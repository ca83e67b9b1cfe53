/*
 * Reads IPv4 addresses, either by interface name or for the primary interface.
 */
using System.Net.NetworkInformation;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface INetworkService : IService
	{
		string GetIPv4Address(string networkInterface);

		string GetPrimaryIPv4Address();

		string GetPrimaryNetworkInterface();
	}
}
