/*
 * Exposes the ISecurityManager contract by forwarding each member to shared managers:
 * SecurityManager, RepositoryManager, RoleManager, UserManager, GroupInfoManager, LogManager,
 * ConnectionManager and the engine manager. Most members are one-line pass-throughs, and the class
 * keeps no fields of its own. A few members add logic. The business-unit and repository getters
 * refresh before reading. ResetMFA and ResetPassword write their own audit entries.
 * GetSecurityGroupAssignments and UpdateSecurityGroupUsers convert between each user's group list
 * plus custom-security deny lists and a per-group table of user rights. SecurityManagerDefault
 * attaches a static DefaultManager to the SecurityManager type that hands out a fresh forwarding
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Forwards every ISecurityManager member to the shared managers of the active data source, so
    /// each call reflects whichever data source is current at the time of the call rather than when
    /// this object was created.
    /// </summary>
    public class CurrentDataSourceSecurityManager : ISecurityManager
    {
        #region Implementation of ISecurityManager

        public bool CanUserSaveAzureADUser => SecurityManager.CanUserSaveAzureADUser;

        public DataSourceType DataSourceType => ConnectionManager.DataSource.DataSourceType;

        /// <summary>
        /// The default two-factor mode comes from the engine's data source settings rather than
        /// from SecurityManager, which answers IsTwoFactorSupported further down.
        /// </summary>
        public TwoFactorAuthenticationType DefaultTwoFactorAuthentication =>
            EngineCurrencyManager.DataSourceEngine.DataSourceSettings.DefaultTwoFactorAuthentication;

        public bool IsActiveDirectoryRoleSupported => SecurityManager.IsActiveDirectoryRoleSupported;

        /// <summary>
        /// Exposed under a different name than the underlying flag it reads.
        /// </summary>
        public bool IsApplicationAccessSupported => SecurityManager.IsHasAccessSupported;

        /// <summary>
        /// Business-unit and repository capabilities are answered by RepositoryManager, not
        /// SecurityManager. Of these reads, IsRepositorySupported is the only one made through a
        /// method call.
        /// </summary>
        public bool IsBusinessUnitSupported => RepositoryManager.IsBusinessUnitSupported;

        public bool IsContainedDatabaseUserSupported => SecurityManager.IsContainedDatabaseUserSupported;

        public bool IsCreateDatabaseLoginSupported => SecurityManager.IsCreateDatabaseLoginSupported;

        public bool IsCustomRoleSupported => SecurityManager.IsCustomRoleSupported;

        public bool IsDataSourceExpired => SecurityManager.IsDataSourceExpired;

        /// <summary>
        /// Read from the data source itself, not from its security sub-object like most
        /// neighbouring flags.
        /// </summary>
        public bool IsDisableSqlUserManagementSupported => ConnectionManager.DataSource.IsDisableSqlUserManagementSupported;

        public bool IsDisableUserSupported => SecurityManager.IsDisableUserSupported;

        public bool IsEntryExpiringNotificationSupported => SecurityManager.IsEntryExpiringNotificationSupported;

        public bool IsFixSqlLoginSupported => SecurityManager.IsFixSqlLoginSupported;

        public bool IsGetRepositoryNameSupported => RepositoryManager.IsGetRepositoryNameSupported;

        /// <summary>
        /// Exposed under a different name than the underlying user-profile flag.
        /// </summary>
        public bool IsJobTitleSupported => SecurityManager.IsUserProfileJobTitleSupported;

        /// <summary>
        /// Licence and linked-account support are read from the data source's Security sub-object
        /// directly, without going through SecurityManager.
        /// </summary>
        public bool IsLicensesSupported => ConnectionManager.DataSource.Security.IsLicensesSupported;

        public bool IsLinkedAccountSupported => ConnectionManager.DataSource.Security.IsLinkedAccountSupported;

        public bool IsLoginEmailSupported => SecurityManager.IsLoginEmailSupported;

        public bool IsMaximumUserReached => SecurityManager.IsMaximumUserReached;

        /// <summary>
        /// The name changes on the way out; RepositoryManager calls this flag
        /// IsManagementSupported.
        /// </summary>
        public bool IsRepositoryManagementSupported => RepositoryManager.IsManagementSupported;

        public bool IsRepositorySecurityProviderSupported => SecurityManager.IsRepositorySecurityProviderSupported;

        public bool IsRepositorySupported => RepositoryManager.IsSupported();

        public bool IsResetPasswordAllowed => SecurityManager.IsResetPasswordAllowed;

        public bool IsRoleSupported => SecurityManager.IsRoleSupported;

        public bool IsSecurityHistorySupported => SecurityManager.IsSecurityHistorySupported;

        public bool IsSQLPermissionsForUserSupported => SecurityManager.IsSQLPermissionsForUserSupported;

        public bool IsSQLWindowsAuthenticationSupported => SecurityManager.IsSQLWindowsAuthenticationSupported;

        public bool IsTlsOptionSupported => SecurityManager.IsTlsOptionSupported;

        public bool IsTwoFactorSupported => SecurityManager.IsTwoFactorSupported;

        public bool IsUnlockUsersSupported => SecurityManager.IsUnlockUsersSupported;

        public bool IsUserEmailInviteSupported => SecurityManager.IsUserEmailInviteSupported;

        public bool IsUserEmailRequired => SecurityManager.IsUserEmailRequired;

        public bool IsUserLicenceTypeModeSupported => SecurityManager.IsUserLicenceTypeModeSupported;

        public bool IsUserMustChangePasswordAtNextLogonSupported => SecurityManager.IsUserMustChangePasswordAtNextLogonSupported;

        public bool IsUserProfilePhoneNumbersSupported => SecurityManager.IsUserProfilePhoneNumbersSupported;

        public bool IsUserProfileSupported => SecurityManager.IsUserProfileSupported;

        public bool IsUserRenameSupported => SecurityManager.IsUserRenameSupported;

        public bool IsUserSupported => SecurityManager.IsUserSupported;

        public bool IsWindowsAuthenticationSupported => SecurityManager.IsWindowsAuthenticationSupported;

        /// <summary>
        /// Always false for this implementation.
        /// </summary>
        public bool IsDPSConsole => false;

        /// <summary>
        /// Legacy security mode is a data source setting, read through
        /// ConnectionManager.DataSourceSettings rather than from any manager.
        /// </summary>
        public bool UseLegacySecurity => ConnectionManager.DataSourceSettings.UseLegacySecurity;

        /// <summary>
        /// Group info reads, saves and deletes all go through GroupInfoManager, while group logging
        /// goes through LogManager like every other Log member.
        /// </summary>
        public bool DeleteGroupInfo(Guid groupInfoID)
        {
            return GroupInfoManager.DeleteGroupInfo(groupInfoID);
        }

        public bool DeleteBusinessUnit(Guid id)
        {
            return RepositoryManager.DeleteBusinessUnit(id);
        }

        public bool DeleteLicense(Business.DataSourceLicense license)
        {
            return SecurityManager.DeleteLicense(license);
        }

        /// <summary>
        /// newRepositoryID is handed on unchanged, null included, so how a missing target is
        /// treated is decided by RepositoryManager.
        /// </summary>
        public bool DeleteRepository(Guid repositoryID, Guid? newRepositoryID)
        {
            return RepositoryManager.DeleteRepository(repositoryID, newRepositoryID);
        }

        public bool DeleteRole(Business.Entities.RoleEntity role)
        {
            return RoleManager.DeleteRole(role);
        }

        public bool DeleteUser(Business.Entities.UserEntity user)
        {
            return UserManager.DeleteUser(user);
        }

        public bool FixSqlLogin(Business.Entities.UserEntity user)
        {
            return SecurityManager.FixSqlLogin(user);
        }

        public Business.Entities.GroupInfoEntity[] GetAllGroupInfos()
        {
            return GroupInfoManager.GetAllGroupInfos();
        }

        public Business.Entities.RepositoryEntity[] GetAllRepositories()
        {
            // Asks for the clone form explicitly. GetMyRepositories below instead returns the
            // manager's own Repositories array after a refresh.
            return RepositoryManager.GetAllRepositories(clone: true);
        }

        /// <summary>
        /// Only getAllRoleInformation is passed on; checkWithDomain has no effect here.
        /// </summary>
        public Business.Entities.RoleEntity[] GetAllRoles(bool checkWithDomain = false, bool getAllRoleInformation = true)
        {
            return RoleManager.GetAllRoles(getAllRoleInformation);
        }

        /// <summary>
        /// useCache is passed through unchanged. GetSecurityGroupAssignments and
        /// UpdateSecurityGroupUsers call this with false.
        /// </summary>
        public Business.Entities.UserEntity[] GetAllUsers(bool useCache = true)
        {
            return UserManager.GetAllUsers(useCache);
        }

        /// <summary>
        /// Refreshes the business units before reading them, so the returned array is the one the
        /// refresh just left in place.
        /// </summary>
        public Business.Entities.BusinessUnitEntity[] GetBusinessUnits()
        {
            RepositoryManager.RefreshBusinessUnits(false);
            return RepositoryManager.BusinessUnits;
        }

        public Business.Entities.LicenseAssignmentEntity[] GetLicenseUsers(string serial)
        {
            return UserManager.GetLicenseUsers(serial);
        }

        /// <summary>
        /// Refreshes first for the same reason; the result is the manager's repository list after
        /// that refresh.
        /// </summary>
        public Business.Entities.RepositoryEntity[] GetMyRepositories()
        {
            RepositoryManager.Refresh(false);
            return RepositoryManager.Repositories;
        }

        public Business.Entities.RepositoryAssignmentEntity[] GetRepositoryRoles(Guid repositoryId)
        {
            return SecurityManager.GetRepositoryRoles(repositoryId);
        }

        public Business.Entities.RepositoryAssignmentEntity[] GetRepositoryUsers(Guid repositoryId)
        {
            return SecurityManager.GetRepositoryUsers(repositoryId);
        }

        public Business.Entities.RoleAssignment[] GetRoleAssignments(Guid roleId)
        {
            return SecurityManager.GetRoleAssignments(roleId);
        }

        public SQLPermissionEntity GetSQLPermissionsForUser(string username)
        {
            return SecurityManager.GetSQLPermissionsForUser(username);
        }

        public Business.TwoFactorInfo GetTwoFactorInfo(Guid userInfoID)
        {
            return SecurityManager.GetTwoFactorInfo(userInfoID);
        }

        /// <summary>
        /// Same source and cache flag as GetAllUsers, but it returns list items instead of full
        /// user entities.
        /// </summary>
        public IEnumerable<Business.Models.UserListItem> GetUsersList(bool useCache = true)
        {
            return UserManager.GetUsersList(useCache);
        }

        public string[] GetUsersLocked()
        {
            return SecurityManager.GetUsersLocked();
        }

        public Guid[] GetUsersWithSubscription(bool useCache = true)
        {
            return UserManager.GetUsersWithSubscription(useCache);
        }

        /// <summary>
        /// User templates come from the data source's Security object, not from UserManager.
        /// </summary>
        public Business.UserInfoTemplate[] GetUserTemplates()
        {
            return ConnectionManager.DataSource.Security.GetUserTemplates();
        }

        public bool IsRepositoryEmpty(Guid repositoryID)
        {
            return RepositoryManager.IsRepositoryEmpty(repositoryID);
        }

        /// <summary>
        /// None of this class's own Save and Delete methods calls these Log forwarders, so
        /// recording such a change is left to the caller. Only ResetMFA and ResetPassword write
        /// their audit entry themselves.
        /// </summary>
        public void LogBusinessUnitAdded(Business.Entities.BusinessUnitEntity businessUnit)
        {
            LogManager.LogBusinessUnitAdded(businessUnit);
        }

        public void LogBusinessUnitDeleted(Business.Entities.BusinessUnitEntity businessUnit)
        {
            LogManager.LogBusinessUnitDeleted(businessUnit);
        }

        public void LogBusinessUnitEdited(Business.Entities.BusinessUnitEntity businessUnit)
        {
            LogManager.LogBusinessUnitEdited(businessUnit);
        }

        public void LogLicenseAdded(Business.DataSourceLicense license)
        {
            LogManager.LogLicenseAdded(license);
        }

        public void LogLicenseDeleted(Business.DataSourceLicense license)
        {
            LogManager.LogLicenseDeleted(license);
        }

        public void LogLicenseEdited(Business.DataSourceLicense license)
        {
            LogManager.LogLicenseEdited(license);
        }

        public void LogRepositoryAdded(Business.Entities.RepositoryEntity repository)
        {
            LogManager.LogRepositoryAdded(repository);
        }

        public void LogRepositoryDeleted(Business.Entities.RepositoryEntity repository)
        {
            LogManager.LogRepositoryDeleted(repository);
        }

        public void LogRepositoryEdited(Business.Entities.RepositoryEntity repository)
        {
            LogManager.LogRepositoryEdited(repository);
        }

        public void LogRoleAdded(Business.Entities.RoleEntity role)
        {
            LogManager.LogRoleAdded(role);
        }

        public void LogRoleDeleted(Business.Entities.RoleEntity role)
        {
            LogManager.LogRoleDeleted(role);
        }

        public void LogRoleEdited(Business.Entities.RoleEntity role)
        {
            LogManager.LogRoleEdited(role);
        }

        /// <summary>
        /// details is optional and passed on as given, null included.
        /// </summary>
        public void LogUserAdded(Business.Entities.UserEntity user, string? details = null)
        {
            LogManager.LogUserAdded(user, details);
        }

        public void LogUserDeleted(Business.Entities.UserEntity user)
        {
            LogManager.LogUserDeleted(user);
        }

        public void LogUserEdited(Business.Entities.UserEntity user)
        {
            LogManager.LogUserEdited(user);
        }

        public void LogGroupAdded(Business.Entities.GroupInfoEntity groupInfo)
        {
            LogManager.LogGroupAdded(groupInfo);
        }

        public void LogGroupDeleted(Business.Entities.GroupInfoEntity groupInfo)
        {
            LogManager.LogGroupDeleted(groupInfo);
        }

        public void LogGroupEdited(Business.Entities.GroupInfoEntity groupInfo)
        {
            LogManager.LogGroupEdited(groupInfo);
        }

        public SaveDataRowResult SaveGroupInfo(Business.Entities.GroupInfoEntity groupInfo)
        {
            return GroupInfoManager.SaveGroupInfo(groupInfo);
        }

        /// <summary>
        /// Licences are listed by the data source itself, while saving and deleting one goes
        /// through SecurityManager and logging goes through LogManager.
        /// </summary>
        public Business.DataSourceLicense[] GetLicenses()
        {
            return ConnectionManager.DataSource.GetLicenses();
        }

        /// <summary>
        /// The audit entry is written only when the reset succeeds, so a failed reset leaves no MFA
        /// log entry.
        /// </summary>
        public bool ResetMFA(Business.Entities.UserEntity user)
        {
            if (SecurityManager.ResetMFA(user))
            {
                LogManager.LogUserResetMFA(user);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike ResetMFA, the password reset is logged whether or not it succeeded; callers must
        /// read the returned flag to know the outcome.
        /// </summary>
        public bool ResetPassword(Business.Entities.UserEntity user, string newPassword)
        {
            // The result is captured before logging, so the log call runs after the reset attempt
            // and cannot alter the value returned.
            bool returnVal = SecurityManager.ResetPassword(user, newPassword);
            LogManager.LogUserResetPassword(user);
            return returnVal;
        }

        public SaveDataRowResult SaveBusinessUnit(Business.Entities.BusinessUnitEntity businessUnit)
        {
            return RepositoryManager.SaveBusinessUnit(businessUnit);
        }

        public SaveDataRowResult SaveLicense(Business.DataSourceLicense license)
        {
            return SecurityManager.SaveLicense(license);
        }

        public SaveDataRowResult SaveRepository(Business.Entities.RepositoryEntity repository, Business.Connection? template = null)
        {
            return RepositoryManager.SaveRepository(repository, template);
        }

        public SaveDataRowResult SaveRole(Business.Entities.RoleEntity role, SaveRoleElement saveElement)
        {
            return RoleManager.SaveRole(role, saveElement);
        }

        /// <summary>
        /// A null info is treated as nothing to save and reports success without touching the data
        /// source.
        /// </summary>
        public bool SaveTwoFactorInfo(Guid userInfoID, Business.TwoFactorInfo? info)
        {
            if (info == null)
            {
                return true;
            }
            // The user id is passed on as its string form.
            return SecurityManager.SaveTwoFactorInfo(userInfoID.ToString(), info);
        }

        /// <summary>
        /// This overload leaves group membership to UserManager. The overload below takes explicit
        /// group ids and goes straight to the data source's Security object, and
        /// UpdateSecurityGroupUsers uses that one.
        /// </summary>
        public SaveDataRowResult SaveUser(Business.Entities.UserEntity user, 
            bool editMode, 
            string? password, 
            Business.DataSources.SecuritySubDataSource.SaveUserInfoCustomData? customData,
            SaveUserElement saveElement)
        {
            return UserManager.SaveUser(user, editMode, password, customData, saveElement);
        }

        /// <summary>
        /// UpdateSecurityGroupUsers passes the user's whole current group list here with one id
        /// added or removed, not just the change.
        /// </summary>
        public SaveDataRowResult SaveUser(Business.Entities.UserEntity user, bool editMode, string password,
            Business.DataSources.SecuritySubDataSource.SaveUserInfoCustomData customData, Guid[] userGroupInfos, SaveUserElement saveElement)
        {
            return ConnectionManager.DataSource.Security.SaveUser(user, editMode, password, customData, userGroupInfos, saveElement);
        }

        public SaveDataRowResult SaveRole(Business.Entities.RoleEntity role, Guid[] userGroupInfos, SaveRoleElement saveElement)
        {
            return ConnectionManager.DataSource.Security.SaveRole(role, userGroupInfos, saveElement);
        }

        /// <summary>
        /// View is the user's membership; add, edit and delete follow the user's flags and its custom security's
        /// deny lists, as the user editor shows them (SecurityGroupManager.FillGroupInfoAttributes), and need view.
        /// </summary>
        public IEnumerable<Business.Entities.SecurityGroupAssignment> GetSecurityGroupAssignments(Guid groupInfoID)
        {
            // Fetched once and reused for every user's group lookup in the loop.
            var security = ConnectionManager.DataSource.Security;
            var result = new List<Business.Entities.SecurityGroupAssignment>();
            // useCache is false, and a null user array is treated as no users, giving an empty
            // result. Administrators get a row too, flagged by IsAdministrator.
            foreach (var user in GetAllUsers(false) ?? Array.Empty<Business.Entities.UserEntity>())
            {
                var userSecurity = user.UserSecurity;
                // A throwaway entity holding only the group id. After FillGroupInfoAttributes
                // runs, its View, Add, Edit and Delete are read back as this user's rights on the
                // group.
                var group = new Business.Entities.GroupInfoEntity { ID = groupInfoID };
                // The inputs are the user's administrator flag, the custom security object that
                // holds the deny lists, the user's current group ids, and the user's own add, edit
                // and delete flags.
                SecurityGroupManager.FillGroupInfoAttributes(new[] { group }, userSecurity.IsAdministrator, userSecurity.GetCustomSecurityObject(),
                    security.GetUserGroupInfos(user.ID).ToList(), userSecurity.CanAdd, userSecurity.CanEdit, userSecurity.CanDelete);
                // Add, Edit and Delete are masked by View, so a row never grants a right on a
                // group the user cannot see; for example, View false with Edit true yields Edit
                // false.
                result.Add(new Business.Entities.SecurityGroupAssignment
                {
                    ID = user.ID,
                    Name = userSecurity.Name,
                    IsAdministrator = userSecurity.IsAdministrator,
                    View = group.View,
                    Add = group.View && group.Add,
                    Edit = group.View && group.Edit,
                    Delete = group.View && group.Delete
                });
            }

            return result;
        }

        /// <summary>
        /// A user with any right is a member of the group; each right it lacks is denied there in its custom
        /// security. Only users whose membership or deny lists change are saved.
        /// </summary>
        public void UpdateSecurityGroupUsers(Guid groupInfoID, IEnumerable<Business.Entities.SecurityGroupAssignment> assignments)
        {
            var security = ConnectionManager.DataSource.Security;
            // Users are loaded once, uncached, and each incoming row is matched to one of them by
            // ID.
            var users = GetAllUsers(false) ?? Array.Empty<Business.Entities.UserEntity>();
            // The string form of the group id is the entry written to and removed from the deny
            // lists.
            var groupID = groupInfoID.ToString();
            // A null assignments sequence is treated as empty, so nothing is saved.
            foreach (var assignment in assignments ?? Enumerable.Empty<Business.Entities.SecurityGroupAssignment>())
            {
                var user = users.FirstOrDefault(u => u.ID == assignment.ID);
                // Administrator rows and rows whose ID matches no loaded user are skipped, so
                // neither is ever saved.
                if (assignment.IsAdministrator || user == null)
                {
                    continue;
                }

                // groups starts as the user's current list. Remove drops the first occurrence of
                // the id and reports whether it was found, which becomes wasMember.
                var groups = security.GetUserGroupInfos(user.ID).ToList();
                var wasMember = groups.Remove(groupInfoID);
                // For example, View false with Edit true still makes the user a member, with Add
                // and Delete put on the deny lists.
                var isMember = assignment.View || assignment.Add || assignment.Edit || assignment.Delete;
                if (isMember)
                {
                    // The id is re-appended at the end, so its position in the list can move even
                    // when membership stays the same.
                    groups.Add(groupInfoID);
                }

                var customSecurity = user.UserSecurity.GetCustomSecurityObject();
                // The deny lists are serialized before editing so the XML can be compared
                // afterwards to tell whether anything really changed.
                var before = customSecurity.ToXml();
                // A right that is not granted puts the group id on its deny list, and a granted
                // one takes it off; the three lists are handled alike.
                customSecurity.DenyAdd = SetDenied(customSecurity.DenyAdd, groupID, !assignment.Add);
                customSecurity.DenyEdit = SetDenied(customSecurity.DenyEdit, groupID, !assignment.Edit);
                customSecurity.DenyDelete = SetDenied(customSecurity.DenyDelete, groupID, !assignment.Delete);
                // The save is skipped when membership and the serialized deny lists are both
                // unchanged, for example for a member whose row repeats the rights it already has.
                if (wasMember == isMember && before == customSecurity.ToXml())
                {
                    continue;
                }

                // The edited object is stored back on the user before SaveUser is called with that
                // user.
                user.UserSecurity.SaveCustomSecurityObject(customSecurity);

                // Calls the group-aware overload in edit mode with a null password and empty
                // advanced custom data, saving the User element.
                SaveUser(user, true, null, new Business.DataSources.SecuritySubDataSource.SaveUserInfoAdvancedCustomData(), groups.ToArray(), SaveUserElement.User);
            }
        }

        /// <summary>
        /// Builds a new array: every entry equal to groupID ignoring case is dropped, then groupID
        /// is appended once if deny is set, and null input counts as empty. Example: ["A","b"] with
        /// "B" and deny true gives ["A","B"]; with deny false it gives ["A"].
        /// </summary>
        private static string[] SetDenied(string[] denied, string groupID, bool deny)
        {
            var list = (denied ?? Array.Empty<string>()).Where(d => !string.Equals(d, groupID, StringComparison.OrdinalIgnoreCase)).ToList();
            if (deny)
            {
                list.Add(groupID);
            }

            return list.ToArray();
        }

        /// <summary>
        /// The user is identified by a string id here, while most other members take a Guid or a
        /// UserEntity.
        /// </summary>
        public void SetResetTwoFactor(string userID, bool resetTwoFactor)
        {
            SecurityManager.SetResetTwoFactor(userID, resetTwoFactor);
        }

        public ServerUserType[] SupportedServerUserTypes()
        {
            return SecurityManager.SupportedServerUserTypes();
        }

        public SaveDataRowResult UnlockUsers(string[] users)
        {
            return SecurityManager.UnlockUsers(users);
        }

        public void UpdateBusinessUnitRepositories(Business.Entities.BusinessUnitEntity businessUnit, Business.Entities.RepositoryEntity[] repositories)
        {
            SecurityManager.UpdateBusinessUnitRepositories(businessUnit, repositories);
        }

        public void UpdateLicenseUsers(string serial, Business.Entities.LicenseAssignmentEntity[] itemList)
        {
            SecurityManager.UpdateLicenseUsers(serial, itemList);
        }

        /// <summary>
        /// These Update members hand each whole assignment list to SecurityManager in one call and
        /// compare nothing here, unlike UpdateSecurityGroupUsers.
        /// </summary>
        public void UpdateRepositoryRoles(Guid repositoryId, IEnumerable<Business.Entities.RepositoryAssignmentEntity> itemList)
        {
            SecurityManager.UpdateRepositoryRoles(repositoryId, itemList);
        }

        public void UpdateRepositoryUsers(Guid repositoryId, IEnumerable<Business.Entities.RepositoryAssignmentEntity> itemList)
        {
            SecurityManager.UpdateRepositoryUsers(repositoryId, itemList);
        }

        public void UpdateRoleUsers(Guid roleId, IEnumerable<Business.Entities.RoleAssignment> itemList)
        {
            SecurityManager.UpdateRoleUsers(roleId, itemList);
        }

        public bool UpdateUserName(Business.Entities.UserEntity user)
        {
            return SecurityManager.UpdateUserName(user);
        }

        public bool ValidateUserName(string userName, bool isWindowsAuthentication, bool isNew)
        {
            return SecurityManager.ValidateUserName(userName, isWindowsAuthentication, isNew);
        }

        #endregion
    }

    /// <summary>
    /// SecurityManager.DefaultManager: the security manager of the current data source, which the management pages
    /// take when none is handed to them.
    /// </summary>
    internal static class SecurityManagerDefault
    {
        /// <summary>
        /// A C# extension block that adds a static member to the SecurityManager type itself, so
        /// callers can write SecurityManager.DefaultManager.
        /// </summary>
        extension(SecurityManager)
        {
            // Each read builds a new instance, and because the class has no fields, every instance
            // forwards to the same current data source.
            public static ISecurityManager DefaultManager => new CurrentDataSourceSecurityManager();
        }
    }
}
