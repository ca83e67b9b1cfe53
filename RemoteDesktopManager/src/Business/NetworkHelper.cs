/*
 * Exposes the ping service's active internet check as a static property that is re-read on every
 * access.
 */
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class NetworkHelper
    {
        public static bool IsInternetConnected => PingService.HasActiveInternetConnection;
    }
}
