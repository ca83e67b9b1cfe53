/*
 * Carries the terminal connection type chosen for a batch action, or a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITerminalTargetTypeResult
    {
        bool Canceled { get; }

        BatchActionDaldevelTerminalConnectionType TargetType { get; }
    }
}
