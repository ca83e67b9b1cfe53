/*
 * Result of picking a HashiCorp Vault entry: mount point, path, key and value, plus a nullable
 * engine type and a cancel flag.
 */
using Daldevel.RemoteDesktopManager;

namespace Core
{
    public interface ISelectHashiCorpVaultEntryResult
    {
        bool Canceled { get; }
        HashiCorpVaultEngineType? EngineType { get; }
        string Key { get; }
        string MountPoint { get; }
        string Path { get; }
        string Value { get; }
    }
}
