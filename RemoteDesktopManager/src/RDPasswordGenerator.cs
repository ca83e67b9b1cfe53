/*
 * Enums for password generation, lists and checks, plus performance presets, permission values,
 * phonebook, ping, playlist, policy location and license popup settings. All are implicitly
 * numbered from 0 except three aliases, so the first member of each is its default, and inserting
 * a member renumbers every later one.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PasswordGeneratorMode
	{
		Default,
		SpecifiedSettings,
		HumanReadable,
		Pattern,
		Pronounceable,
		Strong,
		DiceWeb,
		Passphrase,
		Simple,
		SimpleWithConstraints,
		Custom,
		Advanced,
		Readable,
		Memorable,
		Complexity,
		Random,
		Syllables,
		RuleBase,
	}

	public enum PasswordListSortPriority
	{
		Default,
		User,
		Description,
		Name,
		UserName,
		ExpirationDate,
		Host,
		None,
		Manual,
		List,
		Value,
	}

	public enum PasswordManagerProFilterMode
	{
		Default,
		Accounts,
		Resources,
		Both,
		All,
		EntriesOnly,
		FolderOnly,
		EntriesInFolders,
		ShowAll,
		Resource,
		Account,
		ShowBoth,
	}

	public enum PasswordPwnedUsage
	{
		Default,
		None,
		Enabled,
		Inherited,
		Read,
		Validation,
		UseCustomSettings,
		UseDatabaseSettings,
		OptionDefault,
		InheritedMode,
		Disabled,
		Warn,
		Required,
		Discourage,
		Allow,
		Forbid,
		RDMValidateOnly,
		UserDefined,
		Custom,
		Inherit,
		DisableVerification,
		Warning,
		Pwned,
		Prevent,
		WarningIgnored,
		Error,
		Block,
		Completely,
		OnlyOffline,
		UsedForConfigurationPassword,
	}

	public enum PasswordPwnedValidationResult
	{
		Edit,
		Ignore,
		IgnoreAlways
	}

	/// <summary>
	/// Values rise from None (0) to Perfect (8), so a check like quality &gt;= Good keeps Good,
	/// Strong, VeryStrong and Perfect.
	/// </summary>
	public enum PasswordQualityEstimator
	{
		None,
		PopularPassword,
		Forbidden,
		VeryWeak,
		Weak,
		Good,
		Strong,
		VeryStrong,
		Perfect
	}

	public enum PasswordSafeDeImportMode
	{
		LoginAccount,
		CredentialUsernamePassword
	}

	public enum PasswordStateApiMode
	{
		Standard,
		WindowsIntegrated,
		Rest,
		Database,
		WindowsApi,
		ApiKey,
		WinLogon,
		WindowsIntegration,
		/// <summary>
		/// APIKey aliases ApiKey, both 5.
		/// </summary>
		APIKey = ApiKey,
	}

	public enum PasswordStrengthCalculator
	{
		Default,
		Legacy,
		Zxcvbn,
		KeePass,
		PopularPasswords,
		Advanced,
		Basic,
		ZxcvbnUpdate,
		Google,
		Native,
		TipzorJs,
		Shannon,
		None,
		Zxcvbn1,
		Zxcvbn2,
		HaveIBeenPwned,
		Entropy,
		deprecated,
		ZxcvbnWithBruteForce,
		PasswordScoreTxt,
		ZxcvbnWithWordList,
		/// <summary>
		/// ZXCVBN aliases Zxcvbn, both 2.
		/// </summary>
		ZXCVBN = Zxcvbn,
	}

	public enum PerformanceSettings
	{
		Modem288,
		Modem566,
		Broadband,
		LAN,
		Custom
	}

	public enum PermissionRightValue
	{
		/// <summary>
		/// Denied (1) and Deny (6), and Allow (2) and Yes (8), are separate values, so a check for
		/// one misses the other.
		/// </summary>
		Default,
		Denied,
		Allow,
		None,
		Undefined,
		Inherited,
		Deny,
		No,
		Yes,
		Never,
		Custom,
		ReadOnly,
		Disable,
		Enable,
		AskToUse,
		Hide,
		Show,
		Warn,
		NoAccess,
		HasAccess,
	}

	public enum PhonebookTypeList
	{
		Default,
		FileSpecific,
		Embedded,
		Linked,
		File,
	}

	public enum PingConnectionMethod
	{
		Default,
		Ping,
		PortScan,
		Connect,
		Traceroute,
		Icmp,
		TcpConnection,
	}

	public enum PingConnectionMode
	{
		Default,
		Off,
		On
	}

	public enum PingMode
	{
		Ping,
		TraceRoute,
		PortScan,
		Tracert,
	}

	/// <summary>
	/// None is 0 and Default 4, so default(PingOnlineMethod) is None, not Default.
	/// </summary>
	public enum PingOnlineMethod
	{
		None,
		Ping,
		PortScan,
		WebRequest,
		Default,
		Disabled,
		ConnectAndTraceroute,
		NoPing,
		PortBool,
		Tcp,
		Unknown,
		ICMP,
		DoNotCheck,
		TcpOpenSocket,
		UsePing,
		/// <summary>
		/// TCP aliases Tcp, value 9.
		/// </summary>
		TCP = Tcp,
	}

	public enum PlayListActionType
	{
		SelectInNavigationPane,
		OpenEmbedded,
		Open
	}

	/// <summary>
	/// Shared names do not share numbers with PlayListSaveLocation: Local is 1 here and 0 there.
	/// </summary>
	public enum PlayListLocation
	{
		Default,
		Local,
		Shared,
		PrivateVault,
		Invalid,
	}

	public enum PlayListSaveLocation
	{
		Local,
		Shared,
		PrivateVault
	}

	/// <summary>
	/// OpennedTabs (2), OpenedTabs (4) and OpenedTab (7) are distinct values.
	/// </summary>
	public enum PlayListSelectionType
	{
		NoSelection,
		SelectedEntries,
		OpennedTabs,
		None,
		OpenedTabs,
		DataSourceAll,
		Open,
		OpenedTab,
		Selection,
	}

	public enum PolicyLocation
	{
		ApplicationCurrentUser,
		ApplicationLocalMachine,
		PolicyCurrentUser,
		PolicyLocalMachine
	}

	public enum PopupLicenseExpirationType
	{
		All,
		Admin,
		Disabled,
		Yes,
		No,
		IgnoreWarningAdmin,
	}
}
