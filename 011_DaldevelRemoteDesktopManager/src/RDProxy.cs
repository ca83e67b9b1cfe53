namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Basic is 0.
	/// </summary>
	public enum ProxyAuthenticationType
	{
		Basic,
		Ntlm
	}

	/// <summary>
	/// None is 0. Custom is 2.
	/// </summary>
	public enum ProxyMode
	{
		None,
		Link,
		Custom
	}

	/// <summary>
	/// Default is 0 and NoProxy is 1.
	/// </summary>
	public enum ProxySettingType
	{
		Default,
		NoProxy,
		Custom
	}

	/// <summary>
	/// Http is 0. Socks5 is 3.
	/// </summary>
	public enum ProxyTunnelType
	{
		Http,
		Socks4,
		Socks4A,
		Socks5
	}
}
