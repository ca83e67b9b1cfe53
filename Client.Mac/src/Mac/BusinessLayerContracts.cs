using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Data;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;

namespace Daldevel.RemoteDesktopManager.Services
{
	// The business layer's contracts that the macOS services (Mac/BusinessLayerServices.cs) implement:
	// the members are those that file implements.

	public interface IBusinessEncryptionService
	{
		string CalculateMD5(byte[] image);
		string DecryptBasic(string cipherText, string code);
		byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue);
		string DecryptWithSalt(string plainText, string passPhrase, string saltValue);
		string EncryptBasic(string text, string code);
		byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue);
		string EncryptWithSalt(string plainText, string passPhrase, string saltValue);
	}

	public interface IBusinessSecurityService
	{
		string CurrentLoggedUserName { get; }
		string CurrentUserInfoID { get; }
		string CurrentWindowsUserName { get; }
		bool IsAdministrator { get; }
		int EstimatePasswordWithGoogleMethod(string password);
		int EstimatePasswordWithZxcvbnMethod(string password);
		string FormatCustomSecurityRoles(string[] roles);
		GroupInfoEntity[] GetAllGroupInfos();
		RoleEntity[] GetAllRoles();
		UserEntity[] GetAllUsers();
		int? GetAppearanceCount(string password);
		string GetDeletePermissions(Connection connection);
		string GetEditPermissions(Connection connection);
		LicenseAssignmentEntity[] GetLicenseActiveUsers(string serial);
		PasswordPwnedResult GetPasswordPwned(string value);
		string GetPasswordQualityString(int value);
		string GetRoleName(string roleID);
		string GetSecurityGroupName(Guid securityGroup, GroupInfoEntity[] allGroupInfos);
		string GetSecurityGroupNames(Connection connection);
		DataTable GetUserGroupInfosForAdministration();
		string GetUsernameByUserInfoID(Guid userInfoID);
		string GetViewPermissions(Connection connection);
	}

	public interface IBusinessOptionService
	{
		bool ApplicationPasswordEncrypt { get; }
		System.Security.SecureString ApplicationPassword { get; }
		string EncryptionInfo { get; set; }
		bool IsProfileEnabled { get; }
		int SELROVIAPasswordPatternMaxItem { get; }
		int NotificationExpiringDays { get; }
		int NotificationExpiringPassportDays { get; }
		int NotificationExpiringSoftwareRenewalDays { get; }
		int NotificationExpiringWarrantyDays { get; }
		PingConnectionMethod PingConnectionMethod { get; }
		int PingTimeout { get; }
		bool IsDebugLevel(DebugLevel level);
		bool IsProfilerLevel(ProfilerLevel level);
	}

	public interface IBusinessLocalizationService
	{
		System.Globalization.CultureInfo OriginalCultureInfo { get; }
		string GetLocalizedText(string name, bool allowNull = false);
		string GetEnumText(ServerFeatureRole serverFeatureRole);
		string GetEnumText(UserType userType);
		string GetEnumText(SecurityRoleOverride securityRoleOverride);
		string GetEnumText(ConnectionStatusBehavior connectionStatusBehavior);
		string GetEnumText(LicenseUserCountType licenseUserCountType);
		string GetEnumText(ConnectionType connectionType);
		string GetEnumText(LogMessageType messageType);
		string GetEnumText(LogMessageCategory category);
		string GetEnumText(ServerUserType serverUserType);
		string GetEnumText(Gender gender);
		string GetEnumText(BRAROVANEdition edition);
		string GetEnumText(MandatoryProperty property);
		string GetEnumText(AccessRequestAction action);
		string GetEnumText(AccessRequestStatus status);
		string GetUIText(string name, bool allowNull = false);
		string GetYesNo(bool value);
	}

	public abstract class BusinessLogServiceBase
	{
		public abstract void LogDebug(string message, DebugLevel level = DebugLevel.Warning);
		public abstract void LogDebug(Exception exception);
		public abstract void LogError(Exception exception);
		public abstract void LogError(string title, string message, LogMessageCategory category, Guid? contextId);
		public abstract void LogInfo(string message);
		public abstract void LogSilentError(Exception exception);
		public abstract void LogSilentError(string message);
		public abstract void LogValidationError(ValidationLogMessage logMessage);
		public abstract void ShowErrorMessage(string message);
	}
}
