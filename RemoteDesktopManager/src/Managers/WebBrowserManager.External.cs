using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class WebBrowserManager
    {
        /// <summary>Opens the url outside the application, in the system's default browser.</summary>
        internal static ConnectionResult OpenExternal(string url)
        {
            return WebBrowserService.OpenBrowserDefault(url);
        }
    }
}
