/*
 * Exposes the kernel ConsoleService's ConsoleMode and IsJump flags as read-only static properties.
 */
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ConsoleManager
    {
        internal static bool ConsoleMode => ConsoleService.ConsoleMode;
        internal static bool IsJump => ConsoleService.IsJump;
    }
}
