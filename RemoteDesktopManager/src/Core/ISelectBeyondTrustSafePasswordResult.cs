/*
 * Result of picking a BeyondTrust Password Safe account, with a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISelectBeyondTrustSafePasswordResult
    {
        BeyondTrustPasswordSafeConsoleAccount Account { get; }
        bool Canceled { get; }
    }
}
