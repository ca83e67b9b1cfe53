/*
 * Proxy enums: authentication type, proxy mode, setting type and tunnel type.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum ProxyAuthenticationType
	{
		Basic,
		Ntlm
	}

	public enum ProxyMode
	{
		None,
		Link,
		Custom
	}

	public enum ProxySettingType
	{
		Default,
		NoProxy,
		Custom,
		None,
		Internet,
		System,
		Manual,
		Disabled,
		CustomProxy,
		SystemProxy,
	}

	public enum ProxyTunnelType
	{
		Http,
		Socks4,
		Socks4A,
		Socks5,
		Socks5bis,
		HttpConnection,
		TunnelLite,
		Wrap,
		None,
		Local,
		ProxyTunnelTypeNone,
		HTTPS,
		Socks5dnsRemote,
		Socks5dnsLocal,
		HttpTunnel,
		Direct,
		Tcp,
		/// <summary>
		/// Five aliases of earlier members: HTTP 0, SOCKS4 1, Socks4a 2, SOCKS5 3 and Https 11.
		/// </summary>
		HTTP = Http,
		SOCKS4 = Socks4,
		Socks4a = Socks4A,
		SOCKS5 = Socks5,
		Https = HTTPS,
	}
}
