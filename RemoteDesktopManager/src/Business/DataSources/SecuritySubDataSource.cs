/*
 * Defines the default security behaviour of a data source. Most members are virtual capability
 * flags and operations that report "not supported" here (false, null, empty or Failed), for
 * derived data sources to override. The shared logic built on them reads users and roles through
 * Context or the overridable GetUsers and GetUser. It changes their serials, vault lists, custom
 * roles or group links in memory, then writes each changed entity back through the virtual
 * SaveUser, SaveRole or SaveRepository. Each save result goes to a Process helper that logs
 * success or, unless DisableSaveFailedPrompt is set, shows an error. GetConnectionOverridesHash
 * and GetConnectionOverrides share a one-shot cached value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class SecuritySubDataSource : SubDataSource
	{
		#region Properties

		public virtual bool CanUserSaveAzureADUser => true;

		public virtual string ConnectionProtocol => string.Empty;

		public virtual bool CreateDynamicUserIntegratedSecurity => false;

		public virtual string CurrentLoggedUserName => SecurityManager.CurrentWindowsUserName;

		public bool DisableSaveFailedCommands { get; set; }

		/// <summary>
		/// When true, the Process helpers below skip the error dialog after a failed save.
		/// Successful saves are still logged, and ProcessSaveUser still returns false on failure.
		/// </summary>
		public bool DisableSaveFailedPrompt { get; set; }

		public virtual ServerUserType DynamicUserServerType => ServerUserType.Windows;

		public virtual bool IsActiveDirectoryRoleSupported => false;

		public virtual bool IsAdministratorChangePasswordAllowed => false;

		public virtual bool IsAllowShortcutSupported => true;

		public virtual bool IsAuthenticationTypeSupported => false;

		public virtual bool IsBusinessUnitSupported => false;

		public virtual bool IsChangePasswordAllowed => false;

		public virtual bool IsConnectionSecured => false;

		public virtual bool IsConnectionUserOverrideSupported => false;

		public virtual bool IsContainedDatabaseUserSupported => false;

		public virtual bool IsContentEncryptionSupported => false;

		public virtual bool IsCreateDatabaseLoginSupported => false;

		/// <summary>
		/// Whether the server can require two-factor checks to come from an allowed public address.
		/// </summary>
		public virtual bool IsForcePublicIPValidationSupported => false;

		/// <summary>
		/// Needs both user support and Windows authentication. With the defaults here, IsSupported
		/// is false, so IsUserSupported and this flag are false too.
		/// </summary>
		public virtual bool IsCreateDynamicUserSupported => IsUserSupported && IsWindowsAuthenticationSupported;

		public virtual bool IsCustomRoleSupported => false;

		public virtual bool IsCustomUserPasswordPolicySupported => true;

		public virtual bool IsDatabaseAdministrator => true;

		public virtual bool IsDataSourcePermissionsSupported => Parent.IsDataSourceSettingsSupported;

		public virtual bool IsDefaultTagsSupported => true;

		public virtual bool IsDisableUserSupported => false;

		public virtual bool IsEditMyAccountInfoSupported => false;

		public virtual bool IsFixSqlLoginSupported => false;

		public virtual bool IsGetRepositoryNameSupported => false;

		public virtual bool IsHasAccessSupported => false;

		public virtual bool IsInstalledAddOnsSupported => true;

		public virtual bool IsLicensesSupported => false;

		public virtual bool IsLinkedAccountSupported => false;

		public virtual bool IsLoginEmailSupported => false;

		public virtual bool IsMaximumUserReached => false;

		public virtual bool IsMultiVaultImportSupported => false;

		public virtual bool IsOfflinePasswordValidationSupported => false;

		public virtual bool IsOfflineTwoFactorSupported => false;

		public virtual bool IsPasswordListRoleSupported => false;

		public virtual bool IsPasswordPwnedUsageRequiredSupported => true;

		public virtual bool IsPermissionChangedSupported => false;

		public virtual bool IsPrivateVaultAsRepositorySupported => false;

		public virtual bool IsPrivateVaultDatabaseSupported => false;

		public virtual bool IsPrivateVaultSecurityProviderSupported => false;

		/// <summary>
		/// A local vault never counts. A SQL vault depends on the database flag and a file vault on
		/// a file name being set. Both cloud storage kinds always count, and any other value gives
		/// false.
		/// </summary>
		public virtual bool IsPrivateVaultSupported => Parent.PrivateVaultConnectionTypeResolved switch
		{
			PrivateVaultConnectionType.Local => false,
			PrivateVaultConnectionType.Sql => IsPrivateVaultDatabaseSupported,
			PrivateVaultConnectionType.File => !String.IsNullOrEmpty(Parent.PrivateVaultFileName),
			PrivateVaultConnectionType.DropBox => true,
			PrivateVaultConnectionType.OneDrive => true,
			_ => false
		};

		public virtual bool IsPromptRefreshAllVaultsOnStartupSupported => false;

		public virtual bool IsRepositoryAccessServerSide => false;

		/// <summary>
		/// Follows IsRepositorySupported unless overridden, so management is only offered where
		/// vaults exist.
		/// </summary>
		public virtual bool IsRepositoryManagementSupported => IsRepositorySupported;

		public virtual bool IsRepositoryNotificationSupported => false;

		public virtual bool IsRepositorySecurityProviderSupported => false;

		public virtual bool IsRepositorySupported => false;

		public virtual bool IsRepositorySwitchSupported => false;

		/// <summary>
		/// Not virtual: derived classes switch roles on through either of the two role flags.
		/// </summary>
		public bool IsRoleSupported => IsCustomRoleSupported || IsActiveDirectoryRoleSupported;

		public virtual bool IsSecurityHistorySupported => false;

		public virtual bool IsSecurityProviderSupported => Parent.IsDataSourceSettingsSupported;

		public virtual bool IsSQLPermissionsForUserSupported => false;

		public virtual bool IsSQLWindowsAuthenticationSupported => false;

		public virtual bool IsSupported => false;

		public virtual bool IsSystemAdministrator => true;

		public virtual bool IsTargetLogSupported => false;

		public virtual bool IsTlsOptionSupported => false;

		public virtual bool IsTransferRepositoryRemote => false;

		public virtual bool IsTransferRepositorySupported => false;

		public virtual bool IsTwoFactorServerSideSupported => false;

		public virtual bool IsTwoFactorSupported => false;

		public virtual bool IsUnlockUsersSupported => false;

		public virtual bool IsUserAccountSupported => false;

		public virtual bool IsUserEmailInviteSupported => false;

		public virtual bool IsUserEmailRequired => true;

		public virtual bool IsUserGroupsURLSupported => false;

		/// <summary>
		/// Whether the data source serves security groups (GetGroupInfos, SaveGroupInfo and their user links).
		/// </summary>
		public virtual bool IsSecurityGroupSupported => false;

		public virtual bool IsUserMustChangePasswordAtNextLogonSupported => false;

		public virtual bool IsUserProfileJobTitleSupported => false;

		public virtual bool IsUserProfilePhoneNumbersSupported => false;

		public virtual bool IsUserProfileSupported => false;

		public virtual bool IsUserRenameSupported => false;

		public virtual bool IsUserRoleSupported => false;

		/// <summary>
		/// Defaults to the general IsSupported flag, so a data source that turns on IsSupported
		/// also gets user support.
		/// </summary>
		public virtual bool IsUserSupported => IsSupported;

		public virtual bool IsUserTemplateSupported => false;

		/// <summary>
		/// Not virtual; it mirrors IsPrivateVaultSupported, so the user vault follows the same
		/// connection-type rules.
		/// </summary>
		public bool IsUserVaultSupported => IsPrivateVaultSupported;

		public virtual bool IsWindowsAuthenticationSupported => true;

		public virtual string OfflinePasswordValidationWarning => String.Empty;

		public virtual bool SupportLoadUserNotFoundSecurity => true;

		/// <summary>
		/// Lazily resolved from GetUser() and cached in the userID field as upper-case text. A null
		/// user is not cached, so every read queries GetUser again until a user is found.
		/// </summary>
		public string UserID
		{
			get
			{
				if (userID == null)
				{
					var uer = GetUser();

					if (uer == null)
					{
						userID = null;
					}
					else
					{
						// Upper-casing gives one spelling of the GUID for callers that compare IDs
						// as text.
						userID = uer.UserAccount.ID.ToString().ToUpperInvariant();
					}
				}

				return userID;
			}
		}

		#endregion

		public virtual void ApplyPermissions(DataSourcePermission[] permissions, UserNeedingPermission[] userRoles = null)
		{

		}

		public virtual bool ChangePassword(Entities.UserEntity userEntity, System.Security.SecureString oldPassword, System.Security.SecureString newPassword, out string message)
		{
			message = null;
			return false;
		}

		public virtual bool ChangeSecurityProvider(IConnectionDataSource source, ISecurityProvider securityProvider, SecurityProviderConfigurationResult configurationResult, Guid? repositoryID = null)
		{
			return false;
		}

		/// <summary>
		/// Removes from every user any serial that no longer matches a license in Context.Licenses.
		/// For example, with licenses A and B and a user holding A and C, the user is saved with
		/// only A. Returns true if at least one user changed, and false when settings are not
		/// loaded or GetUsers returns nothing.
		/// </summary>
		public virtual bool CleanLicenseFromUsers()
		{
			// Context.Licenses is only meaningful once data source settings are loaded. Without
			// them, every serial would look invalid and be stripped.
			if (Context.IsDataSourceSettingsLoaded == false)
			{
				return false;
			}

			var validSerials = Context.Licenses.Select(s => s.Serial).ToArray();
			var changed = false;

			var users = GetUsers();

			if (!users.IsNullOrEmpty())
			{
				foreach (var user in users)
				{
					var serials = user.UserSecurity.GetSerials();
					var validUserSerials = serials.Where(l => validSerials.Contains(l.Serial)).ToArray();

					// Only users who actually lost a serial are saved, which keeps untouched users
					// out of the log and the database.
					if (serials.Length > validUserSerials.Length)
					{
						changed = true;

						user.UserSecurity.SaveSerials(validUserSerials, false);
						// Saves only the Serials element of the user; the outcome is logged or
						// reported through ProcessSaveUser.
						ProcessSaveUser(user, SaveUser(user, true, null, new SaveUserInfoAdvancedCustomData(), SaveUserElement.Serials));
					}
				}
			}

			return changed;
		}

		public virtual bool CreateInternalUserInfo()
		{
			return false;
		}

		public virtual bool DeleteBusinessUnit(Guid id)
		{
			return false;
		}

		/// <summary>
		/// Strips one license serial from every user who holds it, saving each affected user's
		/// Serials element. Users without that serial are not saved.
		/// </summary>
		public virtual void DeleteLicenseFromUsers(DataSourceLicense license)
		{
			foreach (var user in Context.User.GetAllUsers(true))
			{
				var serials = user.UserSecurity.GetSerials().ToList();

				// Negated All is true when at least one serial equals the license serial.
				if (!serials.All(s => s.Serial != license.Serial))
				{
					user.UserSecurity.SaveSerials(serials.Where(s => s.Serial != license.Serial).ToArray(), false);
					ProcessSaveUser(user, SaveUser(user, true, null, new SaveUserInfoAdvancedCustomData(), SaveUserElement.Serials));
				}
			}
		}

		/// <summary>
		/// This method returns false if the deletion of the repository failed.
		/// </summary>
		public virtual bool DeleteRepository(Guid repositoryId, Guid? newRepositoryID)
		{
			return false;
		}

		public virtual bool DeleteRole(RoleEntity role)
		{
			return false;
		}

		public virtual bool DeleteUser(Entities.UserEntity user)
		{
			return false;
		}

		public virtual bool DeleteUserInfoHistory(int historyID)
		{
			return false;
		}

		public virtual bool FixSqlLogin(Entities.UserEntity user, bool silent = false)
		{
			return false;
		}

		public virtual Models.UserListItem[] GetApplications()
		{
			return null;
		}

		public virtual (BusinessUnitEntity[] businessUnits, string cacheID) GetBusinessUnits()
		{
			return (null, null);
		}

		public virtual string GetCacheID(CacheName cacheName)
		{
			return null;
		}

		/// <summary>
		/// Returns the current user's connection overrides. The first check uses the value cached
		/// by GetConnectionOverridesHash for the same user, which avoids a second fetch. The
		/// finally block clears that cache on every path, so it serves at most one call.
		/// </summary>
		public virtual string GetConnectionOverrides()
		{
			try
			{
				var currentUser = Context.User.UserEntity;
				// No logged-in user entity means there are no overrides to return; the finally
				// block still clears the cache.
				if (currentUser == null)
				{
					return null;
				}

				// The cached value is reused only when it was stored for this same account ID. A
				// cache left by another user falls through to a fresh GetUser lookup.
				if (this.savedConnectionOverridesUserID.HasValue && this.savedConnectionOverridesUserID.Value == currentUser.UserAccount.ID)
				{
					return this.savedConnectionOverrides;
				}

				var user = this.GetUser(currentUser.UserSecurity.ID);

				return user?.UserAccount.ConnectionOverrides;
			}
			finally
			{
				this.savedConnectionOverrides = null;
				this.savedConnectionOverridesUserID = null;
			}
		}

		/// <summary>
		/// Loads the current user's record through GetUser(Guid) and caches its overrides text and
		/// account ID for the next GetConnectionOverrides call. It then returns a 32-bit hash of
		/// that text as a string, or null when there is no user, no record or no overrides.
		/// </summary>
		public virtual string GetConnectionOverridesHash()
		{
			var user = this.GetUser();

			if (user == null)
			{
				return null;
			}

			var userOverrides = this.GetUser(user.UserSecurity.ID);

			if (userOverrides == null)
			{
				return null;
			}

			// The cache is stored before the null check, so a user with no overrides still has a
			// cached null for the next GetConnectionOverrides call.
			this.savedConnectionOverrides = userOverrides.UserAccount.ConnectionOverrides;
			this.savedConnectionOverridesUserID = userOverrides.UserAccount.ID;

			if (userOverrides.UserAccount.ConnectionOverrides == null)
			{
				return null;
			}

			return userOverrides.UserAccount.ConnectionOverrides.GetHashCode32().ToString();
		}

		public virtual string[] GetConnectionTemporaryAccessAuthorizers(Connection connection, Connection[] linkedConnections)
		{
			return Array.Empty<string>();
		}

		public virtual DataSourceLicense[] GetDataSourceLicenses()
		{
			return null;
		}

		public virtual List<HubEntryRole> GetHubEntryRoles()
		{
			return new List<HubEntryRole>();
		}

		public virtual List<HubVaultRole> GetHubVaultRoles()
		{
			return new List<HubVaultRole>();
		}

		public virtual string GetPrivateConnections()
		{
			return null;
		}

		/// <summary>
		/// With includeDefault, the base returns a single built-in "Default" vault with the empty
		/// GUID, minimum dates and "System" as modifier. Without it, both the array and the cache
		/// ID are null.
		/// </summary>
		public virtual (RepositoryEntity[] repositories, string cacheID) GetRepositories(bool includeDefault = false)
		{
			if (includeDefault)
			{
				return (new[]
				{
					new RepositoryEntity()
					{
						ID = Guid.Empty, Name = Properties.UIResources.lblDefault, CreationDate = DateTime.MinValue,
						ModifiedDate = DateTime.MinValue, ModifiedLoggedUserName = "System", ModifiedUserName = "System"
					}
				}, null);
			}

			return (null, null);
		}

		public virtual RepositoryEntity GetRepository(string repositoryID)
		{
			return null;
		}

		public virtual int GetRepositoryCount()
		{
			// Counts with the default vault included, so the base implementation returns 1. A null
			// array gives 0.
			return this.GetRepositories(true).repositories?.Length ?? 0;
		}

		public virtual string GetRepositoryName(Guid repositoryID)
		{
			return string.Empty;
		}

		/// <summary>
		/// Defaults to every role from Context when no list is given, then builds one assignment
		/// row per role.
		/// </summary>
		public virtual RepositoryAssignmentEntity[] GetRepositoryRoles(Guid repositoryId, RoleEntity[] roles = null)
		{
			roles ??= Context.Role.GetAllRoles();

			return CreateRepositoryAssignmentEntities(repositoryId, roles);
		}

		/// <summary>
		/// Defaults to all users from Context when no list is given, then builds one assignment row
		/// per user.
		/// </summary>
		public virtual RepositoryAssignmentEntity[] GetRepositoryUsers(Guid repositoryId, UserEntity[] users = null)
		{
			users ??= Context.User.GetAllUsers(true);

			return CreateRepositoryAssignmentEntities(repositoryId, users);
		}

		/// <summary>
		/// Builds one row per user for a role editor. Membership is read from the user's custom
		/// security object, and the rows come back in the order of the users array.
		/// </summary>
		public virtual RoleAssignment[] GetRoleAssignments(Guid roleId, UserEntity[] users = null)
		{
			users ??= Context.User.GetAllUsers(true);

			var items = new List<RoleAssignment>();

			foreach (var user in users)
			{
				var roleAssignment = new RoleAssignment();
				roleAssignment.UserId = user.ID;
				roleAssignment.Name = user.Display;
				roleAssignment.FullName = user.UserAccount.FullName;
				roleAssignment.IsAdministrator = user.UserSecurity.IsAdministrator;
				var customSecurity = user.UserSecurity.GetCustomSecurityObject();
				// Custom roles are stored as strings, so the role GUID is compared as text,
				// ignoring case.
				roleAssignment.IsMember = customSecurity.CustomRoles.Contains(roleId.ToString(), StringComparer.OrdinalIgnoreCase);
				roleAssignment.IsRole = user.UserSecurity.UserType == SecurityUserType.Role;

				roleAssignment.Email = user.UserAccount.Email;
				roleAssignment.GravatarEmail = user.UserProfile.GravatarEmail;

				items.Add(roleAssignment);
			}

			return items.ToArray();
		}

		public virtual RoleEntity[] GetRoles()
		{
			return null;
		}

		public virtual RoleEntity[] GetRolesSummaries()
		{
			return null;
		}

		public virtual SQLPermissionEntity GetSQLPermissionsForUser(string username)
		{
			return null;
		}

		public virtual TwoFactorInfo GetTwoFactorInfo(Guid userInfoID)
		{
			return null;
		}

		public virtual UserEntity GetUser(bool refreshUser = false)
		{
			return null;
		}

		public virtual UserEntity GetUser(Guid userId)
		{
			return null;
		}

		/// <summary>
		/// Counts through Context.User rather than this class's GetUsers. A null or empty result
		/// gives 0.
		/// </summary>
		public virtual int GetUserCount()
		{
			var users = Context.User.GetAllUsers(true);
			if (users.IsNullOrEmpty())
			{
				return 0;
			}
			return users.Length;
		}

		public virtual UserInfoHistoryEntity[] GetUserInfoHistories(Guid userInfoID)
		{
			return null;
		}

		public virtual string GetUserInfoHistoryData(int historyID)
		{
			return string.Empty;
		}

		public virtual UserLoginData GetUserLoginData(string userName)
		{
			return null;
		}

		public virtual UserEntity[] GetUsers()
		{
			return null;
		}

		public virtual UserEntity[] GetUsersForGrantTemporaryAccess()
		{
			return GetUsers();
		}

		public virtual IEnumerable<Models.UserListItem> GetUsersList()
		{
			var users = this.GetUsers();

			// Returns null when GetUsers does, otherwise a lazy projection that is evaluated again
			// on each enumeration.
			return users?.Select(u => Models.UserListItem.Create(u));
		}

		public virtual string[] GetUsersLocked()
		{
			return null;
		}

		public virtual Guid[] GetUsersWithSubscription()
		{
			return null;
		}

		public virtual UserInfoTemplate[] GetUserTemplates()
		{
			return Context.DataSourceSettings.UserTemplatesArray;
		}

		public virtual string GetWebUIUrl(SecurityManagementOpenMode mode)
		{
			return null;
		}

		public virtual bool IsRepositoryEmpty(Guid repositoryID)
		{
			return true;
		}

		/// <summary>
		/// A web UI counts as supported only when GetWebUIUrl yields a non-empty URL for that mode,
		/// which is null in the base class.
		/// </summary>
		public bool IsWebUISupported(SecurityManagementOpenMode mode) => !string.IsNullOrEmpty(this.GetWebUIUrl(mode));

		public virtual void OpenWebUI(SecurityManagementOpenMode mode)
		{
			// Does not check IsWebUISupported first; callers are expected to check it.
			WebBrowserManager.OpenBrowser(GetWebUIUrl(mode));
		}

		public virtual bool ResetMFA(Entities.UserEntity user)
		{
			return false;
		}

		public virtual bool ResetPassword(Entities.UserEntity user, string newPassword)
		{
			return false;
		}

		public virtual void ResetServerCache(ServerCacheElement cacheElement)
		{

		}

		public virtual void ResetUserCache()
		{

		}

		public virtual SaveDataRowResult SaveBusinessUnit(Entities.BusinessUnitEntity businessUnit)
		{
			return SaveDataRowResult.Failed;
		}

		/// <summary>
		/// User groups: none where the data source has no groups of its own.
		/// </summary>
		public virtual GroupInfoEntity[] GetGroupInfos()
		{
			return Array.Empty<GroupInfoEntity>();
		}

		public virtual GroupInfoEntity[] GetGroupInfos(Guid userInfoId)
		{
			return Array.Empty<GroupInfoEntity>();
		}

		public virtual bool DeleteGroupInfo(Guid groupInfoId)
		{
			return false;
		}

		public virtual SaveDataRowResult SaveGroupInfo(GroupInfoEntity groupInfo)
		{
			return SaveDataRowResult.Failed;
		}

		public virtual bool SavePersonalConnections(string content)
		{
			return false;
		}

		public virtual SaveDataRowResult SaveRepository(RepositoryEntity repository, Connection template = null)
		{
			return SaveDataRowResult.Failed;
		}

		public virtual SaveDataRowResult SaveRole(RoleEntity role, SaveRoleElement saveElement)
		{
			return SaveDataRowResult.Failed;
		}

		public virtual bool SaveTwoFactorInfo(string userSecurityEntityID, TwoFactorInfo twoFactorInfo)
		{
			return false;
		}

		public virtual SaveDataRowResult SaveUser(Entities.UserEntity user, bool editMode, string password, SaveUserInfoCustomData saveUserInfoCustomData, SaveUserElement saveElement)
		{
			return SaveDataRowResult.Failed;
		}

		/// <summary>
		/// The security groups a user or role belongs to (its UserGroupInfo links); none where the data source
		/// keeps no links.
		/// </summary>
		public virtual Guid[] GetUserGroupInfos(Guid userInfoID)
		{
			return Array.Empty<Guid>();
		}

		/// <summary>
		/// Every user's and role's UserGroupInfo links, one row per link; no rows where the data source keeps none.
		/// </summary>
		public virtual DataTable GetUserGroupInfosForAdministration()
		{
			return new DataTable(TableConsts.USER_GROUP_INFO);
		}

		/// <summary>
		/// Makes the user's or role's UserGroupInfo links the given groups; false where the data source keeps none.
		/// </summary>
		public virtual bool SaveUserGroupInfos(Guid userInfoID, Guid[] groupInfoIDs)
		{
			return false;
		}

		/// <summary>
		/// Saves the user, then, once it is saved, its security groups.
		/// </summary>
		public virtual SaveDataRowResult SaveUser(Entities.UserEntity user, bool editMode, string password, SaveUserInfoCustomData saveUserInfoCustomData, Guid[] userGroupInfos, SaveUserElement saveElement)
		{
			// Group links are only touched when the user save reports a success value according to
			// IsSaved. A failed save leaves the links as they were.
			var result = SaveUser(user, editMode, password, saveUserInfoCustomData, saveElement);
			if (IsSaved(result))
			{
				MergeUserGroupInfos(user.ID, userGroupInfos);
			}

			return result;
		}

		/// <summary>
		/// Saves the role, then, once it is saved, its security groups.
		/// </summary>
		public virtual SaveDataRowResult SaveRole(RoleEntity role, Guid[] userGroupInfos, SaveRoleElement saveElement)
		{
			// As with users, a role's group links are merged only after IsSaved accepts the role
			// save result.
			var result = SaveRole(role, saveElement);
			if (IsSaved(result))
			{
				MergeUserGroupInfos(role.ID, userGroupInfos);
			}

			return result;
		}

		/// <summary>
		/// The editors list only this data source's groups (GetGroupInfos): links to other groups are kept, and
		/// nothing is written when the links stay the same.
		/// </summary>
		private void MergeUserGroupInfos(Guid userInfoID, Guid[] userGroupInfos)
		{
			// Links are rebuilt as the kept links to unlisted groups plus the chosen groups. For
			// example, with listed {G1,G2}, current {G2,X} and chosen {G1}, the links become
			// {X,G1} and are saved because they differ from {G2,X}.
			var listed = GetGroupInfos().Select(g => g.ID).ToList();
			// Nothing to merge when the data source lists no groups and none were chosen, so the
			// lookup of current links is skipped.
			if (listed.Count == 0 && (userGroupInfos == null || userGroupInfos.Length == 0))
			{
				return;
			}

			var current = GetUserGroupInfos(userInfoID);
			// A null choice counts as empty, which removes every link to a listed group while
			// keeping the others. Distinct drops a group that appears both as kept and as chosen.
			var links = current.Where(g => !listed.Contains(g)).Concat(userGroupInfos ?? Array.Empty<Guid>()).Distinct().ToArray();
			// Order and duplicates are ignored in the comparison, so an unchanged set causes no
			// write.
			if (!links.ToHashSet().SetEquals(current))
			{
				SaveUserGroupInfos(userInfoID, links);
			}
		}

		/// <summary>
		/// Treats every result value listed here as a completed save. Failed and any value not
		/// listed are treated as not saved, so group links are not merged after them.
		/// </summary>
		private static bool IsSaved(SaveDataRowResult result)
		{
			switch (result)
			{
				case SaveDataRowResult.Add:
				case SaveDataRowResult.Added:
				case SaveDataRowResult.Create:
				case SaveDataRowResult.Created:
				case SaveDataRowResult.Edit:
				case SaveDataRowResult.Edited:
				case SaveDataRowResult.Insert:
				case SaveDataRowResult.Inserted:
				case SaveDataRowResult.Modified:
				case SaveDataRowResult.Modify:
				case SaveDataRowResult.New:
				case SaveDataRowResult.NewSaved:
				case SaveDataRowResult.Saved:
				case SaveDataRowResult.SavedOrUpdated:
				case SaveDataRowResult.Success:
				case SaveDataRowResult.Update:
				case SaveDataRowResult.Updated:
					return true;
				default:
					return false;
			}
		}

		public virtual void SaveUserSettings()
		{
		}

		public virtual void SaveUserSettings(Entities.UserEntity user, string userSettings)
		{
		}

		public virtual void SetCachedUserOverrides(string value)
		{

		}

		public virtual void SetResetTwoFactor(string userid, bool resetTwoFactor)
		{

		}

		public virtual ServerUserType[] SupportedServerUserTypes()
		{
			return new[] { ServerUserType.Custom };
		}

		public virtual void TransferConnectionsRemotely(Connection[] connectionsToTransfer, Guid sourceRepositoryID, Guid destinationRepositoryID)
		{

		}

		public virtual SaveDataRowResult UnlockUsers(string[] users)
		{
			return SaveDataRowResult.Failed;
		}

		/// <summary>
		/// Makes the given vaults exactly the set tagged with this business unit. Each listed vault
		/// gets the unit's ID, and each unlisted vault that carried the ID has it cleared. Only
		/// vaults whose tag actually changes are saved and logged.
		/// </summary>
		public virtual void UpdateBusinessUnitRepositories(BusinessUnitEntity businessUnit, RepositoryEntity[] items)
		{
			if (businessUnit == null)
			{
				return;
			}
			
			var repositories = RepositoryManager.GetAllRepositories(null, true);

			if (repositories.IsNullOrEmpty())
			{
				return;
			}

			foreach (var repository in repositories)
			{
				// A null items array is treated as empty, which clears the unit from every vault
				// that had it.
				if (items.NullToEmpty().Any(r => r.ID.Equals(repository.ID)))
				{
					// IDs are compared ignoring case, so a tag differing only in letter case is
					// not rewritten.
					if (!string.Equals(repository.BusinessUnitID, businessUnit.IDString, StringComparison.OrdinalIgnoreCase))
					{
						repository.BusinessUnitID = businessUnit.IDString;
						ProcessBusinessUnitRepositoryEdited(businessUnit, repository, SaveRepository(repository), true);
					}
				}
				else
				{
					if (string.Equals(repository.BusinessUnitID, businessUnit.IDString, StringComparison.OrdinalIgnoreCase))
					{
						repository.BusinessUnitID = string.Empty;
						ProcessBusinessUnitRepositoryEdited(businessUnit, repository, SaveRepository(repository), false);
					}
				}
			}
		}

		/// <summary>
		/// Applies each assignment row to the matching user's serials and saves the Serials element
		/// of every matched user, even one whose serials did not change. Rows without a matching
		/// user are skipped. The result is false if any save failed, but the loop still processes
		/// the remaining rows.
		/// </summary>
		public virtual bool UpdateLicenseUsers(string serial, IEnumerable<LicenseAssignmentEntity> itemList, UserEntity[] allUsers = null)
		{
			allUsers ??= Context.User.GetAllUsers(true);

			var result = true;
			foreach (var item in itemList)
			{
				// Rows carry the security ID, so users are matched on UserSecurity.ID.
				var user = allUsers.FirstOrDefault(u => u.UserSecurity.ID == item.UserId);

				if (user is not null)
				{
					UpdateLicenseAssignment(user, item);

					// The non-short-circuit &= still runs the save for every later user after a
					// failure.
					result &= ProcessSaveUser(user, SaveUser(user, true, null, new SaveUserInfoAdvancedCustomData(), SaveUserElement.Serials));
				}
			}

			return result;
		}

		/// <summary>
		/// For each row matching a role, adds or removes this vault in the role's vault list. The
		/// role is saved and logged only when its list actually changed.
		/// </summary>
		public virtual void UpdateRepositoryRoles(Guid repositoryId, IEnumerable<RepositoryAssignmentEntity> itemList, RoleEntity[] allRoles = null)
		{
			allRoles ??= Context.Role.GetAllRoles();

			var repository = Context.GetRepository(repositoryId);

			foreach (var gridItem in itemList)
			{
				var role = allRoles.FirstOrDefault(u => u.ID == gridItem.UserId);

				if (role is not null)
				{
					var repoAdded = false;
					var repoRemoved = false;

					// The local function sets the repoAdded and repoRemoved flags that decide
					// below whether to save. SaveRepositories updates the entity in memory on
					// every call, even when nothing changed.
					void UpdateRepositoryAssignment(Guid repositoryIdValue, RoleEntity user, RepositoryAssignmentEntity f)
					{
						var repos = user.UserSecurity.GetRepositories().ToList();
						if (f.IsMember)
						{
							// Adding is skipped when the vault is already present, so membership
							// never duplicates an entry.
							if (!repos.Exists(r => r.ID == repositoryIdValue))
							{
								repos.Add(new Repository(repositoryIdValue));
								repoAdded = true;
							}
						}
						else
						{
							// Only the first matching entry is removed.
							var idx = repos.FindIndex(r => r.ID == repositoryIdValue);

							if (idx >= 0)
							{
								repos.RemoveAt(idx);
								repoRemoved = true;
							}
						}

						user.UserSecurity.SaveRepositories(repos.ToArray());
					}

					UpdateRepositoryAssignment(repositoryId, role, gridItem);

					// The flag passed on tells the logger whether this was an addition or a
					// removal. At most one of the two flags can be set for a single row.
					if (repoAdded || repoRemoved)
					{
						ProcessRepositoryRoleEdited(role, repository,
							SaveUser(role, true, null, new SaveUserInfoAdvancedCustomData(), SaveUserElement.User), repoAdded);
					}
				}
			}
		}

		/// <summary>
		/// Same add-or-remove flow as UpdateRepositoryRoles, applied to users: each matched user's
		/// vault list gains or loses this vault, and only changed users are saved and logged.
		/// </summary>
		public virtual void UpdateRepositoryUsers(Guid repositoryId, IEnumerable<RepositoryAssignmentEntity> itemList, UserEntity[] allUsers = null)
		{
			allUsers ??= Context.User.GetAllUsers(true);

			var repository = Context.GetRepository(repositoryId);

			foreach (var gridItem in itemList)
			{
				// Users here are matched on the entity ID, not on UserSecurity.ID.
				var user = allUsers.FirstOrDefault(u => u.ID == gridItem.UserId);

				if (user is not null)
				{
					var repoAdded = false;
					var repoRemoved = false;

					void UpdateRepositoryAssignment(Guid repositoryIdValue, UserEntity user, RepositoryAssignmentEntity f)
					{
						var repos = user.UserSecurity.GetRepositories().ToList();
						if (f.IsMember)
						{
							if (!repos.Exists(r => r.ID == repositoryIdValue))
							{
								repos.Add(new Repository(repositoryIdValue));
								repoAdded = true;
							}
						}
						else
						{
							var idx = repos.FindIndex(r => r.ID == repositoryIdValue);

							if (idx >= 0)
							{
								repos.RemoveAt(idx);
								repoRemoved = true;
							}
						}

						user.UserSecurity.SaveRepositories(repos.ToArray());
					}

					UpdateRepositoryAssignment(repositoryId, user, gridItem);

					if (repoAdded || repoRemoved)
					{
						ProcessRepositoryUserEdited(user, repository, SaveUser(user, true, null, new SaveUserInfoAdvancedCustomData(), SaveUserElement.User), repoAdded);
					}
				}
			}
		}

		/// <summary>
		/// Applies role membership rows to users' custom security. Users without a row, or without
		/// a custom security object, are left alone. A user is saved, with the Roles element only,
		/// when the re-serialized custom security text differs from what is stored.
		/// </summary>
		public virtual void UpdateRoleUsers(Guid roleId, RoleAssignment[] assignments, UserEntity[] users = null)
		{
			users ??= Context.User.GetAllUsers(true);

			var id = roleId.ToString();
			// The role entity is looked up once and is used only to name the role in log entries.
			var role = Context.Role.GetRole(id);

			foreach (var user in users)
			{
				var item = assignments.FirstOrDefault(a => a.UserId == user.ID);

				if (item is not null)
				{
					var customSecurity = user.UserSecurity.GetCustomSecurityObject();

					if (customSecurity != null)
					{
						if (item.IsMember)
						{
							// Also true when CustomRoles is null, so a user with no roles gets the
							// role added.
							if (customSecurity.CustomRoles?.Contains(id) != true)
							{
								customSecurity.CustomRoles = customSecurity.CustomRoles.AddToArrayDistinct(id);
								var val = SerializationManager.SaveObjectToString(customSecurity);

								// Comparing the serialized text avoids a save and a log entry when
								// the change leaves the stored value identical.
								if (user.UserSecurity.CustomSecurity != val)
								{
									user.UserSecurity.CustomSecurity = val;
									ProcessGroupUserAdded(user, role, SaveUser(user, true, null,
										new SaveUserInfoAdvancedCustomData(), SaveUserElement.Roles));
								}
							}
						}
						else
						{
							// Also true when CustomRoles is null, so removal runs for users with
							// no role list. The text comparison below then decides whether
							// anything is saved.
							if (customSecurity.CustomRoles?.Contains(id) != false)
							{
								customSecurity.CustomRoles = customSecurity.CustomRoles.Remove(id);
								var val = SerializationManager.SaveObjectToString(customSecurity);

								if (user.UserSecurity.CustomSecurity != val)
								{
									user.UserSecurity.CustomSecurity = val;
									ProcessGroupUserRemoved(user, role, SaveUser(user, true, null,
										new SaveUserInfoAdvancedCustomData(), SaveUserElement.Roles));
								}
							}
						}
					}
				}
			}
		}

		public virtual (bool success, string userName, bool changed) UpdateUserName(UserEntity user)
		{
			return (false, null, false);
		}

		public virtual bool ValidateOfflinePassword(SecurityInfo securityInfo)
		{
			return true;
		}

		/// <summary>
		/// Returns false for an empty stored hash or an empty password. Otherwise it hashes the
		/// password with EncryptionManager and compares the result to the stored hash as an ordinal
		/// string.
		/// </summary>
		public virtual bool ValidateOfflinePassword(string offlineHash, System.Security.SecureString password)
		{
			if (string.IsNullOrEmpty(offlineHash))
			{
				return false;
			}
			else if (password.IsNullOrEmpty())
			{
				return false;
			}
			else
			{
				return offlineHash == Managers.EncryptionManager.CreateHash(password);
			}
		}

		public virtual bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
		{
			return true;
		}

		/// <summary>
		/// Builds one assignment row per user or role for a vault editor. A null or empty array
		/// gives an empty array, never null.
		/// </summary>
		protected static RepositoryAssignmentEntity[] CreateRepositoryAssignmentEntities(Guid repositoryId, UserEntity[] users)
		{
			if (users.IsNullOrEmpty())
			{
				return Array.Empty<RepositoryAssignmentEntity>();
			}

			var items = new List<RepositoryAssignmentEntity>();

			foreach (var user in users)
			{
				var repositoryAssignment = new RepositoryAssignmentEntity();
				repositoryAssignment.RepositoryId = repositoryId;
				// Rows are keyed by the security ID, which UpdateLicenseUsers and
				// UpdateRepositoryRoles match on.
				repositoryAssignment.UserId = user.UserSecurity.ID;
				repositoryAssignment.Name = user.UserSecurity.Name;
				repositoryAssignment.Description = user.UserAccount.FullName;
				repositoryAssignment.IsAdministrator = user.UserSecurity.IsAdministrator;
				// Administrators always show as members. For example, an administrator with no
				// vault entries still gets IsMember true, while a normal user needs an entry with
				// this vault's ID.
				repositoryAssignment.IsMember = user.UserSecurity.IsAdministrator || user.UserSecurity.GetRepositories().Any(x => x.ID == repositoryId);
				repositoryAssignment.IsRole = user.UserSecurity.UserType == SecurityUserType.Role;
				repositoryAssignment.Email = user.UserAccount.Email;
				repositoryAssignment.GravatarEmail = user.UserProfile.GravatarEmail;

				items.Add(repositoryAssignment);
			}

			return items.ToArray();
		}

		protected virtual (string sql, IDbDataParameter parameter) GetCacheSql(CacheName cache)
		{
			return (null, null);
		}

		/// <summary>
		/// Updates a user's serial list in memory for one assignment row; the caller does the save.
		/// SaveSerials runs only when a serial was actually added or removed.
		/// </summary>
		private static void UpdateLicenseAssignment(UserEntity user, LicenseAssignmentEntity item)
		{
			var serials = user.UserSecurity.GetSerials().ToList();

			// Empty serial entries are dropped first. They disappear from storage only if this
			// call also changes something, because otherwise nothing is written.
			serials = serials.Where(s => !String.IsNullOrEmpty(s.Serial)).ToList();

			var changed = false;

			if (item.IsAssigned())
			{
				// Adding is skipped when the serial is already held, so the list never gains a
				// duplicate.
				if (!serials.Exists(r => r.Serial == item.Serial))
				{
					changed = true;
					serials.Add(new UserSerial() { Serial = item.Serial });
				}
			}
			else
			{
				// The matches are copied to a list first so the serials list can be modified while
				// iterating. Every copy of the serial is removed.
				serials.Where(s => s.Serial == item.Serial).ToList().ForEach(s =>
				{
					changed = true;
					serials.Remove(s);
				});
			}

			if (changed)
			{
				user.UserSecurity.SaveSerials(serials.ToArray(), false);
			}
		}

		/// <summary>
		/// Any result other than Failed counts as saved and is logged as the vault being added to
		/// or removed from the business unit.
		/// </summary>
		private void ProcessBusinessUnitRepositoryEdited(BusinessUnitEntity businessUnit, RepositoryEntity repository, 
			SaveDataRowResult saveDataRowResult, bool added)
		{
			if (saveDataRowResult != SaveDataRowResult.Failed)
			{
				if (added)
				{
					LogManager.LogBusinessUnitVaultAdded(businessUnit, repository);
				}
				else
				{
					LogManager.LogBusinessUnitVaultRemoved(businessUnit, repository);
				}
			}
			else
			{
				if (!DisableSaveFailedPrompt)
				{
					UIManager.ShowErrorMessage(MsgResources.UnableToSaveRepository);
				}
			}
		}

		/// <summary>
		/// Any result other than Failed is logged as the user joining the role; Failed shows the
		/// save error unless prompts are disabled.
		/// </summary>
		private void ProcessGroupUserAdded(UserEntity user, RoleEntity role, SaveDataRowResult saveDataRowResult)
		{
			if (saveDataRowResult != SaveDataRowResult.Failed)
			{
				LogManager.LogGroupUserAdded(user, role);
			}
			else
			{
				if (!DisableSaveFailedPrompt)
				{
					UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
				}
			}
		}

		/// <summary>
		/// Mirrors ProcessGroupUserAdded, logging removal from the role on any result other than
		/// Failed.
		/// </summary>
		private void ProcessGroupUserRemoved(UserEntity user, RoleEntity role, SaveDataRowResult saveDataRowResult)
		{
			if (saveDataRowResult != SaveDataRowResult.Failed)
			{
				LogManager.LogGroupUserRemoved(user, role);
			}
			else
			{
				if (!DisableSaveFailedPrompt)
				{
					UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
				}
			}
		}

		/// <summary>
		/// Any result other than Failed is logged as the role gaining or losing the vault,
		/// according to the added flag.
		/// </summary>
		private void ProcessRepositoryRoleEdited(RoleEntity role, RepositoryEntity repository, SaveDataRowResult saveDataRowResult, bool added)
		{
			if (saveDataRowResult != SaveDataRowResult.Failed)
			{
				if (added)
				{
					LogManager.LogRepositoryRoleAdded(role, repository);
				}
				else
				{
					LogManager.LogRepositoryRoleRemoved(role, repository);
				}
			}
			else
			{
				if (!DisableSaveFailedPrompt)
				{
					UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
				}
			}
		}

		/// <summary>
		/// Any result other than Failed is logged as the user gaining or losing the vault,
		/// according to the added flag.
		/// </summary>
		private void ProcessRepositoryUserEdited(UserEntity user, RepositoryEntity repository,
			SaveDataRowResult saveDataRowResult, bool added)
		{
			if (saveDataRowResult != SaveDataRowResult.Failed)
			{
				if (added)
				{
					LogManager.LogRepositoryUserAdded(user, repository);
				}
				else
				{
					LogManager.LogRepositoryUserRemoved(user, repository);
				}
			}
			else
			{
				if (!DisableSaveFailedPrompt)
				{
					UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
				}
			}
		}

		/// <summary>
		/// Only Updated and Inserted count as success here, logged as an edit or an addition. Every
		/// other value, including others that IsSaved accepts, shows the save error unless prompts
		/// are disabled, and returns false.
		/// </summary>
		private bool ProcessSaveUser(UserEntity user, SaveDataRowResult saveDataRowResult)
		{
			switch (saveDataRowResult)
			{
				case SaveDataRowResult.Updated:
					LogManager.LogUserEdited(user);
					return true;
				case SaveDataRowResult.Inserted:
					LogManager.LogUserAdded(user);
					return true;
				default:
					if (!DisableSaveFailedPrompt)
					{
						UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
					}

					return false;
			}
		}

		/// <summary>
		/// Extra save options for SaveUser. Every save in this class passes a default instance, so
		/// CreateLogin and IntegratedSecurity stay false there.
		/// </summary>
		public class SaveUserInfoAdvancedCustomData : SaveUserInfoCustomData
		{
			public SaveUserInfoAdvancedCustomData() { }

			public SaveUserInfoAdvancedCustomData(bool createLogin, bool integratedSecurity)
			{
				this.CreateLogin = createLogin;
				this.IntegratedSecurity = integratedSecurity;
			}

			public bool CreateLogin { get; set; }
			public bool IntegratedSecurity { get; set; }
		}

		public class SaveUserInfoCustomData
		{
			public SaveUserInfoCustomData() { }
		}

		#region Fields

		/// <summary>
		/// Overrides text cached by GetConnectionOverridesHash and consumed and cleared by the next
		/// GetConnectionOverrides call.
		/// </summary>
		private string savedConnectionOverrides;
		/// <summary>
		/// Account ID the cached overrides belong to. GetConnectionOverrides reuses the cache only
		/// for this same account.
		/// </summary>
		private Guid? savedConnectionOverridesUserID;
		/// <summary>
		/// Lazily filled by UserID and never cleared in this class, so a later change of user is
		/// not reflected.
		/// </summary>
		private string userID;

		#endregion
	}
}
