/*
 * Wraps LinuxCredentialManager for business code, looking up and storing passwords by schema name
 * and key. Each call reports success as a bool.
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
