/*
 * Clears the builder's failover partner when the source connection string contains an empty
 * "Failover Partner=;" entry.
 */
using Microsoft.Data.SqlClient;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public static class SqlConnectionStringBuilderExtension
{
    public static void IncludeFailoverPartner(this SqlConnectionStringBuilder builder, string connectionString)
    {
        if (connectionString != null && connectionString.Contains("Failover Partner=;"))
            builder.FailoverPartner = string.Empty;
    }
}
