/*
 * Carries the Connection a hub entry picker returned, or that it was canceled.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISelectDaldevelHubEntry
    {
        bool Canceled { get; }

        Connection SelectedEntry { get; }
    }
}
