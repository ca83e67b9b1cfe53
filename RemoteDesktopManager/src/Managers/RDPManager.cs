using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Gateway that applies a gateway id to an entry.
	/// </summary>
	static class RDPManager
	{
		internal static void InjectGateway(Connection connection, string gatewayId) => Kernel.RDPService.InjectGateway(connection, gatewayId);

		/// <summary>The security package list handed to the RDP client: empty (the client's own list) for both packages this version has.</summary>
		internal static string GetAuthenticationPackageStringValue(RDPAuthenticationPackage package) => string.Empty;

		/// <summary>A KDC proxy's name as the proxy's URL (MS-KKDCP's https://NAME/KdcProxy); a URL stays as it is.</summary>
		internal static string KdcProxyNameToUrl(string name) => name.Contains("://") ? name : "https://" + name + "/KdcProxy";
	}
}
