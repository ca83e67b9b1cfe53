/*
 * Moves focus to the embedded dashboard or the documentation view by calling the kernel's
 * EmbeddedViewService. No state is kept here.
 */
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class EmbeddedViewManager
    {
        internal static void FocusDashboard()
        {
            EmbeddedViewService.FocusDashboard();
        }

        internal static void FocusDocumentation()
        {
            EmbeddedViewService.FocusDocumentation();
        }
    }
}
