/*
 * Two-factor setup outcome: the TwoFactorInfo and a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ITwoFactorConfigurationResult
    {
        bool Canceled { get; }
        TwoFactorInfo Info { get; }
    }
}
