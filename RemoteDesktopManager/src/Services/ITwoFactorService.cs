/*
 * Declares multi-factor authentication support: descriptors found by type or name, editing a data
 * source's MFA settings, and checks of a TwoFactorInfo in data-source or server mode.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITwoFactorService : IService
    {
        BaseTwoFactorDescriptor[] Descriptors { get; }

        void EditDataSourceMFA(BaseConnectionDataSource dataSource);

        BaseTwoFactorDescriptor Find(TwoFactorAuthenticationType authenticationType);

        BaseTwoFactorDescriptor FindByName(string name);

        /// <summary>
        /// The data-source check needs the data source; the server check takes only the info.
        /// </summary>
        bool ValidateDataSourceMode(TwoFactorInfo info, BaseConnectionDataSource dataSource);

        bool ValidateServerMode(TwoFactorInfo info);
    }
}
