namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What the root of the navigation tree is labelled with. None (0) leaves the choice to the other setting:
    /// the options' value first, then the data source's. The other names are those the tree views of the
    /// front ends switch on.
    /// </summary>
    public enum VaultRootLabel
    {
        None,
        DataSourceName,
        VaultName,
        Local,
        Repository,
        LocalAndRepository,
        Name,
        RepositoryName,
        NameRepositoryName,
        DataSource,
        Vault,
        DataSourceAndVault,
    }
}
