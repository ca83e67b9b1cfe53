/*
 * Result of picking a Keeper record, with a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISelectKeeperEntry
    {
        bool Canceled { get; }
        IKeeperRecord SelectedEntry { get; }
    }
}
