using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Gateway that applies a gateway id to an entry.
	/// </summary>
	static class RDPManager
	{
		internal static void InjectGateway(Connection connection, string gatewayId) => Kernel.RDPService.InjectGateway(connection, gatewayId);
	}
}
