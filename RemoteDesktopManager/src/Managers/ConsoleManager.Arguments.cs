using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    internal static class ConsoleManagerArguments
    {
        extension(ConsoleManager)
        {
            /// <summary>
            /// Runs the start's (or a handed-on URL's) arguments; an exit code means they were a console command.
            /// </summary>
            internal static int? ProcessArguments(string[] arguments) => Kernel.ConsoleService.Run(arguments);
        }
    }
}
