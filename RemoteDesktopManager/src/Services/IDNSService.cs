/*
 * Resolves a host name to an IP address; the dns argument is optional and defaults to null.
 */
using System.Net;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDNSService : IService
    {
        IPAddress GetHostByName(string hostName, string dns = null);
    }
}
