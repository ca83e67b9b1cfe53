/*
 * Result of picking a KeePass entry: a KeePassAccount, custom CredentialInfo with its
 * IsCustomCredentials flag, and a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;

namespace Core
{
    public interface ISelectKeePassEntry
    {
        CredentialInfo CustomCredentials { get; }
        bool IsCustomCredentials { get; }
        KeePassAccount KeePassAccount { get; }
        bool Canceled { get; }
    }
}
