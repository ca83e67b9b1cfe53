/*
 * Declares conversions between display names and data source or data provider enum values, plus
 * reading and rewriting named parameters inside connection strings.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConnectionStringService : IService
    {
        string[] DataProviderDisplayNames { get; }
        string[] DataSourceDisplayNames { get; }
        string[] PasswordParamNames { get; }
        string[] UserIdParamNames { get; }

        string GetDataProviderDisplayNameFromType(ConnectionStringDataProviderType providerType);
        ConnectionStringDataProviderType GetDataProviderTypeFromDisplayName(string displayName);
        string[] GetDataProvidersDisplayNamesFromDataSource(ConnectionStringDataSourceType sourceType);
        string GetDataSourceDisplayNameFromType(ConnectionStringDataSourceType sourceType);
        ConnectionStringDataSourceType GetDataSourceTypeFromDisplayName(string displayName);
        /// <summary>
        /// Takes several parameter names at once, so the PasswordParamNames or UserIdParamNames
        /// arrays can be passed straight in.
        /// </summary>
        string GetParamValueFromConnectionString(string connectionString, IEnumerable<string> paramNames);
        /// <summary>
        /// Returns a new string, since .NET strings are immutable; callers must keep the return
        /// value to see the change.
        /// </summary>
        string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType);
    }
}
