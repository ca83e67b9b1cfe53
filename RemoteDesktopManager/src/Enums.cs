/*
 * Holds an Android intent key constant and the app's enumerations for UI choices, settings and
 * modes. Most enums take implicit values counting from 0 in declaration order, so inserting or
 * reordering members changes their numbers. ApplicationLockTimerSetting and
 * RDPSessionLogoffTimeout set explicit values instead.
 */
using Daldevel.Picky;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The value of INTENT_URI is the same text as its name.
	/// </summary>
	public static class AndroidConsts
	{
		public const string INTENT_URI = "INTENT_URI";
	}

	public enum AddonConnectionType
	{
		AzureBlobStorageExplorer,
		AmmyyAdmin,
		AnyDesk,
		Winbox
    }

	/// <summary>
	/// Each value is the named span in milliseconds, for example OneMinute = 60000; Disabled uses
	/// -1, outside that range.
	/// </summary>
	public enum ApplicationLockTimerSetting
	{
		TwoSeconds = 2000,
		FifteenSeconds = 15000,
		ThirtySeconds = 30000,
		OneMinute = 60000,
		TwoMinutes = 120000,
		FiveMinutes = 300000,
		Disabled = -1
	}

	public enum BiometricAction
	{
		Authenticate,
		TurnOnBiometric,
		TurnOffBiometric
    }
	public enum CancelDoneToolbarStyle
	{
		SaveCancel,
		CancelOnly,
		DoneOnly,
		SubmitCancel,
		OkCancel,
		Back
	}

	public enum ClientSpec
	{
		FullMode,
		ThinClientMode,
		SmallCacheMode
	}

	public enum ConnectionInformationViewMode
	{
		ViewAllInformation,
		ViewPassword,
		None,
	}

	public enum CustomImageCategory
	{
		Image,
		Session,
		DataEntry,
		Default
    }

	public enum DarkThemePreference
	{
		SameAsDevice,
		Dark,
		Light,
		System,
	}

	public enum DefaultSection
	{
		Connection,
		PrivateVault,
		Favorite,
		Recent
	}

	public enum DialogReplaceAction
	{
		Replace,
		DoNotReplace,
	}

	/// <summary>
	/// The session classes' fingerprint prompt passes CancelNeutralOk with three button labels and
	/// acts on three of the results.
	/// </summary>
	public enum DialogType
	{
		// Standard
		Ok,
		Cancel,
		CancelOk,

		// Custom
		CancelNeutralOk,
		NeutralOk,
		Neutral,
		XYZCancel
	}

	public enum EntryTouchAction
	{
		Open,
		Menu,
		None
	}

	public enum EntryViewMode
	{
		All,
		General,
		Other
	}

	public enum FileSelectionMode
	{
		FolderAndFile,
		FileOnly,
		FileOnlyAllowCreate,
		FolderOnly
	}

	public enum GetRootConnectionItemMethod
	{
		KeepPrevious,
		ForceRegenerate
	}

	public enum LastUsageDateType
	{
		LastOpenedOn,
		LastModifiedOn,
		LastViewedOn,
		PasswordLastViewedOn,
		CreationDate
	}

	public enum ModifierKeyState
	{
		Off,
		On,
		Locked
	}

	public enum OnConnectionChangedAction
	{
		Default,
		HighlightGroup
	}

	public enum OnlineBackupDetailAction
	{
		ShowDetail,
		Restore,
		EditNote
	}

	public enum OverrideCredentialsType
	{
		NoOverride,
		Custom,
		Existing,
		Embedded,
		Default,
		Personal
	}

	public enum ProtocolNotificationAction
	{
		Cancel,
		Pause,
		Resume
	}

	/// <summary>
	/// Values equal the named number of seconds; NoTimeout is 0.
	/// </summary>
	public enum RDPSessionLogoffTimeout
	{
		NoTimeout = 0,
		FiveSeconds = 5,
		TenSeconds = 10,
		FifteenSeconds = 15
	}

	public enum RemoteType
	{
		Service,
		Task,
		Program,
		Process,
		Event,
		Printer,
		TerminalServices,
		HyperVConsole,
		Share,
		Registry
	}

	public enum RestoreDestinationKind
	{
		Current,
		NewDataSource,
		FileWithEncryption
	}

	public enum SaveAction
	{
		Edit,
		Move,
		New
	}

	public enum SearchFragmentType
	{
		DataSource,
		Administration,
		Activity,
		Multivault,
	}

	/// <summary>
	/// Members take sequential values 0 to 11 rather than powers of two, so one value names one
	/// option.
	/// </summary>
	public enum SearchViewOptions
	{
		IncludeGroupInFilter,
		IncludeTypeInFilter,
		IncludeHostInFilter,
		IncludeUserNameInFilter,
		IncludeDomainInFilter,
		IncludeDescriptionInFilter,
		IncludeKeywordsInFilter,
		IncludeInformationNotesInFilter,
		IncludeContactReferenceInFilter,
		IncludeSubConnectionInFilter,
		IncludeInformationVersion,
		UseNormalizedSearch
    };

	// The portion of security to display in the view
	// and the edit fragments
	public enum SecuritySection
	{
		All,
		Permissions,
		PasswordComplexity,
		SecuritySettings,
		None
	}

	public enum SessionTabBarDisplayMode
	{
		Automatic,
		Always,
		Never
	}

	public enum SpinnerSelectCredentialType
	{
		CredentialRepository,
		PrivateVault,
		PrivateKeyCredentialRepository,
		PrivateKeyPrivateVault,
		GatewaySessionRepository,
		SSHSessionRepository,
		GroupConnectionStringID,
		OTP,
		OTPPrivateVault,
		RSA,
		CyberArkAAM,
		SSHGateway,
		WindowsTerminal
	}
}
