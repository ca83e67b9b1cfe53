/*
 * Reads two navigation values and builds an entry's open-connection URI, each through
 * Kernel.NavigationInternalService; nothing is stored here.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static class NavigationInternalManager
    {
        internal static string Administration => Kernel.NavigationInternalService.Administration;

        internal static string PamVault => Kernel.NavigationInternalService.PamVault;

        internal static string GenerateOpenConnectionUri(Connection connection) => Kernel.NavigationInternalService.GenerateOpenConnectionUri(connection);
    }
}
