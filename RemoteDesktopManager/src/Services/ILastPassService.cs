/*
 * Reads Account items from the PasswordManagerAccess library. IsInitialized reports readiness,
 * Init takes a credentials entry, and other members list items, fetch one by id, or select one for
 * a credentials entry.
 */
using PasswordManagerAccess.LastPass;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ILastPassService : IService
    {
        bool IsInitialized { get; }

        IEnumerable<Account> AccountList();

        void Init(Daldevel.RemoteDesktopManager.Business.CredentialsConnection credentialsConnection);

        Account SelectLastPassEntry(Daldevel.RemoteDesktopManager.Business.CredentialsConnection credentialConnection);

        bool TryGetItem(string accountId, out Account account);
    }
}
