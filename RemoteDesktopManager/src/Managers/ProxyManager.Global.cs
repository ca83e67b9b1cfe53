using System;
using System.Net;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ProxyManagerGlobal
    {
        extension(ProxyManager)
        {
            /// <summary>
            /// The proxy the settings name: a manual one with its credentials, none, or null for the system's.
            /// </summary>
            internal static IWebProxy CreateWebProxy(ProxySettings proxySettings)
            {
                switch (proxySettings?.ProxySettingType)
                {
                    case ProxySettingType.Manual:
                    case ProxySettingType.Custom:
                        var proxy = new WebProxy(proxySettings.Address, proxySettings.Port)
                        {
                            BypassProxyOnLocal = proxySettings.BypassOnLocal,
                            BypassList = (proxySettings.BypassList ?? string.Empty).Split(new[] { ';', ',', ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        };
                        if (proxySettings.ProxyCredentialSettingType == ProxyCredentialSettingType.Custom)
                            proxy.Credentials = new NetworkCredential(proxySettings.UserName, proxySettings.Password, proxySettings.Domain);
                        else if (proxySettings.ProxyCredentialSettingType == ProxyCredentialSettingType.MatchProxy)
                            proxy.UseDefaultCredentials = true;
                        return proxy;
                    case ProxySettingType.NoProxy:
                    case ProxySettingType.None:
                        return new WebProxy();
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Makes the options' default proxy the one every new HTTP client of the process goes through.
            /// </summary>
            internal static void ApplyProxyGlobaly()
            {
                HttpClient.DefaultProxy = ProxyManager.CreateWebProxy(OptionManager.Options.DefaultProxy) ?? WebRequest.GetSystemWebProxy();
            }
        }
    }
}
