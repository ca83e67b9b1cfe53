/*
 * Declares console-mode flags, a reset, and Run, which takes command-line style args and returns a
 * nullable int that callers must allow to be null.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConsoleService : IService
    {
        bool ConsoleMode { get; }
        bool IsJump { get; }

        void Reset();
        int? Run(string[] args);
    }
}
