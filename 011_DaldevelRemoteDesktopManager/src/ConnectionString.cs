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
        SqlCeDataProvider
    }

    [ProductFeatureTarget(Includes = new int[] { 0 })]
    public enum ConnectionStringDataSourceType
    {
        SqlDataSource = 0,
        SqlFileDataSource,
        OracleDataSource,
        AccessDataSource,
        OdbcDataSource,
        SqlCeDataSource
    }

    public enum ConnectionStringMode
    {
        Default,
        CredentialEntry,
        Inherited,
        Prompt
    }

	public enum DatabaseQueryExpectedResultType
	{
		SingleCommand,
		DataReport
	}
}
