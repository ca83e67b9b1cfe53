using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// MultiVaultAdvancedSearchManager's engine-first call forms, as the front end writes it (apart
    /// from EngineCallForms, whose AdvancedSearchManager.GetDescriptor has the same parameters).
    /// </summary>
    public static class MultiVaultAdvancedSearchManagerCallForms
    {
        extension(MultiVaultAdvancedSearchManager)
        {
            /// <summary>
            /// The descriptors are the same for every vault.
            /// </summary>
            public static MultiVaultSearchDescriptor GetDescriptor(ConnectionEngine engine, SearchItemType searchItemType) => MultiVaultAdvancedSearchManager.GetDescriptor(searchItemType);

            /// <summary>
            /// Searches only the given vaults, through the engine's data source; each result keeps
            /// the engine it came from.
            /// </summary>
            public static ConnectionCollection Search(ConnectionEngine engine, MultiVaultSearchItemParameters parameters, Business.Entities.RepositoryEntity[] repositories)
            {
                var connections = new ConnectionCollection();
                connections.AddRange(engine, engine.DataSource.GetConnectionsWithMultiVaultFilter(System.Array.ConvertAll(repositories, r => r.ID), parameters));
                return connections;
            }
        }
    }
}
