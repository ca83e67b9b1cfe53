/*
 * Offboards a user by opening their private vault with a provider keyed from their ID, then
 * prompting to cancel, delete outright, or first move the vault's non-group connections into a new
 * user-vault repository. StartOffboarding drives the flow, and both non-cancel paths call
 * RemoveLicenses before DeleteUser.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class OffBoardingManager
    {
        public static void StartOffboarding(ConnectionEngine engine, UserEntity user)
        {
            var dataSource = engine.DataSource;
            var setting = SerializationManager.LoadObjectFromString<CustomSecurity>(user.UserSecurity.CustomSecurity, true).UserSettings;
            // Built from the lowercased ID string, so no password from the user is needed here.
            var passphrase = SharedPasswordSecurityProvider.PreparePassphrase(user.ID.ToString().ToLower());
            var securityProvider = new SharedPasswordSecurityProvider();

            securityProvider.Initialize(passphrase, setting.SecurityProviderSettings);

            Connection[] userVault = dataSource.UserVaultDataSource.GetPrivateConnections(engine, user, securityProvider);
            // Transfer is offered only with vault access and at least one non-group connection; a
            // vault holding only groups gives false.
            var canTransfertToRepo = user.UserSecurity.HasUserVaultAccess && !userVault.Where(c => c.ConnectionType != ConnectionType.Group).IsNullOrEmpty();

            var result = UIService.ShowOffBoardingPrompt(user, canTransfertToRepo);

            // A null Canceled counts as not canceled.
            if (result.Canceled == true)
                return;

            // A null TransferVault takes the delete-only path.
            if (result.TransferVault != true)
            {
                RemoveLicenses(dataSource, user);
                DeleteUser(engine, user);
                return;
            }

            // An expired data source ends the transfer path before any repository is created, and
            // the user is then left undeleted.
            if (dataSource.IsExpired)
            {
                UIService.ShowExpiredSubscriptionMessage();
                return;
            }

            var repo = new RepositoryEntity
            {
                ID = Guid.NewGuid(),
                RepositorySettings = 
                {
                    VaultContentType = VaultContentType.UserVault,
                    VaultOwnerUsersAndRoles = result.VaultOwnerName.ToArray(),
                    VaultOwnerUsersAndRolesIDs = result.VaultOwnerID.ToArray(),
                },
                Name = result.VaultName,
            };

            // The repository is saved before its engine is fetched and connections are moved into
            // it.
            dataSource.Security.SaveRepository(repo, null);

            var repoEngine = EngineCurrencyManager.Engine(dataSource, repo);

            foreach (var conn in userVault.Where(c => c.ConnectionType != ConnectionType.Group))
            {
                // Each connection is pointed at the new repository, then saved through that
                // repository's engine.
                conn.RepositoryID = repo.ID.ToString();
                dataSource.SaveConnection(conn, repoEngine);
            }

            RemoveLicenses(dataSource, user);
            DeleteUser(engine, user);
        }
        
        private static void DeleteUser(ConnectionEngine engine, UserEntity user)
        {
            // Logging and the success message happen only when deletion returns true; a failed
            // deletion shows nothing.
            if (engine.DataSource.Security.DeleteUser(user))
            {
                LogManager.LogUserDeleted(user);
                UIManager.ShowMessage(MsgResources.TheUserHasBeenSuccessfullyDeleted);
            }
        }

        private static void RemoveLicenses(BaseConnectionDataSource dataSource, UserEntity userEntity)
        {
            foreach (var license in dataSource.GetLicenses())
            {
                // A null serial is looked up as an empty string.
                var users = dataSource.Context.User.GetLicenseUsers(license.Serial ?? string.Empty);

                if (users.IsNullOrEmpty())
                    continue;

                foreach (var user in users.Where(u => u.UserId == userEntity.ID))
                {
                    // Matching entries are flagged as non-members rather than removed from the
                    // list.
                    user.IsMember = false;
                }

                // License users are updated only when the save result differs from the default.
                if (LicenseManager.SaveLicense(dataSource, license) != default(SaveDataRowResult))
                {
                    dataSource.Security.UpdateLicenseUsers(license.Serial, users, null);
                }
            }
        }
    }
}
