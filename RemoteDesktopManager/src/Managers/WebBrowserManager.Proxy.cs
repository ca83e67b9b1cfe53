using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class WebBrowserManager
    {
        /// <summary>
        /// A new HTTP client going through the given proxy settings (the proxy settings screen tests them with it).
        /// An anonymous client doesn't send the user's default credentials to the sites it calls.
        /// </summary>
        internal static HttpClient CreateWebClient(bool anonymous, ProxySettings proxySettings)
        {
            var handler = new HttpClientHandler { UseDefaultCredentials = !anonymous };
            var proxy = ProxyManager.CreateWebProxy(proxySettings);
            if (proxy != null)
                handler.Proxy = proxy;
            return HttpUtils.CreateHttpClient(handler);
        }
    }
}
