/*
 * Declares an IService over password box Account entries. It offers an initialization flag, Init
 * taking a CredentialsConnection, and ways to list accounts, pick one for a connection, or look
 * one up by id.
 */
using System.Collections.Generic;
using Daldevel.PasswordBoxManagement;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPasswordBoxService : IService
    {
        bool IsInitialized { get; }

        IEnumerable<Account> AccountList();

        void Init(CredentialsConnection credentialsConnection);

        Account SelectPasswordBoxEntry(CredentialsConnection credentialConnection);

        /// <summary>
        /// Follows the Try pattern: the bool result reports whether an Account came back through
        /// the out parameter.
        /// </summary>
        bool TryGetItem(string accountId, out Account account);
    }
}
