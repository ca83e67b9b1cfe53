/*
 * Gives business code the identity and settings of the active data source and repositories,
 * reading the managers again on each access with no caching.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessDataSourceService : BusinessDataSourceServiceBase
{
    /// <summary>
    /// When no data source or engine is present, the null-conditional reads give null here and for
    /// DataSourceSettings, an empty string for the two engine repository IDs, and false for
    /// MustResolveSensitiveProperties.
    /// </summary>
    public override Nullable<Guid> DataSourceID
        => ConnectionManager.DataSource?.ID;

    public override DataSourceSettings DataSourceSettings
        => ConnectionManager.DataSource?.Context?.DataSourceSettings;

    public override string GlobalRepositoryID
        => EngineCurrencyManager.GlobalEngine?.RepositoryID ?? string.Empty;

    public override bool MustResolveSensitiveProperties
        => ConnectionManager.DataSource?.MustResolveSensitiveProperties ?? false;

    public override string PrivateRepositoryID => EngineCurrencyManager.PrivateVaultEngine?.RepositoryID ?? string.Empty;

    public override string RepositoryID => RepositoryManager.RepositoryID;

    public override bool SupportRemoteTRPRecording => ConnectionManager.DataSource.SupportRemoteTRPRecording;

    /// <summary>
    /// Read through the data-source engine's security object, not through ConnectionManager.
    /// </summary>
    public override bool SupportRepositories => EngineCurrencyManager.DataSourceEngine.DataSource.Security.IsRepositorySupported;
}
