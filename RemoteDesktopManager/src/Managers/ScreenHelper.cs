/*
 * Finds the screen a DisplayMonitor setting points to, passing the request unchanged to the kernel
 * screen helper service.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ScreenHelper
    {
        internal static Core.IScreen GetDestinationScreen(DisplayMonitor displayMonitor)
        {
            return Kernel.ScreenHelperService.GetDestinationScreen(displayMonitor);
        }
    }
}
