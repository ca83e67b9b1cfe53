/*
 * Defines numeric codes for database connection settings and query results, in four enums. A
 * member without an explicit value takes the previous member's number plus one, so each number
 * depends on declaration order.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Only SqlDataProvider (0) is listed in Includes. The rest follow in sequence from it.
    /// </summary>
    [ProductFeatureTarget(Includes = new int[] {0})]
    public enum ConnectionStringDataProviderType
    {
        SqlDataProvider = 0,
        OracleDataProvider,
        OleDBDataProvider,
        OdbcDataProvider,
        SqlCeDataProvider,
        Undefined,
        Npgsql,
        OdbcDsn,
        Odbc,
        MicrosoftSql,
        Unknown,
        SqlClient,
        OleDb,
        Inherit,
        None,
    }

    [ProductFeatureTarget(Includes = new int[] { 0 })]
    public enum ConnectionStringDataSourceType
    {
        // The two aliases at the end reuse 9 (MicrosoftSQLServer) and 11 (MySql). A member added
        // after MySQL would continue from 11 and get 12, the value Sybase already has, so new
        // kinds belong before MicrosoftSqlServer.
        SqlDataSource = 0,
        SqlFileDataSource,
        OracleDataSource,
        AccessDataSource,
        OdbcDataSource,
        SqlCeDataSource,
        Undefined,
        LocalConnection,
        IBMDb2,
        MicrosoftSQLServer,
        Oracle,
        MySql,
        Sybase,
        Genexus,
        MicrosoftSql,
        Excel,
        SybaseAse,
        Inherit,
        Database,
        None,
        MicrosoftSqlServer = MicrosoftSQLServer,
        MySQL = MySql,
    }

    public enum ConnectionStringMode
    {
        Default,
        CredentialEntry,
        Inherited,
        Prompt,
        CredentialRepositoryUsername,
        Local,
    }

	public enum DatabaseQueryExpectedResultType
	{
		SingleCommand,
		DataReport
	}
}
