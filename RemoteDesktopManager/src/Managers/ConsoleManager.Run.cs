using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The console run that a second instance hands on (RDMProxy): state reset, then the arguments run by ConsoleService.
    /// </summary>
    internal static class ConsoleManagerRun
    {
        extension(ConsoleManager)
        {
            internal static void Reset() => Kernel.ConsoleService.Reset();

            internal static int? Run(string[] args) => Kernel.ConsoleService.Run(args);
        }
    }
}
