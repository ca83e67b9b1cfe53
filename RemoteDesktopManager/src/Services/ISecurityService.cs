/*
 * Declares the main security IService. Read-only flags describe which operations the current user
 * may perform and which features the security data source supports, and identity properties name
 * the current user. Methods answer add, edit and delete questions per Connection or per group,
 * produce permission text, and manage users: password reset, SQL login fix, renaming, unlocking,
 * two-factor info and group membership. Group names are resolved against a caller-supplied
 * GroupInfoEntity array.
 */
using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISecurityService : IService
    {
        bool AllowAdd { get; }

        bool AllowDelete { get; }

        bool AllowDragAndDrop { get; }

        bool AllowEdit { get; }

        bool AllowOfflineMode { get; }

        bool AllowSendKeyPassword { get; }

        bool CanExport { get; }

        bool CanImport { get; }
        bool CanMove { get; }

        bool CanViewInformations { get; }

        string CurrentWindowsUserName { get; }

        string CurrentLoggedUserName { get; }

        CustomSecurity CustomSecurity { get; }

        ISecurityManager DefaultManager { get; }

        bool IsActiveDirectoryRoleSupported { get; }

        bool IsAdministrator { get; }

        bool IsChangePasswordAllowed { get; }

        bool IsCreateDatabaseLoginSupported { get; }

        bool IsCustomRoleSupported { get; }

        bool IsDataSourceExpired { get; }

        bool IsDisableUserSupported { get; }

        bool IsFixSqlLoginSupported { get; }

        bool IsLoginEmailSupported { get; }

        bool IsMaximumUserReached { get; }

        bool IsReadOnly { get; }

        bool IsResetPasswordAllowed { get; }

        bool IsRoleSupported { get; }

        bool IsSecurityHistorySupported { get; }

        bool IsSQLWindowsAuthenticationSupported { get;  }

        bool IsTwoFactorSupported { get; }

        bool IsUnlockUsersSupported { get; }

        bool IsUserProfilePhoneNumbersSupported { get; }

        bool IsUserProfileSupported { get; }

        bool IsUserRenameSupported { get; }

        bool IsWindowsAuthenticationSupported { get; }

        /// <summary>
        /// OfflineHash and OfflineUserName are the only members here with a setter; every other
        /// property is read-only.
        /// </summary>
        string OfflineHash { get; set; }

        string OfflineUserName { get; set; }
        bool RevealPasswordDisabled { get; }
        SecuritySubDataSource SecurityDataSource { get; }

        /// <summary>
        /// The nullable Guid allows no current user id; UserInfoIDValue exposes the id as a string.
        /// </summary>
        Guid? UserInfoID { get; }

        string UserInfoIDValue { get; }

        //Method
        bool AllowRevealPassword(Connection connection, bool dontCheckConnection = false);
        CanSaveResult CanAdd(Connection connection);
        CanSaveResult CanAddInGroup(string group);
        /// <summary>
        /// For an array, the result is a plain bool; the single-connection overload returns a
        /// CanSaveResult.
        /// </summary>
        bool CanDelete(Connection[] connections);
        CanSaveResult CanDelete(Connection connection);
        CanSaveResult CanDeleteInGroup(string group);
        CanSaveResult CanEdit(Connection connection);
        CanSaveResult CanEditInGroup(string group);
        bool CanViewPassword(Connection connection);
        bool EnableAdd(Connection connection, bool isRoot);
        bool EnableDelete(Connection connection);
        bool EnableEdit(Connection connection);
        bool FixSqlLogin(UserEntity user);
        UserEntity GetCurrentLoggedInUser();
        string GetDeletePermissions(Connection connection);
        string GetEditPermissions(Connection connection);
        /// <summary>
        /// Two overloads accept the security id either as a string or as a Guid.
        /// </summary>
        string GetSecurityGroupName(string securityId, GroupInfoEntity[] groupInfos);
        string GetSecurityGroupName(Guid securityId, GroupInfoEntity[] groupInfos);
        /// <summary>
        /// separator defaults to a comma followed by a space, which joins the names.
        /// </summary>
        string GetSecurityGroupNames(Connection connection, string separator = ", ");
        TwoFactorInfo GetTwoFactorInfo(Guid userInfoID);
        Guid[] GetUserGroupInfos(Guid userInfoID);
        DataTable GetUserGroupInfosForAdministration();
        string[] GetUsersLocked();
        string GetViewPermissions(Connection connection);
        bool HasSecurityManagement();
        /// <summary>
        /// Takes the deny list as any IEnumerable of strings, together with the caller's
        /// administrator flag.
        /// </summary>
        bool IsDenied(string securityGroup, bool isAdministrator, System.Collections.Generic.IEnumerable<string> denyList);
        bool ResetPassword(UserEntity user, string newPassword);
        bool SaveTwoFactorInfo(string userSecurityEntityID, TwoFactorInfo twoFactorInfo);
        void SetResetTwoFactor(string userID, bool resetTwoFactor);
        ServerUserType[] SupportedServerUserTypes();
        SaveDataRowResult UnlockUsers(string[] users);
        bool UpdateUserName(UserEntity user);
        bool UserHasAccess(UserEntity user, UserHasAccessMode hasAccessMode);
        bool ValidateUserName(string userName, bool isWindowsAuthentication, bool isNew);
    }
}
