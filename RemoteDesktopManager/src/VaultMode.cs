namespace Daldevel.RemoteDesktopManager
{
    public enum VaultMode
    {
        None,
        Credentials,
        DataSource,
        Embedded,
        Global,
        GlobalVault,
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
        SynchronizedPrivateVault,
        User,
        UserSecurity,
        UserVault,
        Vault,
        /// <summary>A data source that is no vault of another: the default value, which the data sources
        /// test under this name, the connection manager's load under Independent, the engine under
        /// Default and Standard, the offline manager under Context (the opened vault), and other code under None.</summary>
        Normal = None,
        Context = None,
        Independent = None,
        Default = None,
        Standard = None,
    }
}
