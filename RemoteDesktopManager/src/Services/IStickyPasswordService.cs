/*
 * Wraps a password manager vault. Initialize takes a user name and password and returns a bool;
 * IsInitialized and Vault expose the state, and accounts are read by long id or all at once.
 */
using PasswordManagerAccess.StickyPassword;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IStickyPasswordService : IService
    {
        bool IsInitialized { get; }

        Vault Vault { get; }

        Account GetAccount(long id);

        Account[] GetAccounts();

        bool Initialize(string username, string password);
    }
}
