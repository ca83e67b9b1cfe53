using System;
using System.Data.Common;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Writes a user name or password into a database connection string, under the key its provider uses.
    /// </summary>
    public class ConnectionStringCredentialUpdater
    {
        public string PasswordKey => "Password";

        public string UserNameKey => "User ID";

        /// <summary>
        /// The connection string with the key set to the value (removed when the value is empty); empty when the
        /// string can't be parsed.
        /// </summary>
        public string UpdateCredential(string connectionString, string key, string value, ConnectionStringDataProviderType providerType)
        {
            var builder = providerType == ConnectionStringDataProviderType.OdbcDataProvider || providerType == ConnectionStringDataProviderType.Odbc
                ? new DbConnectionStringBuilder(true) : new DbConnectionStringBuilder();
            try
            {
                builder.ConnectionString = connectionString ?? string.Empty;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(value))
            {
                builder.Remove(key);
            }
            else
            {
                builder[key] = value;
            }

            return builder.ConnectionString;
        }
    }
}
