/*
 * Passes password lookups and stores, keyed by schema name and key, to LinuxCredentialManager and
 * returns its success flag, with the password in a SecureString.
 */
using System.Security;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

public class LinuxCredentialService : IBusinessLinuxCredentialService
{
    public bool TryGetPassword(string schemaName, string key, out SecureString password)
    {
        return LinuxCredentialManager.TryGetPassword(schemaName, key, out password);
    }

    public bool TryStorePassword(string schemaName, string key, SecureString password)
    {
        return LinuxCredentialManager.TryStorePassword(schemaName, key, password);
    }
}
