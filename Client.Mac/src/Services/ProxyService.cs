using System.Net;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The proxy service Kernel hands out: the options' default proxy (ProxyManager.CreateWebProxy), else the
    /// system's, as ProxyManager.ApplyProxyGlobaly sets it for the whole process. It calls none of ProxyManager's
    /// Kernel hand-ons.
    /// </summary>
    public class ProxyService : IProxyService
    {
        public string ServiceName => "ProxyService";

        public IWebProxy GetWebProxy() => ProxyManager.CreateWebProxy(OptionManager.Options.DefaultProxy) ?? WebRequest.GetSystemWebProxy();

        public void ApplyProxy(WebRequest request)
        {
            request.Proxy = GetWebProxy();
        }

        public HttpClientHandler CreateProxyHttpClientHandler() => new HttpClientHandler { Proxy = GetWebProxy(), UseProxy = true };
    }
}
