using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// PamVaultManager's call forms as the engine-aware callers write them. Static extensions, as IsSupported and TeamFolders
    /// are the manager's properties for the current data source.
    /// </summary>
    internal static class PamVaultManagerCallForms
    {
        extension(PamVaultManager)
        {
            /// <summary>
            /// The engine's data source (else the current one) exposes PAM vaults and is ready, and the application is
            /// not offline.
            /// </summary>
            public static bool IsSupported(ConnectionEngine engine)
            {
                var dataSource = engine?.DataSource ?? ConnectionManager.DataSource;

                return dataSource.SupportPAMVault && dataSource.IsReady && !OfflineManager.IsOffline;
            }

            /// <summary>
            /// The vaults of the current data source, which is the one the manager loads and keeps (this version keeps
            /// no list per engine).
            /// </summary>
            public static PamTeamFolderViewModel[] TeamFolders(ConnectionEngine engine) => PamVaultManager.TeamFolders;

            /// <summary>
            /// Reloads the current data source's vaults from the server, as TeamFolders(engine) reads them.
            /// </summary>
            public static void GetPamVaultsFromServer(ConnectionEngine engine) => PamVaultManager.GetPamVaultsFromServer();
        }
    }
}
