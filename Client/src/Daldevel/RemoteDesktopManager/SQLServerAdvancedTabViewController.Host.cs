namespace Daldevel.RemoteDesktopManager
{
	public partial class SQLServerAdvancedTabViewController
	{
		/// <summary>
		/// The SQL Server connection settings the advanced sheet offers; the sheet lists them by name (nameof).
		/// </summary>
		private static class Host
		{
			public static readonly string LoginTimeout, ConnectionTimeout, CommandTimeout, ConnectionStringEx, ConnectionStringExFormat,
				Encrypt, PoolEnabled, PoolMaxSize, PoolMinSize, PoolLifeTime, ApplicationName;
		}
	}
}
