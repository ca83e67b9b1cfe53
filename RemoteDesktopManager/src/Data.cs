/*
 * Defines numeric codes for data source settings: category, kind, start-up behavior, usage level,
 * where status is placed, how size information is shown, where connections come from, filter
 * placement and settings tabs. Members count up from 0 unless they have an explicit value. A
 * member written as Name = Other reuses that member's number instead of taking a new one.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum DataSourceCategory
	{
		Individual,

		Team,
		Xml,
		SimpleWithAccount,
		Local,
		FileSystem,
		Database,
		OnlineStorage,
		File,
		FTP,
		Simple,
		External,
		Online,
		HUB,
		Free,
		RDM,
		SmallTeam,
		Enterprise,
		Shared,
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
		PromptForDatasource,
		ReOpenLastConnection,
		PromptDataSource,
		ReOpenLast,
		Prompt,
		UseSpecific,
		/// <summary>
		/// This alias differs from UseDefaultDatasource only in letter case and shares its 0. A
		/// member added after it would get 1, the same as OpenLastUsedDatasource.
		/// </summary>
		UseDefaultDataSource = UseDefaultDatasource,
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
		Brarovan,
		RDMHubCloud,
		RDMHubPersonalCloud,
		RDMHubPersonalOnPremises,
		PrivateVaultDataSource,
		CyberArk,
		DaldevelOnline,
		Database,
		Virtual,
		HubPersonalLegacy,
		DODatabase,
		HTTP,
		Hub,
		AzureTable,
		USERLOCAL,
		RemoteDesktopManagerServer,
		DaldevelHubPersonal,
		DaldevelHubPersonalLegacy,
		DaldevelHubBusiness,
		DPS,
		RDMServer,
		DaldevelServer,
		Undefined,
		Invalid,
		DevolutionOnlineDrives,
		HubConnection,
		HubPersonal,
		HubPersonalV2,
		HubPersonalConnection,
		HubPersonalKeyRing,
		RDMSOnline,
		XMLConnections,
		DatabaseSQL,
		CSVFile,
		EncryptionFile,
		File,
		LocalSettings,
		Lab,
		/// <summary>
		/// None is 58, not 0, so a zero value of this type means Access.
		/// </summary>
		None,
		Local,
		DaldevelHub,
		DaldevelHubPreview,
		RemoteDesktopManagerOnline,
		GatewayHub,
		Folder,
		Sql,
		Ssh,
		RDMSDataSource,
		Server,
		SecureInternetTextFile,
		LucidDb,
		RDM_HTTP_JSON,
		OneDrive,
		MetaDataSource,
		RemoteWebApi,
		Browser,
		ThirdParty,
		Cloud,
		DeprecatedDataSource,
		SQLServerConnection,
		DaldevelServerOnline,
		DeviceSync,
		Offline,
		RemoteDesktopServicesManager,
		Online,
		IcesFile,
		Delinea,
		/// <summary>
		/// The aliases below reuse existing numbers, for example SqlServer is 1 and WebDAV is 17.
		/// New kinds belong above this line, because a member added after WebDAV would take 18, the
		/// value of ICloud.
		/// </summary>
		SqlServer = SQLServer,
		Rdms = RDMS,
		MySql = MySQL,
		BRAROVAN = Brarovan,
		Dropbox = DropBox,
		SFTP = Sftp,
		WebDAV = WebDav,
	}


	/// <summary>
	/// The explicit 0 and 1 fix the meaning of these values regardless of order.
	/// </summary>
	public enum DataSourceUsage
	{
		Free = 0,

		Enterprise = 1,
		SecretVault,
		DesktopFile,
		Manual,
		SinglePersonal,
		/// <summary>
		/// Default is 6 here, so a zero value means Free rather than Default.
		/// </summary>
		Default,
		Personal,
		Private,
		Standard,
		Shared,
		Jump,
		Unlimited,
		Normal,
		Todo,
		Global,
		UserConfiguration,
	}

	public enum DataSourceLocation
	{
		/// <summary>
		/// Statusbar is 1 here but 0 in FilterLocation, so a number cannot be moved between these
		/// two enums even where the names match.
		/// </summary>
		Default,
		Statusbar,
		NavigationPanelBottom,
		NavigationPanelTop,
		None,
		AboveTabs,
		Hidden,
		UnderTabs,
		Top,
		TopAlternate,
		Files,
		Local,
		CurrentUser,
		LocalSqlite,
		Bottom,
		Down,
	}

	public enum DataSourceInfoUnitDisplayType
	{
		Percentage,
		Bytes,
		PercentageAndBytes,
		None,
		Unlimited,
		Percent,
		All,
		Size,
		NumberOnly,
		Kb,
		PercentAndUnit,
		Unit,
		Number,
		Expiring,
		NoUnit,
		SizeBytes,
	}

	public enum DataSourceConnectionSource
	{
		Default,
		PrivateVault,
		CurrentDataSource,
	}

	public enum FilterLocation
	{
		Statusbar,
		NavigationPanelBottom,
		NavigationPanelTop,
		None,
		Bottom,
		TopBar,
		Prompt,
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
