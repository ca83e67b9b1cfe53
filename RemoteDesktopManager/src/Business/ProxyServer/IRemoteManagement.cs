namespace Daldevel.RemoteDesktopManager.Business.ProxyServer
{
	/// <summary>
	/// The proxy server's remote management service contract; ProxyServerConsts maps it to its endpoint path.
	/// No operation of it is called from here.
	/// </summary>
	public interface IRemoteManagement
	{
	}
}
