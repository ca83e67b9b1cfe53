/*
 * Carries a select-parent prompt's choices: the new parent Connection, whether to use the
 * inherited VPN and parent credentials, and a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRefactoringSelectParentResult
    {
        bool Canceled { get; set; }

        Connection NewParent { get; set; }

        bool UseInheritedVPN { get; set; }

        bool UseParentCredentials { get; set; }
    }
}
