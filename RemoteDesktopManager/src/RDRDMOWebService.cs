/*
 * Result, message, subscription and user enums for the RDMO types. All are implicitly numbered
 * except the delete result's first five members and the Logged alias.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum RDMOApplyLicenseResult
	{
		/// <summary>
		/// InvalidLicense is 0 and Success 1; Ok (12) is separate from Success, as IsExpired (10)
		/// is from Expired (3).
		/// </summary>
		InvalidLicense,
		Success,
		AlreadyUsed,
		Expired,
		Error,
		TrialNotValid,
		MaximumReached,
		UnableToCommunicate,
		InvalidLicenseKey,
		CloudAccountConflict,
		IsExpired,
		InvalidSubscriptionKey,
		Ok,
		AlreadyInUse,
		SubscriptionExpired,
	}

	public enum RDMOBackupHistoryFileType
	{
		Connection,
		Configuration
	}

	public enum RDMOConnectionLogMessage
	{
		Unknown,
		Info,
		Warning,
		Error,
		OpenConnection,
		AddConnection,
		EditConnection,
		DeleteConnection,
		OpenVPN,
		CloseVPN,
		CredentialsSentToPlugin,
		Comment,
		ExportedConnection,
		UserAdded,
		UserDeleted,
		UserEdited,
		SecurityGroupAdded,
		SecurityGroupDeleted,
		SecurityGroupEdited,
		RoleAdded,
		RoleDeleted,
		RoleEdited,
		MacroScriptTool,
		ExportDocuments,
		/// <summary>
		/// Future2 to Future4 hold 24 to 26.
		/// </summary>
		Future2,
		Future3,
		Future4
	}

	public enum RDMOCreateAccountResult
	{
		Error,
		Success,
		UserAlreadyExists,
		InvalidParameters
	}

	public enum RDMODeleteResult
	{
		Error = 0,
		Success = 1,
		NotFound = 2,
		AccessDenied = 3,
		InvalidData = 4,
		/// <summary>
		/// Continues from InvalidData (4): Unknown is 5, up to OverStorageQuota at 12.
		/// </summary>
		Unknown,
		Failure,
		AlreadyExist,
		AuthFailure,
		Busy,
		OverReplicationQuota,
		OverSizeLimit,
		OverStorageQuota,
	}

	public enum RDMOLoginDialogSource
	{
		Default,
		OnlineBackup,
		CustomInstaller,
		PrivateVault,
		OnlineDrive
	}

	public enum RDMOLoginResult
	{
		/// <summary>
		/// Error is 0, so an uninitialized login result reads as Error; InvalideDS (15) is distinct
		/// from InvalidDataSource (3).
		/// </summary>
		Error,
		Success,
		InvalidUserNamePassword,
		InvalidDataSource,
		DisabledDataSource,
		InvalidSubscription,
		TooManyUserForTheLicense,
		ExpiredSubscription,
		InGracePeriod,
		DisabledUser,
		UserNotFound,
		LockedUser,
		NotApprovedUser,
		UserDoesNotExists,
		NoSubscription,
		InvalideDS,
		Failed,
		/// <summary>
		/// Logged aliases Success, both 1.
		/// </summary>
		Logged = Success,
	}

	public enum RDMOMessageCategory
	{
		General,
		Subscription,
		Maintenance
	}

	public enum RDMOMessageCode
	{
		Unknown,
		TrialExpireSoon,
		SubscriptionExpireSoon,
		SubscriptionExpired
	}

	public enum RDMOMessagePriority
	{
		Info,
		Warning,
		Marketing,
		Critical
	}

	public enum RDMOOnlineBackupSubscriptionPlan
	{
		None,
		Basic,
		Pro
	}

	public enum RDMOSaveAccountResult
	{
		Error,
		Success
	}

	public enum RDMOSaveBackupResult
	{
		/// <summary>
		/// Fail (5) and Failure (7) are separate values.
		/// </summary>
		Error,
		Success,
		Canceled,
		Expired,
		Invalid,
		Fail,
		AuthFailure,
		Failure,
	}

	public enum RDMOSaveResult
	{
		Error,
		Success,
		AccessDenied,
		InvalidData,
		AlreadyExists,
		MaximumReached,
		NotFound,
		LicenseExpired
	}

	public enum RDMOSubscriptionType
	{
		/// <summary>
		/// Unknown (0) and None (1) are distinct.
		/// </summary>
		Unknown,
		None,
		Basic,
		Pro,
		Enterprise,
		EssentialsUpgrade,
		Essentials,
		Premium,
	}

	public enum RDMOUserType
	{
		Builtin,
		LocalWindows,
		SqlServer,
		Domain
	}
}
