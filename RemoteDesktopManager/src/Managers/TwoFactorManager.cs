/*
 * Routes two-factor work to TwoFactorService: the list of descriptors, finding the descriptor for
 * an authentication type, editing a data source's multi-factor settings, and validating a
 * TwoFactorInfo either against a given data source or in server mode. Every member is a plain
 * pass-through, so behaviour on unknown types or null arguments is decided by the service.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class TwoFactorManager
    {
        internal static BaseTwoFactorDescriptor[] Descriptors { get { return TwoFactorService.Descriptors; } }

        internal static void EditDataSourceMFA(BaseConnectionDataSource dataSource)
        {
            TwoFactorService.EditDataSourceMFA(dataSource);
        }

        internal static BaseTwoFactorDescriptor Find(TwoFactorAuthenticationType authenticationType)
        {
            return TwoFactorService.Find(authenticationType);
        }

        internal static bool ValidateDataSourceMode(TwoFactorInfo info, BaseConnectionDataSource dataSource)
        {
            return TwoFactorService.ValidateDataSourceMode(info, dataSource);
        }

        internal static bool ValidateServerMode(TwoFactorInfo info)
        {
            return TwoFactorService.ValidateServerMode(info);
        }
    }
}
