/*
 * Gives web requests, proxies and HttpClient handlers their proxy settings, asking
 * Kernel.ProxyService on each call.
 */
using System.Net;
using System.Net.Http;

namespace Daldevel.RemoteDesktopManager.Managers
{
	static class ProxyManager
	{
		internal static void ApplyProxy(WebRequest request) => Kernel.ProxyService.ApplyProxy(request);

		internal static IWebProxy GetWebProxy() => Kernel.ProxyService.GetWebProxy();

        internal static HttpClientHandler CreateProxyHttpClientHandler() => Kernel.ProxyService.CreateProxyHttpClientHandler();
	}
}
