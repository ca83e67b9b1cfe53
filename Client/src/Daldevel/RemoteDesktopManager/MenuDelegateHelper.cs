/*
 * Runs a menu update action and, instead of letting an exception escape, logs a debug line naming
 * the menu and then the exception.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public static class MenuDelegateHelper
    {
        public static void SafeNeedsUpdate(string menuName, Action update)
        {
            try
            {
                update();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(menuName + ".NeedsUpdate failed.");
                LogManager.LogSilentError(ex, false);
            }
        }
    }
}
