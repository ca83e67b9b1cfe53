/*
 * Adapts the Mac client's static managers to the business-layer service interfaces. Each class
 * implements one or more of these interfaces, and most members forward unchanged to a manager such
 * as SecurityManager, EncryptionManager, OptionManager, LogManager or LocalizationManager. The
 * classes hold no fields. Every read therefore reflects the managers' state at the moment of the
 * call, so user counts and data source checks change as soon as the active data source or user
 * list does. The only logic of their own is a few small decisions: picking a password estimator,
 * counting users, checking the data source type, and formatting log lines.
 */
using Daldevel.NativeHelper.Mac.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using System;
using System.Data;
using System.Diagnostics;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;

namespace Daldevel.RemoteDesktopManager.Mac
{
	/// <summary>
	/// Serves both the security interface and the encryption interface from one object. Identity,
	/// permission, user, role and group queries go to SecurityManager and the matching managers.
	/// Every encryption call is handed unchanged to EncryptionManager.
	/// </summary>
	class BusinessSecurityService : IBusinessSecurityService, IBusinessEncryptionService
	{
		public string CurrentLoggedUserName
		{
			get
			{
				return SecurityManager.CurrentLoggedUserName;
			}
		}

		public string CurrentUserInfoID
		{
			get
			{
				return SecurityManager.UserInfoIDValue;
			}
		}

		public string CurrentWindowsUserName
		{
			get
			{
				return SecurityManager.CurrentWindowsUserName;
			}
		}

		public bool IsAdministrator
		{
			get
			{
				return SecurityManager.IsAdministrator;
			}
		}

		public string CalculateMD5(byte[] image)
		{
			return EncryptionManager.CalculateMD5(image);
		}

		public string DecryptBasic(string cipherText, string code)
		{
			return EncryptionManager.DecryptBasic(cipherText, code);
		}

		public byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue)
		{
			return EncryptionManager.DecryptWithSalt(cipherText, passPhrase, saltValue);
		}

		public string DecryptWithSalt(string plainText, string passPhrase, string saltValue)
		{
			return EncryptionManager.DecryptWithSalt(plainText, passPhrase, saltValue);
		}

		public string EncryptBasic(string text, string code)
		{
			return EncryptionManager.EncryptBasic(text, code);
		}

