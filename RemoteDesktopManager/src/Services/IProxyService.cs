/*
 * Exposes proxy settings three ways: applied to a WebRequest, as an IWebProxy, or inside a new
 * HttpClientHandler.
 */
using System.Net;
using System.Net.Http;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IProxyService : IService
    {
        void ApplyProxy(WebRequest request);

        IWebProxy GetWebProxy();

        HttpClientHandler CreateProxyHttpClientHandler();
    }
}
