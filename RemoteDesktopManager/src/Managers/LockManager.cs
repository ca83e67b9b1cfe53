/*
 * Exposes the lock state and two two-factor unlock checks, reading Kernel.LockService on each
 * call. One check takes a TwoFactorInfo and the other a whole data source; both return the
 * service's bool.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static class LockManager
    {
        internal static string DuoAuthenticationAccountName => Kernel.LockService.DuoAuthenticationAccountName;

        internal static bool IsLocked => Kernel.LockService.IsLocked;

        internal static bool EnsureDataSourceUnlockedTwoFactor(TwoFactorInfo mfaInfo) => Kernel.LockService.EnsureDataSourceUnlockedTwoFactor(mfaInfo);

        internal static bool EnsureDataSourceUnlockedTwoFactorLegacy(BaseConnectionDataSource dataSource) => Kernel.LockService.EnsureDataSourceUnlockedTwoFactorLegacy(dataSource);
    }
}
