/*
 * Declares plain enumerations with no logic. They are shared elsewhere for session recording
 * display and folders, syslog severity and facility, password check results, and repository and
 * download choices, among others. A member with no explicit value takes the previous member's
 * value plus one. Inserting or reordering members therefore renumbers every member after it.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	public enum AzureInteractiveMode
	{
		Default = 0,
		Shared = 1,
		/// <summary>
		/// Implicitly 2, so ExternalDefaultBrowser is 3, continuing from the explicit Shared = 1.
		/// </summary>
		WindowsDefault,
		ExternalDefaultBrowser,
	}
	public enum MatchDetectionType
	{
		Unknown,
		BaseDomain,
		Host,
		StartsWith,
		RegularExpression,
		Exact,
		Never
	}
	public enum DataEntryCryptocurrencyType
	{
		Bitcoin
	}
    public enum BlockchainSource
    {
        BlockchainCom
    }
	[AngularModelGenerator]
	public enum TemplateSearchPathMode
	{
		Default = 0,
		None = 1,
		List = 2,
		Inherited = 3
	}
    public enum SessionRecordingVisualIndicatorMode
    {
        TabImage = 0,
        TabTitle = 1,
        Both = 2,
        None = 3,
        /// <summary>
        /// Picture is implicitly 4, and the later members run on from there. They follow the
        /// explicit 0 to 3 of the first four members.
        /// </summary>
        Picture,
        TitleAndPicture,
        Title,
        TitleBarAndThumbnail,
        ThumbnailOnly,
        TitleBarOnly,
    }
	public enum Level
	{
		/// <summary>
		/// Emergency is 0 and each next member adds one, ending at Debug = 7. This is the syslog
		/// severity order, from most to least severe.
		/// </summary>
		Emergency = 0,
		Alert,
		Critical,
		Error,
		Warning,
		Notice,
		Information,
		Debug
	}
	public enum Facility
	{
		/// <summary>
		/// Kernel is 0 and Local7 is 23, which is the syslog facility numbering. Moving or
		/// inserting a member changes the number of every facility after it.
		/// </summary>
		Kernel,
		User,
		Mail,
		Daemon,
		Auth,
		Syslog,
		Lpr,
		News,
		UUCP,
		Clock,
		Auth2,
		FTP,
		NTP,
		LogAudit,
		LogAlert,
		Clock2,
		Local0,
		Local1,
		Local2,
		Local3,
		Local4,
		Local5,
		Local6,
		Local7
	}
	public enum SyslogEvent
	{
		User,
		Group,
		Role,
		Login,
		Error,
		Connection
	}
	public enum StartupMinimizedState
	{
		Both,
		ToTaskbar,
		ToSystray
	}
	public enum NotificationPopupMessage
	{
		Show,
		Never
	}
	[AngularModelGenerator]
	public enum PasswordPwnedResult
	{
		Success,
		Failure,
		Timeout,
		UnknownError,
		Good,
		Pwned,
		ErrorWithKeepPasswordChoice,
		ErrorWithDiscardPasswordChoice,
		Unknown,
		Error,
		NotChecked,
		Exception,
		InvalidResponse,
		Safe,
		Disabled,
		UnableToCheck,
		Valid,
		CantConnect,
		TimedOut,
	}
	public enum TabColoringMode
	{
		Default,
		LightLight,
		Light,
		Transparent,
		None
	}
	public enum VMWareConsoleCategory
	{
		Embedded,
		External,
		RequiredLicensed,
		NonUpdatable,
		VMRC,
	}
	public enum WaykAuthenticationMode
	{
		Host,
		UniqueID,
		Basic,
	}
	public enum ChromeDownloadAction
	{
		Default,
		Save,
		SaveAs,
		Execute,
		None
	}
	public enum DwlCredentialsSource
	{
		Default,
		None,
		Inherited,
		CredentialRepository
	}
	public enum DataSourceVPNType
	{
		Default,
		OnFirstConnect,
		None,
	}
	public enum ReportDisplayType
	{
		Html,
		Editor
	}
	public enum ConnectionStringType
	{
		Console,
		Scheduler,
		Vault
	}
	public enum MemberType
	{
		User,
		Group
	}
    public enum RepositoryTypeId
    {
        SharedRepository,
        PrivateVault,
        /// <summary>
        /// Favorites is set to 3, so no member of this enum has the value 2.
        /// </summary>
        Favorites = 3,
    }
    [AngularModelGenerator]
    public enum SessionRecordingDirectoryMode
    {
        Default,
        Inherited,
        Custom,
        Root,
        CustomDirectory,
        PortableGroup,
        SessionManager,
        Inherit,
        UserCustomPath,
        CustomPath,
        ActiveMacro,
        UseCustomParameters,
        New,
        Override,
        NewOrInherited,
        OverrideOrInherited,
    }
}
