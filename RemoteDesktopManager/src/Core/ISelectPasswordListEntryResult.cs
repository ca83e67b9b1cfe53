/*
 * Result of picking a password list item, with a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISelectPasswordListEntryResult
    {
        bool Canceled { get; }
        PasswordListItem Result { get; }
    }
}
