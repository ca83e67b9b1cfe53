/*
 * Exposes the current data source's identity, settings, repository IDs and capability flags as
 * read-only properties. Each property is read from ConnectionManager, the global or private
 * connection managers, RepositoryManager or OfflineManager at every access, so values follow the
 * data source in use at that moment.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessDataSourceService : BusinessDataSourceServiceBase
{
    public override System.Guid? DataSourceID
    {
        get
        {
            // With no data source loaded, the ID is null rather than an empty Guid.
            if (ConnectionManager.DataSource == null)
            {
                return null;
            }

            return ConnectionManager.DataSource.ID;
        }
    }
    public override DataSourceSettings DataSourceSettings { get => ConnectionManager.DataSourceSettings; }
    /// <summary>
    /// A missing global vault data source gives an empty string, as PrivateRepositoryID does for a
    /// missing private data source.
    /// </summary>
    public override string GlobalRepositoryID => GlobalConnectionManager.GlobalVaultDataSource?.RepositoryID ?? string.Empty;
    public override bool IsOffline { get => OfflineManager.IsOffline; }

    /// <summary>
    /// Without a data source, sensitive properties are not resolved (false).
    /// </summary>
    public override bool MustResolveSensitiveProperties => ConnectionManager.DataSource?.MustResolveSensitiveProperties ?? false;

    public override string RepositoryID => RepositoryManager.RepositoryID;

    public override string PrivateRepositoryID => PrivateConnectionManager.PrivateDataSource?.RepositoryID ?? string.Empty;

    public override bool SupportRemoteTRPRecording { get => ConnectionManager.DataSource.SupportRemoteTRPRecording; }

    public override bool SupportRepositories { get => RepositoryManager.IsSupported(null); }
}
