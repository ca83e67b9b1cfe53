/*
 * Seven netstat report kinds numbered 0 to 6; AllConnectionsAndListeningPorts is the zero value
 * and so the default.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum NetStatProcessType
	{
		AllConnectionsAndListeningPorts,
		FullyQualifiedDomainNamesFQDNForForeignAddresses,
		EthernetStatistics,
		EthernetPerProtocolStatistics,
		PerProtocolStatistics,
		RoutingTable,
		CurrentConnectionOffloadState
	}
}