		public byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue)
		{
			return EncryptionManager.EncryptWithSalt(plainText, passPhrase, saltValue);
		}

		public string EncryptWithSalt(string plainText, string passPhrase, string saltValue)
		{
			return EncryptionManager.EncryptWithSalt(plainText, passPhrase, saltValue);
		}

		/// <summary>
		/// The estimator is chosen from the active data source's PasswordStrengthMethod setting,
		/// not fixed by the method name. PasswordScoreTxt and any value not listed use the Google
		/// estimator. Both Zxcvbn settings make the same Zxcvbn call, so the word-list variant
		/// behaves here exactly like plain Zxcvbn.
		/// </summary>
		public int EstimatePasswordWithGoogleMethod(string password)
		{
			switch (ConnectionManager.DataSourceSettings.PasswordStrengthMethod)
			{
				case PasswordStrengthCalculator.PasswordScoreTxt:
					return PasswordQualityHelper.EstimatePasswordWithGoogleMethod(password);
				case PasswordStrengthCalculator.Zxcvbn:
				case PasswordStrengthCalculator.ZxcvbnWithWordList:
					return PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(password);
				default:
					return PasswordQualityHelper.EstimatePasswordWithGoogleMethod(password);
			}
		}

		/// <summary>
		/// Always uses Zxcvbn, whatever the data source setting says; contrast with the
		/// setting-driven method above.
		/// </summary>
		public int EstimatePasswordWithZxcvbnMethod(string password)
		{
			return PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(password);
		}

		public string FormatCustomSecurityRoles(string[] roles)
		{
			return SecurityRoleManager.FormatRoles(roles);
		}

		public GroupInfoEntity[] GetAllGroupInfos()
		{
			return GroupInfoManager.GetAllGroupInfos();
		}

		public RoleEntity[] GetAllRoles()
		{
			return RoleManager.GetAllRoles();
		}

		/// <summary>
		/// Passes true to the user manager, the same argument the user counts in
		/// BusinessSecurityScoreService use, so both work from the same list.
		/// </summary>
		public UserEntity[] GetAllUsers()
		{
			return UserManager.GetAllUsers(true);
		}

		public int? GetAppearanceCount(string password)
		{
			return PasswordQualityHelper.GetAppearanceCount(password);
		}

		public string GetDeletePermissions(Connection connection)
		{
			return SecurityManager.GetDeletePermissions(connection);
		}

		public string GetEditPermissions(Connection connection)
		{
			return SecurityManager.GetEditPermissions(connection);
		}

		public LicenseAssignmentEntity[] GetLicenseActiveUsers(string serial)
		{
			return SecurityManager.DefaultManager.GetLicenseUsers(serial);
		}

		public PasswordPwnedResult GetPasswordPwned(string value)
		{
			return PwnedManager.IsPasswordPwned(value);
		}

		public string GetPasswordQualityString(int value)
		{
			return PasswordStrengthManager.GetQualityText(value);
		}

		public string GetRoleName(string roleID)
		{
			return RoleManager.GetRoleName(roleID);
		}

		public string GetSecurityGroupName(Guid securityGroup, GroupInfoEntity[] allGroupInfos)
		{
			return SecurityManager.GetSecurityGroupName(securityGroup, allGroupInfos);
		}

		public string GetSecurityGroupNames(Connection connection)
		{
			// The groups of the folders above the entry are included.
			return SecurityManager.GetSecurityGroupNames(connection);
		}

		public DataTable GetUserGroupInfosForAdministration()
		{
			return SecurityManager.GetUserGroupInfosForAdministration();
		}

		public string GetUsernameByUserInfoID(Guid userInfoID)
		{
			return UserManager.GetUserNameByUserInfoID(userInfoID);
		}

		public string GetViewPermissions(Connection connection)
		{
			return SecurityManager.GetViewPermissions(connection);
		}
	}

	/// <summary>
	/// Supplies the figures a security score is built from. Each property reads live manager state.
	/// The user-based counts fetch the full user list again on every read, so reading all three
	/// makes three separate GetAllUsers calls.
	/// </summary>
	class BusinessSecurityScoreService : IBusinessSecurityScoreService
	{
		/// <summary>
		/// False when no data source is loaded. Otherwise true only when the active source is an
		/// RDMSConnectionDataSource instance, subclasses included.
		/// </summary>
		public bool IsBRAROVAN
		{
			get
			{
				if (DataSourceManager.DataSource != null)
				{
					return DataSourceManager.DataSource is RDMSConnectionDataSource;
				}
				return false;
			}
		}

		/// <summary>
		/// All three conditions must hold: a data source is loaded, it reports itself as advanced,
		/// and its usage is Enterprise. An advanced source with any other usage, or a non-advanced
		/// source, gives false.
		/// </summary>
		public bool IsEnterpriseDataSource
		{
			get
			{
				if (DataSourceManager.DataSource == null)
				{
					return false;
				}
				if (DataSourceManager.DataSource.IsAdvancedDataSource)
				{
					return DataSourceManager.DataSource.DataSourceUsage == DataSourceUsage.Enterprise;
				}
				return false;
			}
		}

		public int RoleCount
		{
			get
			{
				return RoleManager.GetAllRoles().Length;
			}
		}

		public bool RootIsNeverView
		{
			get
			{
				// True only when the root connection's view override is exactly Never; every other
				// override value gives false. RootConnection and its Security are dereferenced
				// directly, so a root connection must be loaded first.
				return RootConnectionManager.RootConnection.Security.ViewOverride == SecurityRoleOverride.Never;
			}
		}

		public int UserAdministratorCount
		{
			get
			{
				// Counts users whose UserSecurity marks them as administrator. For example, five
				// users of whom two are administrators give 2, and an empty list gives 0.
				UserEntity[] allUsers = UserManager.GetAllUsers(true);
				int adminCount = 0;
				UserEntity[] array = allUsers;
				for (int i = 0; i < array.Length; i++)
				{
					if (array[i].UserSecurity.IsAdministrator)
					{
						adminCount++;
					}
				}
				return adminCount;
			}
		}

		public int UserCount
		{
			get
			{
				return UserManager.GetAllUsers(true).Length;
			}
		}

		public int UserEmailCount
		{
			get
			{
				// A user counts only when the email is neither null nor empty. For example, one
				// non-empty value, one empty string and one null give 1.
				UserEntity[] allUsers = UserManager.GetAllUsers(true);
				int emailCount = 0;
				UserEntity[] array = allUsers;
				for (int i = 0; i < array.Length; i++)
				{
					if (!string.IsNullOrEmpty(array[i].UserAccount.Email))
					{
						emailCount++;
					}
				}
				return emailCount;
			}
		}

		/// <summary>
		/// Reads the provider currently active on the data source engine rather than a stored copy,
		/// so it follows whichever engine is current when read.
		/// </summary>
		public ISecurityProvider SecurityProvider
		{
			get
			{
				return EngineCurrencyManager.DataSourceEngine.SecurityProvider.Current;
			}
		}
	}

	/// <summary>
	/// A read-only view of the current options, except EncryptionInfo, which writes straight
	/// through. Every read returns whatever the shared options object holds at that moment.
	/// </summary>
	class BusinessOptionService : IBusinessOptionService
	{
		public bool ApplicationPasswordEncrypt
		{
			get
			{
				return OptionManager.Options.ApplicationPasswordEncrypt;
			}
		}

		public System.Security.SecureString ApplicationPassword
		{
			get
			{
				return OptionManager.Options.ApplicationPassword;
			}
		}

		public string EncryptionInfo
		{
			get
			{
				return OptionManager.Options.EncryptionInfo;
			}
			// Changes the shared options object directly, so every other reader of
			// OptionManager.Options sees the new value at once. Nothing in this class persists it.
			set
			{
				OptionManager.Options.EncryptionInfo = value;
			}
		}

		public bool IsProfileEnabled
		{
			get
			{
				return ProfileManager.IsEnabled;
			}
		}

		public int SELROVIAPasswordPatternMaxItem
		{
			get
			{
				return OptionManager.Options.SELROVIAPasswordPatternMaxItem;
			}
		}

		public int NotificationExpiringDays
		{
			get
			{
				return OptionManager.Options.NotificationExpiringDays;
			}
		}

		public int NotificationExpiringPassportDays
		{
			get
			{
				return OptionManager.Options.NotificationExpiringPassportDays;
			}
		}

		public int NotificationExpiringSoftwareRenewalDays
		{
			get
			{
				return OptionManager.Options.NotificationExpiringSoftwareRenewalDays;
			}
		}

		public int NotificationExpiringWarrantyDays
		{
			get
			{
				return OptionManager.Options.NotificationExpiringWarrantyDays;
			}
		}

		public PingConnectionMethod PingConnectionMethod
		{
			get
			{
				return OptionManager.Options.PingConnectionMethod;
			}
		}

		public int PingTimeout
		{
			get
			{
				return OptionManager.Options.PingTimeout;
			}
		}

		public bool IsDebugLevel(DebugLevel level)
		{
			return OptionManager.Options.IsDebugLevel(level);
		}

		public bool IsProfilerLevel(ProfilerLevel level)
		{
			return OptionManager.Options.IsProfilerLevel(level);
		}
	}

	/// <summary>
	/// Closing the process and the returned success flag are left entirely to
	/// OpenedConnectionManager.
	/// </summary>
	class BusinessOpenedConnectionService : IBusinessOpenedConnectionService
	{
		public bool CloseProcess(Process process, Connection connection)
		{
			return OpenedConnectionManager.CloseProcess(process, connection);
		}
	}

	/// <summary>
	/// Maps the base logging API onto LogManager, fixing the extra flags LogManager takes on each
	/// call. User-facing errors are shown through MessageHelper instead of being logged.
	/// </summary>
	class BusinessLogService : BusinessLogServiceBase
	{
		public override void LogDebug(string message, DebugLevel level = DebugLevel.Warning)
		{
			// The level defaults to Warning when the caller omits it. The trailing false is the
			// same for every call.
			LogManager.LogDebug(message, level, false);
		}

		public override void LogDebug(Exception exception)
		{
			LogManager.LogDebug(exception, false, true);
		}

		public override void LogError(Exception exception)
		{
			LogManager.LogError(exception);
		}

		public override void LogError(string title, string message, LogMessageCategory category, Guid? contextId)
		{
			// Flattens the entry into one line made of the enum member name, the title and the
			// message, separated by single spaces. For example, category X, title "Save" and
			// message "failed" log "X Save failed".
			LogManager.LogError(category.ToString() + " " + title + " " + message);
		}

		public override void LogInfo(string message)
		{
			LogManager.LogInfo(message);
		}

		public override void LogSilentError(Exception exception)
		{
			LogManager.LogSilentError(exception);
		}

		public override void LogSilentError(string message)
		{
			// Unlike the exception overload above, this passes true as the extra LogManager
			// argument.
			LogManager.LogSilentError(message, true);
		}

		public override void LogValidationError(ValidationLogMessage logMessage)
		{
			LogManager.LogValidationError(logMessage);
		}

		public override void ShowErrorMessage(string message)
		{
			// Shows the message as an error dialog, leaving both optional MessageHelper arguments
			// null.
			MessageHelper.ShowError(message, null, null);
		}
	}

	/// <summary>
	/// Resolves UI strings and enum display texts through LocalizationManager. Each GetEnumText
	/// overload forwards its value unchanged, so a new enum type needs its own overload here.
	/// </summary>
	class BusinessLocalizationService : IBusinessLocalizationService
	{
		public System.Globalization.CultureInfo OriginalCultureInfo
		{
			get
			{
				return LocalizationManager.OriginalCultureInfo;
			}
		}

		/// <summary>
		/// Performs the same lookup as GetUIText below. allowNull is passed through, so the manager
		/// decides whether a missing name yields null.
		/// </summary>
		public string GetLocalizedText(string name, bool allowNull = false)
		{
			return LocalizationManager.GetUIText(name, allowNull);
		}

		public string GetEnumText(ServerFeatureRole serverFeatureRole)
		{
			return LocalizationManager.GetEnumText(serverFeatureRole);
		}

		public string GetEnumText(UserType userType)
		{
			return LocalizationManager.GetEnumText(userType);
		}

		public string GetEnumText(SecurityRoleOverride securityRoleOverride)
		{
			return LocalizationManager.GetEnumText(securityRoleOverride);
		}

		public string GetEnumText(ConnectionStatusBehavior connectionStatusBehavior)
		{
			return LocalizationManager.GetEnumText(connectionStatusBehavior);
		}

		public string GetEnumText(LicenseUserCountType licenseUserCountType)
		{
			return LocalizationManager.GetEnumText(licenseUserCountType);
		}

		public string GetEnumText(ConnectionType connectionType)
		{
			return LocalizationManager.GetEnumText(connectionType);
		}

		public string GetEnumText(LogMessageType messageType)
		{
			return LocalizationManager.GetEnumText(messageType);
		}

		public string GetEnumText(LogMessageCategory category)
		{
			return LocalizationManager.GetEnumText(category);
		}

		public string GetEnumText(ServerUserType serverUserType)
		{
			return LocalizationManager.GetEnumText(serverUserType);
		}

		public string GetEnumText(Gender gender)
		{
			return LocalizationManager.GetEnumText(gender);
		}

		public string GetEnumText(BRAROVANEdition edition)
		{
			return LocalizationManager.GetEnumText(edition);
		}

		public string GetEnumText(MandatoryProperty property)
		{
			return LocalizationManager.GetEnumText(property);
		}

		public string GetEnumText(AccessRequestAction action)
		{
			return LocalizationManager.GetEnumText(action);
		}

		public string GetEnumText(AccessRequestStatus status)
		{
			return LocalizationManager.GetEnumText(status);
		}

		public string GetUIText(string name, bool allowNull = false)
		{
			return LocalizationManager.GetUIText(name, allowNull);
		}

		public string GetYesNo(bool value)
		{
			// Returns the lblYes or lblNo resource string rather than a literal, so the text comes
			// from UIResources.
			if (value)
			{
				return UIResources.lblYes;
			}
			return UIResources.lblNo;
		}
	}
}
