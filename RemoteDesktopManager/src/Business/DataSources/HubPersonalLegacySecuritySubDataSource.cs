/*
 * Builds the current user for a personal hub data source from its authenticated user ID and user
 * name, with no server-side user record. Offline, it returns the stored offline user. Online, it
 * logs in first if needed and grants full administrator rights.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalLegacySecuritySubDataSource : SecuritySubDataSource
    {
        public override bool IsAllowShortcutSupported => false;
        public override bool IsLicensesSupported => true;
        /// <summary>
        /// Null when Parent is another data source type, which makes GetUser return null.
        /// </summary>
        protected HubPersonalConnectionDataSource DataSource => Parent as HubPersonalConnectionDataSource;

        public override UserEntity GetUser(bool refreshUser = false)
        {
            // refreshUser has no effect on either path.
            if (Parent.IsOffline)
            {
                return Parent.OfflineEngine.SecurityInfoObject.OfflineUserEntity;
            }

            if (!Parent.IsLogged)
            {
                Parent.Login();

                // A Login that returns without logging in is treated as a cancel.
                if (!Parent.IsLogged)
                {
                    throw new UserCancelConnectionException();
                }
            }

            var authenticatedUserId = DataSource?.WebAuthentication?.AuthenticatedUserId;

            if (authenticatedUserId == null)
            {
                return null;
            }

            // Throws FormatException if the stored ID is not in GUID format.
            var userId = Guid.Parse(authenticatedUserId);
            var username = DataSource.UserName;

            // The same ID is reused for account, profile and security, and the user name fills
            // email, full name, login and name. Offline mode is Full or No, following the data
            // source setting.
            return new UserEntity
            {
                UserAccount = new UserAccountEntity
                {
                    ID = userId,
                    Email = username,
                    FullName = username,
                    HasPrivateVault = false
                },
                UserProfile = new UserProfileEntity
                {
                    ID = userId,
                    UserID = userId,
                    FirstName = string.Empty,
                    LastName = string.Empty,
                },
                UserSecurity = new UserSecurityEntity
                {
                    ID = userId,
                    LoginEmail = username,
                    Name = username,
                    IsAdministrator = true,
                    CanAdd = true,
                    CanEdit = true,
                    CanDelete = true,
                    CustomSecurityEntity = new CustomSecurity
                    {
                        OfflineMode = DataSource.Context.DataSourceSettings.AllowOfflineMode ? OfflineMode.Full : OfflineMode.No
                    }
                }
            };
        }
    }
}
