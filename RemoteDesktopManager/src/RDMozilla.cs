/*
 * Mozilla proxy settings with explicit numbers for both enums.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum MozillaManualProxyConfigurationProxyType
	{
		Default = 0,
		Http = 1,
		Ftp = 2,
		Socks = 3,
		Ssl = 4
	}

	public enum MozillaNetworkProxyType
	{
		/// <summary>
		/// Default is -1 and no member holds 3, so casting 3 yields an unnamed value.
		/// </summary>
		Default = -1,
		NoProxy = 0,
		ManualProxyConfiguration = 1,
		ProxyAutoConfiguration = 2,
		AutoDetectProxySettings = 4,
		UseSystemProxySettings = 5
	}
}
