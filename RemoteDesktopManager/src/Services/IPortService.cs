/*
 * Checks whether a port is in use and picks a random port, from 10000 to 65535 by default, with
 * flags to exclude several port groups.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;


namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IPortService : IService
	{
		bool IsPortInUse(int port);

		int RandomPort(int fromValue = 10000, int toValue = 65535, bool excludeWellKnownPorts = true, bool excludeRegisteredPorts = true, bool excludeSessionsPorts = true, int[] excludedCustomPorts = null, bool checkPortInUse = false);
	}
}
