/*
 * Selects a GeoIP lookup source by explicit value, with None as 0.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	[ProductFeatureTarget]
	public enum GeoIPMode
	{
		None = 0,
		FreeGeoIP = 1,
		MaxMind = 2,
	}
}
