/*
 * Carries the batch-action target connection type a user picked, or that the prompt was canceled.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRebexTargetTypeResult
    {
        bool Canceled { get; }

        BatchActionPuttyRebexConnectionType TargetType { get; }
    }
}
