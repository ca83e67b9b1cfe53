using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// RepositoryManager's engine call form, as the front end writes it. A static extension, so that
    /// IsSupported(null) keeps binding to the data source overload.
    /// </summary>
    public static class RepositoryManagerCallForms
    {
        extension(RepositoryManager)
        {
            /// <summary>
            /// Whether the engine's data source has vaults (repositories).
            /// </summary>
            public static bool IsSupported(ConnectionEngine engine)
            {
                return RepositoryManager.IsSupported(engine?.DataSource);
            }
        }
    }
}
