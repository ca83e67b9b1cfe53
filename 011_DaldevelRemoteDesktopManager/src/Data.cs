namespace Daldevel.RemoteDesktopManager
{
	public enum DataSourceCategory
	{
		Individual,

		Team
	}

	public enum DataSourceCategoryDetail
	{
		File,
		Database
	}

	public enum DataSourceStartUpType
	{
		UseDefaultDatasource,
		OpenLastUsedDatasource,
		PromptForDatasource
	}

	/// <summary>
	/// Stored data source kinds rely on this implicit order, with Access as 0. Add new kinds at the
	/// end only.
	/// </summary>
	public enum DataSourceType
	{
		Access,
		SQLServer,
		Xml,
		S3,
		Desktone,

		RDMO,

		Web,

		Ftp,

		Generic,

		DropBox,

		AddOn,

		RDMS,

		MySQL,

		SQLite,

		MariaDB,

		Sftp,

		DOD,

		WebDav,

		ICloud,

		GoogleDrive,
	}


	/// <summary>
	/// The explicit 0 and 1 fix the meaning of these values regardless of order.
	/// </summary>
	public enum DataSourceUsage
	{
		Free = 0,

		Enterprise = 1,
	}

	public enum DataSourceLocation
	{
		Default,
		Statusbar,
		NavigationPanelBottom,
		NavigationPanelTop,
		None,
	}

	public enum DataSourceInfoUnitDisplayType
	{
		Percentage,
		Bytes,
		PercentageAndBytes,
		None,
		Unlimited,
	}

	public enum DataSourceConnectionSource
	{
		Default,
		PrivateVault,
	}

	public enum FilterLocation
	{
		Statusbar,
		NavigationPanelBottom,
		NavigationPanelTop,
		None,
	}

	public enum DataSourceTabPageType
	{
		Connection,
		Advanced,
		Maintenance,
		Proxy,
		PrivateKey,
		Security,
		SSH,
		Upgrade,
		PrivateVault,
		Settings,
	}
}
