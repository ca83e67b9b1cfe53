/*
 * Exposes the chosen option as a read-only int.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDaldevelSendResult
    {
        int SelectedResult { get; }
    }
}
