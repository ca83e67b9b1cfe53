using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// A database entry's connection string: its data sources (the kinds of database) with the data providers each
    /// can be reached through, shown under their names (the tree holds no other text for them), and the values of
    /// its parameters, read and set as DbConnectionStringBuilder parses them (ODBC's form for the ODBC providers, as
    /// ConnectionStringCredentialUpdater writes them).
    /// </summary>
    public class ConnectionStringService : IConnectionStringService
    {
        /// <summary>
        /// The data sources the editor offers, each with its providers (the later values of the enums are other
        /// names read from imports).
        /// </summary>
        private static readonly Dictionary<ConnectionStringDataSourceType, ConnectionStringDataProviderType[]> Providers = new()
        {
            [ConnectionStringDataSourceType.SqlDataSource] = [ConnectionStringDataProviderType.SqlDataProvider, ConnectionStringDataProviderType.OleDBDataProvider],
            [ConnectionStringDataSourceType.SqlFileDataSource] = [ConnectionStringDataProviderType.SqlDataProvider],
            [ConnectionStringDataSourceType.OracleDataSource] = [ConnectionStringDataProviderType.OracleDataProvider, ConnectionStringDataProviderType.OleDBDataProvider],
            [ConnectionStringDataSourceType.AccessDataSource] = [ConnectionStringDataProviderType.OleDBDataProvider],
            [ConnectionStringDataSourceType.OdbcDataSource] = [ConnectionStringDataProviderType.OdbcDataProvider],
            [ConnectionStringDataSourceType.SqlCeDataSource] = [ConnectionStringDataProviderType.SqlCeDataProvider],
        };

        public string ServiceName => "ConnectionStringService";

        public string[] DataProviderDisplayNames => Providers.Values.SelectMany(p => p).Distinct().Select(GetDataProviderDisplayNameFromType).ToArray();

        public string[] DataSourceDisplayNames => Providers.Keys.Select(GetDataSourceDisplayNameFromType).ToArray();

        public string[] PasswordParamNames => ["Password", "Pwd"];

        public string[] UserIdParamNames => ["User ID", "UID", "User", "User Name", "UserID"];

        public string GetDataProviderDisplayNameFromType(ConnectionStringDataProviderType providerType) => providerType.ToString();

        public ConnectionStringDataProviderType GetDataProviderTypeFromDisplayName(string displayName)
            => Enum.TryParse<ConnectionStringDataProviderType>(displayName, out var type) ? type : ConnectionStringDataProviderType.Undefined;

        public string[] GetDataProvidersDisplayNamesFromDataSource(ConnectionStringDataSourceType sourceType)
            => Providers.TryGetValue(sourceType, out var providers) ? providers.Select(GetDataProviderDisplayNameFromType).ToArray() : [];

        public string GetDataSourceDisplayNameFromType(ConnectionStringDataSourceType sourceType) => sourceType.ToString();

        public ConnectionStringDataSourceType GetDataSourceTypeFromDisplayName(string displayName)
            => Enum.TryParse<ConnectionStringDataSourceType>(displayName, out var type) ? type : ConnectionStringDataSourceType.Undefined;

        /// <summary>
        /// The value of the first of the names the string holds (names in any case); empty when it holds none or
        /// can't be parsed.
        /// </summary>
        public string GetParamValueFromConnectionString(string connectionString, IEnumerable<string> paramNames)
        {
            var builder = Parse(connectionString, false);
            var name = builder == null ? null : paramNames?.FirstOrDefault(builder.ContainsKey);
            return name == null ? string.Empty : Convert.ToString(builder[name]);
        }

        /// <summary>
        /// The string with each of the names it holds set to the value; holding none of them, the first name is
        /// added (as ConnectionStringCredentialUpdater adds it). Empty when the string can't be parsed.
        /// </summary>
        public string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType)
        {
            var updater = new ConnectionStringCredentialUpdater();
            var builder = Parse(connectionString, providerType == ConnectionStringDataProviderType.OdbcDataProvider || providerType == ConnectionStringDataProviderType.Odbc);
            if (builder == null || paramNames == null || paramNames.Length == 0)
            {
                return builder == null ? string.Empty : connectionString;
            }

            var names = paramNames.Where(builder.ContainsKey).DefaultIfEmpty(paramNames[0]);
            return names.Aggregate(connectionString, (text, name) => updater.UpdateCredential(text, name, newValue, providerType));
        }

        private static DbConnectionStringBuilder Parse(string connectionString, bool odbc)
        {
            try
            {
                return new DbConnectionStringBuilder(odbc) { ConnectionString = connectionString ?? string.Empty };
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
