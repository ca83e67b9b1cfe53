using Android.Content;
using Android.Graphics;
using Android.Net.Wifi;
using Android.Provider;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class NetworkHelper
    {
        /// <summary>
        /// Delegates to PingService, so the result reflects its last probe.
        /// </summary>
        public static bool IsInternetConnected => PingService.HasActiveInternetConnection;
    }
}
