namespace Daldevel.RemoteDesktopManager
{
    public enum VaultMode
    {
        None,
        Default,
        Context,
        Credentials,
        DataSource,
        Embedded,
        Global,
        GlobalVault,
        Independent,
        Linked,
        LocalTransientVault,
        Macro,
        Main,
        Manage,
        Personal,
        Private,
        PrivateVault,
        Repository,
        Root,
        Shared,
        Standard,
        SynchronizedPrivateVault,
        User,
        UserSecurity,
        UserVault,
        Vault,
        /// <summary>A data source that is no vault of another: the default value, which the data sources
        /// test under this name and other code under None.</summary>
        Normal = None,
    }
}
