/*
 * Picks the IP version: Default = 0, IPv4 = 1 and IPv6 = 2.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	[ProductFeatureTarget]
	public enum InternetProtocol
	{
		Default = 0,

		IPv4,

		IPv6
	}
}
