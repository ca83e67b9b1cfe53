using System;
using System.Timers;
using System.Windows.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static front for the signed-in user's rights, the provider's security features, two-factor
    /// data and the day and hour access window. Most members forward straight to the data source,
    /// its context or the current engine.
    /// </summary>
    public static class SecurityManager
    {
        #region Variables

        /// <summary>
        /// These three members read ConnectionManager.DataSource on every call, so members that go
        /// through them always see the current data source.
        /// </summary>
        private static Business.DataSources.BaseConnectionDataSource datasource => ConnectionManager.DataSource;
        private static Business.DataSources.ContextSubDataSource context => datasource.Context;
        private static Business.DataSources.SecuritySubDataSource security => datasource.Security;

        #endregion
        public static bool DelayedAccessCheckActivated { get; set; }

        /// <summary>
        /// The name of the security group with the given ID among the groups given; empty when none has it.
        /// </summary>
        public static string GetSecurityGroupName(Guid securityGroupID, Business.Entities.GroupInfoEntity[] groupInfos)
        {
            return System.Linq.Enumerable.FirstOrDefault(groupInfos ?? [], g => g.ID == securityGroupID)?.Name ?? string.Empty;
        }

        /// <summary>
        /// The names of the security groups of the entry and of the folders above it, each once, joined with the
        /// separator; empty for a null entry or when none is set.
        /// </summary>
        public static string GetSecurityGroupNames(Business.Connection connection, string separator = ", ")
        {
            if (connection == null)
            {
                return string.Empty;
            }

            var groupInfos = GroupInfoManager.GetAllGroupInfos();
            var names = new System.Collections.Generic.List<string>();

            foreach (var item in System.Linq.Enumerable.Prepend(GroupConnectionTypeManager.GetInheritedGroups(connection, true), connection))
            {
                var name = GetSecurityGroupName(item.SecurityGroup, groupInfos);

                if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                {
                    names.Add(name);
                }
            }

            return string.Join(separator, names);
        }

        /// <summary>
        /// Forwards to the security rules of the engine that loaded the entry, or of the current
        /// data source for a null entry.
        /// </summary>
        public static bool AllowRevealPassword(Business.Connection connection, bool dontCheckConnection = false) => connection.EngineOrDefault().Security.AllowRevealPassword(connection, dontCheckConnection);

        public static bool CanViewPassword(Business.Connection connection) => connection.EngineOrDefault().Security.CanViewPassword(connection);

        public static Business.CanSaveResult CanEditInformation(Business.Connection connection) => connection.EngineOrDefault().Security.CanEditInformation(connection);

        public static string GetDeletePermissions(Business.Connection connection) => connection.EngineOrDefault().Security.GetDeletePermissions(connection);

        public static string GetEditPermissions(Business.Connection connection) => connection.EngineOrDefault().Security.GetEditPermissions(connection);

        public static string GetViewPermissions(Business.Connection connection) => connection.EngineOrDefault().Security.GetViewPermissions(connection);

        /// <summary>
        /// Whether the deny list names the security group; an administrator is never denied.
        /// </summary>
        public static bool IsDenied(Guid securityGroupID, bool isAdministrator, System.Collections.Generic.IEnumerable<string> denyList) =>
            !isAdministrator && denyList != null && System.Linq.Enumerable.Any(denyList, d => string.Equals(d, securityGroupID.ToString(), StringComparison.OrdinalIgnoreCase));

        #region Public properties

        /// <summary>
        /// True if logged user can Add
        /// </summary>
        public static bool AllowAdd => ConnectionManager.DataSource.Context.AllowAdd;

        /// <summary>
        /// True if logged user can Delete
        /// </summary>
        public static bool AllowDelete => ConnectionManager.DataSource.Context.AllowDelete;

        /// <summary>
        /// True if logged user can Drag and Drop
        /// </summary>
        public static bool AllowDragAndDrop => EngineCurrencyManager.DataSourceEngine.Security.AllowDragAndDrop;

        /// <summary>
        /// True if logged user can Edit
        /// </summary>
        public static bool AllowEdit => ConnectionManager.DataSource.Context.AllowEdit;

        /// <summary>
        /// True if logged user can work on offline mode
        /// </summary>
        public static bool AllowOfflineMode => ConnectionManager.DataSource.Context.AllowOfflineMode;

        /// <summary>
        /// True if logged user can send keys and password to the software
        /// </summary>
        public static bool AllowSendKeyPassword => context.AllowSendKeyPassword;

        /// <summary>
        /// True if logged user can export
        /// </summary>
        public static bool CanExport => EngineCurrencyManager.DataSourceEngine.Role.CanExport;

        /// <summary>
        /// True if logged user can import
        /// </summary>
        public static bool CanImport => EngineCurrencyManager.DataSourceEngine.Role.CanImport;

        /// <summary>
        /// True if logged user can move some connections
        /// </summary>
        public static bool CanMove => EngineCurrencyManager.DataSourceEngine.Security.CanMove();

        /// <summary>
        /// True if logged user can save one or more user stored in Azure AD
        /// </summary>
        public static bool CanUserSaveAzureADUser => security.CanUserSaveAzureADUser;

        /// <summary>
        /// True if logged user can view informations tab
        /// </summary>
        public static bool CanViewInformations => ConnectionManager.DataSource.Context.CanViewInformations;

        /// <summary>
        /// Connection unsafe password used by the data source
        /// </summary>
        public static string ConnectionUnsafePassword => context.DataSourceSettings?.ConnectionUnsafePassword ?? string.Empty;

        /// <summary>
        /// Logged user name
        /// </summary>
        public static string CurrentLoggedUserName => context.User.CurrentLoggedUserName;

        /// <summary>
        /// Array of role name used by logged user
        /// </summary>
        public static string[] CurrentRoles => ConnectionManager.DataSource.Context.Role.CurrentRoles;

        /// <summary>
        /// Custom security object 
        /// </summary>
        public static Business.CustomSecurity CustomSecurity => ConnectionManager.DataSource.Context.CustomSecurity;

        /// <summary>
        /// True if provider support Active Directory roles
        /// </summary>
        public static bool IsActiveDirectoryRoleSupported => security.IsActiveDirectoryRoleSupported;

        /// <summary>
        /// True if logged user is administrator
        /// </summary>
        public static bool IsAdministrator => context.IsAdministrator;

        /// <summary>
        /// True if logged user is administrator or the vaule owner
        /// </summary>
        public static bool IsAdminOrVaultOwner => EngineCurrencyManager.DataSourceEngine.IsAdminOrVaultOwner;

        /// <summary>
        /// True if provider support Database user
        /// </summary>
        public static bool IsContainedDatabaseUserSupported => security.IsContainedDatabaseUserSupported;

        /// <summary>
        /// True if provider support Create database login
        /// </summary>
        public static bool IsCreateDatabaseLoginSupported => security.IsCreateDatabaseLoginSupported;

        /// <summary>
        /// True if provider support Custom role
        /// </summary>
        public static bool IsCustomRoleSupported => security.IsCustomRoleSupported;

        /// <summary>
        /// True if provider support Disable user
        /// </summary>
        public static bool IsDisableUserSupported => security.IsDisableUserSupported;

        /// <summary>
        /// True if provider support Fix SQL login
        /// </summary>
        public static bool IsFixSqlLoginSupported => security.IsFixSqlLoginSupported;

        /// <summary>
        /// True if provider support Has access
        /// </summary>
        public static bool IsHasAccessSupported => security.IsHasAccessSupported;

        /// <summary>
        /// True if provider support Email (MFA)
        /// </summary>
        public static bool IsLoginEmailSupported => security.IsLoginEmailSupported;

        /// <summary>
        /// True if the user limit is reached
        /// </summary>
        public static bool IsMaximumUserReached => security.IsMaximumUserReached;

        /// <summary>
        /// True if data source is read only
        /// </summary>
        public static bool IsReadOnly => ConnectionManager.DataSource.IsReadOnly;

        /// <summary>
        /// True if provider support Repository security
        /// </summary>
        public static bool IsRepositorySecurityProviderSupported => security.IsRepositorySecurityProviderSupported;

        /// <summary>
        /// True if provider support Role
        /// </summary>
        public static bool IsRoleSupported => IsCustomRoleSupported || IsActiveDirectoryRoleSupported;

        /// <summary>
        /// True if provider support Security history
        /// </summary>
        public static bool IsSecurityHistorySupported => security.IsSecurityHistorySupported;

        /// <summary>
        /// True if provider support SQL server permissions for user
        /// </summary>
        public static bool IsSQLPermissionsForUserSupported => security.IsSQLPermissionsForUserSupported;

        /// <summary>
        /// True if provider support SQL Windows authentication
        /// </summary>
        public static bool IsSQLWindowsAuthenticationSupported => security.IsSQLWindowsAuthenticationSupported;

        /// <summary>
        /// True if provider support TLS option
        /// </summary>
        public static bool IsTlsOptionSupported => security.IsTlsOptionSupported;

        /// <summary>
        /// True if provider support Two factor
        /// </summary>
        public static bool IsTwoFactorSupported => security.IsTwoFactorSupported;

        /// <summary>
        /// True if provider support Unlock users
        /// </summary>
        public static bool IsUnlockUsersSupported => security.IsUnlockUsersSupported;

        /// <summary>
        /// True if provider support User account
        /// </summary>
        public static bool IsUserAccountSupported => security.IsUserAccountSupported;

        /// <summary>
        /// True if provider support Email invitiation
        /// </summary>
        public static bool IsUserEmailInviteSupported => security.IsUserEmailInviteSupported;

        /// <summary>
        /// True if provider support Email required
        /// </summary>
        public static bool IsUserEmailRequired => security.IsUserEmailRequired;

        /// <summary>
        /// True if provider support User must change password on next logon
        /// </summary>
        public static bool IsUserMustChangePasswordAtNextLogonSupported => security.IsUserMustChangePasswordAtNextLogonSupported;

        /// <summary>
        /// True if provider support User phone numbers
        /// </summary>
        public static bool IsUserProfilePhoneNumbersSupported => security.IsUserProfilePhoneNumbersSupported;

        /// <summary>
        /// True if provider support User profile
        /// </summary>
        public static bool IsUserProfileSupported => security.IsUserProfileSupported;

        /// <summary>
        /// True if provider support Rename user
        /// </summary>
        public static bool IsUserRenameSupported => security.IsUserRenameSupported;

        /// <summary>
        /// True if provider support User
        /// </summary>
        public static bool IsUserSupported => security.IsUserSupported;

        /// <summary>
        /// True if logged user is the vault owner / cloud account owner
        /// </summary>
        public static bool IsVaultOwner => EngineCurrencyManager.DataSourceEngine.IsVaultOwner;

        /// <summary>
        /// True if provider support Windows authentication
        /// </summary>
        public static bool IsWindowsAuthenticationSupported => security.IsWindowsAuthenticationSupported;

        /// <summary>
        /// True if reveal password box is disabled
        /// </summary>
        public static bool RevealPasswordDisabled => context.RevealPasswordDisabled;

        /// <summary>
        /// Security sub datasource
        /// </summary>
        public static Business.DataSources.SecuritySubDataSource SecurityDataSource => ConnectionManager.DataSource.Security;

        /// <summary>
        /// Logged user
        /// </summary>
        public static Business.Entities.UserEntity User => ConnectionManager.DataSource.Context.User.UserEntity;

        /// <summary>
        /// ID
        /// </summary>
        public static Guid? UserInfoID => ConnectionManager.DataSource.Context.User?.UserID;

        #endregion

        #region Methods public

        /// <summary>
        /// True connection can be added
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <returns>True connection can be added</returns>
        public static Business.CanSaveResult CanAdd(Business.Connection connection)
        {
            // Per-connection checks use the engine that owns the connection, through
            // EngineOrDefault.
            return EngineCurrencyManager.EngineOrDefault(connection).Security.CanAdd(connection);
        }

        /// <summary>
        /// True connection can be added in the specified group
        /// </summary>
        /// <param name="group">Group where the connection has to be added</param>
        /// <returns>True connection can be added in the specified group</returns>
        public static Business.CanSaveResult CanAddInGroup(string group)
        {
            // Group checks have no connection to choose an engine from, so they always use the
            // data source engine.
            return EngineCurrencyManager.DataSourceEngine.Security.CanAddInGroup(group);
        }

        /// <summary>
        /// True connection can be deleted
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <returns>True connection can be deleted</returns>
        public static Business.CanSaveResult CanDelete(Business.Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.CanDelete(connection);
        }

        /// <summary>
        /// True connections can be edited
        /// </summary>
        /// <param name="connections">Array of connections</param>
        /// <returns>True connections can be edited</returns>
        public static Business.CanEditResult CanEdit(Business.Connection[] connections)
        {
            return EngineCurrencyManager.EngineOrDefault(connections).Security.CanEdit(connections);
        }

        /// <summary>
        /// True connection can be edited
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <returns>True connection can be edited</returns>
        public static Business.CanSaveResult CanEdit(Business.Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.CanEdit(connection);
        }

        /// <summary>
        /// True connection can be edited in a group
        /// </summary>
        /// <param name="group">Group where the connection has to be edited</param>
        /// <returns>True connection can be edited in the specified group</returns>
        public static Business.CanSaveResult CanEditInGroup(string group)
        {
            return EngineCurrencyManager.DataSourceEngine.Security.CanEditInGroup(group);
        }

        /// <summary>
        /// True if add is enabled
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <param name="isRoot">True if this is the root connection</param>
        /// <returns>True if add is enabled</returns>
        public static bool EnableAdd(Business.Connection connection, bool isRoot)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.EnableAdd(connection, isRoot);
        }

        /// <summary>
        /// True if delete is enabled
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <returns>True if delete is enabled</returns>
        public static bool EnableDelete(Business.Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.EnableDelete(connection);
        }

        /// <summary>
        /// True if edit is enabled
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <returns>True if edit is enabled</returns>
        public static bool EnableEdit(Business.Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.EnableEdit(connection);
        }

        public static bool EnableEditInformation(Business.Connection connection)
        {
            // Unlike EnableEdit, this always uses the data source engine, even when the connection
            // belongs to another engine.
            return EngineCurrencyManager.DataSourceEngine.Security.EnableEditInformation(connection);
        }

        /// <summary>
        /// Queries the given data source, not the one this class holds.
        /// </summary>
        public static Business.Entities.RepositoryAssignmentEntity[] GetRepositoryUserRoles(Business.DataSources.BaseConnectionDataSource dataSource, string repositoryId)
        {
            return dataSource.Context.GetRepositoryUserRoles(repositoryId);
        }

        /// <summary>
        /// Forwards to the security sub data source captured when the class was first used.
        /// </summary>
        public static SQLPermissionEntity GetSQLPermissionsForUser(string username)
        {
            return security.GetSQLPermissionsForUser(username);
        }

        /// <summary>
        /// Get TwoFactorInfo
        /// </summary>
        /// <returns>TwoFactorInfo</returns>
        public static Business.TwoFactorInfo GetTwoFactorInfo(Guid userInfoID)
        {
            var twoFactor = security.GetTwoFactorInfo(userInfoID);

            // A Disabled type clears both configured flags, whatever the provider returned.
            if (twoFactor != null)
            {
                // Correction if datasource no member of a group
                if (twoFactor.AuthenticationType == TwoFactorAuthenticationType.None)
                {
                    twoFactor.IsConfigured = false;
                    twoFactor.IsPreConfigured = false;
                }

                return twoFactor;
            }

            // It's possible to have null TwoFactorInfo If member of group with two factor enabled
            twoFactor = new Business.TwoFactorInfo();
            twoFactor.AuthenticationType = TwoFactorAuthenticationType.None;
            twoFactor.IsConfigured = false;
            return twoFactor;
        }

        public static string[] GetUsersLocked(Business.DataSources.BaseConnectionDataSource dataSource)
        {
            // Returns an empty array, never null, when there is no data source, users are not
            // supported or the data source is not ready.
            if (dataSource == null || !dataSource.Security.IsUserSupported || !dataSource.IsReady)
                return Array.Empty<string>();

            return dataSource.Security.GetUsersLocked();
        }

        /// <summary>
        /// Reset MFA of the specified user
        /// </summary>
        /// <param name="user">User to reset MFA</param>
        /// <returns>True if successfully reset</returns>
        public static bool ResetMFA(Business.Entities.UserEntity user)
        {
            return security.ResetMFA(user);
        }

        /// <summary>
        /// Reset password of the specified user
        /// </summary>
        /// <param name="user">User to reset password</param>
        /// <param name="newPassword">New password</param>
        /// <returns>True if successfully reset</returns>
        public static bool ResetPassword(Business.Entities.UserEntity user, string newPassword)
        {
            return security.ResetPassword(user, newPassword);
        }

        /// <summary>
        /// Save two factor info
        /// </summary>
        /// <param name="userSecurityEntityID">UserSecurityEntityID</param>
        /// <param name="twoFactorInfo">TwoFactorInfo</param>
        /// <returns>True if two factor info was saved</returns>
        public static bool SaveTwoFactorInfo(string userSecurityEntityID, Business.TwoFactorInfo twoFactorInfo)
        {
            return security.SaveTwoFactorInfo(userSecurityEntityID, twoFactorInfo);
        }

        /// <summary>
        /// Forwards the flag for the given user to the provider without checking it.
        /// </summary>
        public static void SetResetTwoFactor(string userID, bool resetTwoFactor)
        {
            security.SetResetTwoFactor(userID, resetTwoFactor);
        }

        /// <summary>
        /// The time window is checked before the mode-specific flag, so a user outside the window
        /// is denied in every mode.
        /// </summary>
        public static bool UserHasAccess(Business.Entities.UserEntity user, UserHasAccessMode hasAccessMode)
        {
            // A null user or a user without UserSecurity is treated as having access.
            if (user?.UserSecurity == null)
                return true;

            var dsource = ConnectionManager.DataSource;

            if (dsource.SupportUserTimeBasedAccess)
            {
                // The window is checked for the signed-in user of the current data source, not for
                // the user argument.
                var res = VerifyUserTimeBasedAccess(dsource.Context.User.UserEntity);
                if (!res)
                {
                    return false;
                }
            }

            // Started on every call that gets past the window check. Calling Start on a running
            // timer keeps it running, and ticks return early when the provider lacks time-based
            // access.
            TimeBasedAccessTimer.Start();

            switch (hasAccessMode)
            {
                case UserHasAccessMode.Normal:
                    // Normal mode grants desktop access, or scripting access when running under
                    // PowerShell.
                    return user.UserSecurity.HasAccessRDM || (PowerShellManager.IsPowerShell && user.UserSecurity.HasAccessScripting);
                case UserHasAccessMode.Web:
                    return user.UserSecurity.HasAccessWeb;
                case UserHasAccessMode.WebLogin:
                    return user.UserSecurity.HasAccessWebLogin;
                case UserHasAccessMode.Launcher:
                    return user.UserSecurity.HasAccessLauncher;
                // A mode not listed here is allowed.
                default:
                    return true;
            }
        }

        public static bool Prompt2FARequired()
        {
            var msg = MsgResources.NeedConfigureTwoFactorForDataSource;
            var result = UIService.ShowQuestionMessage(msg, UIResources.lblConfigure, UIResources.lblCancel);

            // Only Cancel declines. Any other dialog result counts as agreeing to configure
            // two-factor.
            if (result == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Runs on each timer tick. It is raised by System.Timers.Timer, so it runs on a
        /// thread-pool thread, not the UI thread. It returns quietly unless the connection is
        /// ready, someone is signed in and the provider supports time-based access.
        /// </summary>
        public static void ProcessTimeBasedAccessTick()
        {
            if (!ConnectionManager.IsReady)
            {
                return;
            }

            var ds = ConnectionManager.DataSource;

            if (!ds.IsLogged)
                return;

            if (!ds.SupportUserTimeBasedAccess)
            {
                return;
            }

            var res = VerifyUserTimeBasedAccess(ds.Context.User.UserEntity);

            // Stopping the timer first prevents further checks. Clearing ConnectionManager.IsReady
            // also makes any tick already queued return at its first test.
            if (!res)
            {
                TimeBasedAccessTimer.Stop();
                ConnectionManager.IsReady = false;
                ds.Context.UserAlreadyLostAccess = true;
                ds.IsOffline = false;
                ActionManager.RefreshConnections();
            }
        }

        private static System.Timers.Timer timeBasedAccessTimer;

        public static System.Timers.Timer TimeBasedAccessTimer
        {
            get
            {
                if (timeBasedAccessTimer == null)
                {
                    // Interval is in milliseconds, so 60000 re-checks access once a minute.
                    // AutoReset keeps its default of true, so the timer repeats until stopped. The
                    // handler is attached only here, once, when the timer is first created.
                    timeBasedAccessTimer = new System.Timers.Timer { Interval = 60000 };
                    timeBasedAccessTimer.Elapsed += TimeBasedAccessTimer_OnTick;
                }

                return timeBasedAccessTimer;
            }
        }

        /// <summary>
        /// Returns true for a null user, an administrator, a provider without time-based access, or
        /// a user with no custom security object. Otherwise the window is judged against the data
        /// source's current UTC time.
        /// </summary>
        public static bool VerifyUserTimeBasedAccess(Business.Entities.UserEntity user)
        {
            if (user == null)
                return true;

            var dataSource = ConnectionManager.DataSource;

            if (user.UserSecurity.IsAdministrator || !dataSource.SupportUserTimeBasedAccess)
                return true;

            var customSecurity = user.UserSecurity.GetCustomSecurityObject();
            if (customSecurity == null)
                return true;

            var settings = new Business.TimeBasedUsageSettings()
            {
                SelectedDayOfWeek = customSecurity.SelectedDayOfWeek,
                TimeBasedUsageDays = customSecurity.TimeBasedUsageDays,
                TimeBasedUsageHours = customSecurity.TimeBasedUsageHours,
                TimeBasedUsageStartTime = customSecurity.TimeBasedUsageStartTime,
                TimeBasedUsageEndTime = customSecurity.TimeBasedUsageEndTime
            };

            return UserHasAccessAtThisTime(settings, dataSource.CurrentUtcTime);
        }

        #region Private 

        private static void TimeBasedAccessTimer_OnTick(object sender, EventArgs e)
        {
            ProcessTimeBasedAccessTick();
        }

        /// <summary>
        /// Access needs both the day rule and the hour rule to pass. Null settings allow access.
        /// </summary>
        private static bool UserHasAccessAtThisTime(Business.TimeBasedUsageSettings settings, DateTime currentUtcTime)
        {
            if (settings == null)
                return true;

            // The window is judged in the data source's selected time zone, not the machine's.
            // ConvertTimeFromUtc throws if currentUtcTime has Kind Local.
            var currentTime = TimeZoneInfo.ConvertTimeFromUtc(currentUtcTime, BusinessManager.DataSourceService.DataSourceSettings.SelectedTimeZone);

            var hasAccessForDays = true;
            var hasAccessForHours = true;

            var currentDayOfWeek = currentTime.DayOfWeek;

            // A day setting not listed here leaves hasAccessForDays true.
            switch (settings.TimeBasedUsageDays)
            {
                case TimeBasedConnectionUsageDays.WeekDays:
                    hasAccessForDays = currentDayOfWeek != DayOfWeek.Saturday && currentDayOfWeek != DayOfWeek.Sunday;
                    break;
                case TimeBasedConnectionUsageDays.WeekEnds:
                    hasAccessForDays = currentDayOfWeek == DayOfWeek.Saturday || currentDayOfWeek == DayOfWeek.Sunday;
                    break;
                case TimeBasedConnectionUsageDays.Specific:
                    // SelectedDayOfWeek holds Days flags (Monday 1 to Sunday 64). The day passes
                    // only when its flag is set.
                    hasAccessForDays = (settings.SelectedDayOfWeek & (1 << (((int)currentTime.DayOfWeek + 6) % 7))) != 0;
                    break;
            }

            switch (settings.TimeBasedUsageHours)
            {
                case TimeBasedConnectionUsageHours.AlwaysAllow:
                    //No HOUR - go next
                    break;
                case TimeBasedConnectionUsageHours.Specific:
                    try
                    {
                        // Only the time of day of the stored values is kept, placed on the current
                        // date. The comparisons below then act on the time of day.
                        DateTime startTime = currentTime.Date + DateTime.Parse(settings.TimeBasedUsageStartTime).TimeOfDay;
                        DateTime endTime = currentTime.Date + DateTime.Parse(settings.TimeBasedUsageEndTime).TimeOfDay;

                        // Same-day window: from 09:00 to 17:00 allows 12:30 and denies 18:00, and
                        // both ends are inclusive.
                        if (startTime < endTime)
                        {
                            hasAccessForHours = currentTime >= startTime && currentTime <= endTime;
                        }
                        else
                        {
                            hasAccessForHours = (currentTime <= startTime && currentTime <= endTime) || (currentTime >= startTime && currentTime >= endTime);
                        }

                        break;
                    }
                    catch (Exception ex)
                    {
                        //Unparsable datetime - Cancel Hour checking and Stay Allowed
                        LogManager.LogDebug(ex);
                        break;
                    }
            }

            var hasAccess = hasAccessForDays && hasAccessForHours;

            return hasAccess;
        }

        public static bool HasEditableUserChanged { get; set; }

        /// <summary>
        /// Read from Environment.UserName once and cached for the rest of the process.
        /// </summary>
        public static string CurrentWindowsUserName => currentWindowUserName ?? (currentWindowUserName = Environment.UserName);

        private static string currentWindowUserName;

        /// <summary>
        /// Fallback order: account email, then login email, then the logged user name if it looks
        /// like an email, otherwise an empty string.
        /// </summary>
        public static string GetUserEmail(ConnectionEngine engine)
        {
            var user = engine.Context.User.UserEntity;
            if (user != null)
            {
                var email = user.UserAccount.Email;
                
                if (string.IsNullOrEmpty(email))
                {
                    email = user.UserSecurity.LoginEmail;
                }

                if (!string.IsNullOrEmpty(email))
                {
                    return email;
                }
            }

            if (IsEmail(engine.Context.User.CurrentLoggedUserName))
            {
                return engine.Context.User.CurrentLoggedUserName;
            }
            
            return string.Empty;
        }

        private static bool IsEmail(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            // Only checks for an '@', so "a@" counts as an email.
            return value.Contains('@');
        }

        #endregion
    }
}
