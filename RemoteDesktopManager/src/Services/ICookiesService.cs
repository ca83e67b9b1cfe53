/*
 * Declares one call returning a System.Net.CookieContainer for a given URL.
 */
using System.Net;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ICookiesService : IService
    {
        CookieContainer GetCookieContainer(string url);
    }
}
