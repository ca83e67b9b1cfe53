using System.Net;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ProxyManagerCustom
    {
        extension(ProxyManager)
        {
            /// <summary>
            /// The custom proxy of the given settings; null takes the options' default proxy.
            /// </summary>
            internal static IWebProxy GetCustomWebProxy(ProxySettings proxySettings)
            {
                return ProxyManager.CreateWebProxy(proxySettings ?? OptionManager.Options.DefaultProxy);
            }
        }
    }
}
