/*
 * Log enums: local log types numbered from 0, where Info (3) and Information (4) differ, and
 * message categories and types that start at 1.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum LocalLogType
	{
		Debug,
		Error,
		ErrorSilent,
		Info,
		Information,
		Client,
	}

	public enum LogMessageCategory
	{
		/// <summary>
		/// Explicit numbers run 1 to 27; BRAROVAN and ExternalApp continue implicitly as 28 and 29.
		/// </summary>
		Default = 1,
		Registration = 2,
		Login = 3,
		SessionManagement = 4,
		CustomInstallerManagement = 5,
		LicenseManagement = 6,
		Crm = 7,
		PersonalConnection = 8,
		Attachment = 9,
		Support = 10,
		EventSubscription = 11,
		LoginHistory = 12,
		DirectoryServices = 13,
		ForgotPassword = 14,
		BackupJob = 15,
		EncryptionKeys = 16,
		UpgradeServer = 17,
		Email = 18,
		Inventory = 19,
		ConnectionState = 20,
		WebHook = 21,
		Report = 22,
		Pam = 23,
		Office365Sync = 24,
		SlackIntegration = 25,
		DomainCache = 26,
		ExpiringNotification = 27,
		BRAROVAN,
		ExternalApp,
	}

	public enum LogMessageType
	{
		/// <summary>
		/// Starts at 1, so default(LogMessageType) is 0, which names no member; ValidationError
		/// follows as 7.
		/// </summary>
		Info = 1,
		Warning = 2,
		Debug = 3,
		Error = 4,
		ErrorSilent = 5,
		Validation = 6,
		ValidationError,
	}
}
