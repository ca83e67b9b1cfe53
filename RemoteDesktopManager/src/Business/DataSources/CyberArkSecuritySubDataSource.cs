/*
 * Exposes a CyberArk connection's safes as repositories and its current account as the logged
 * user, reading both through CyberArkManager with the parent connection's context. GetRepositories
 * pages through the safes under a lock and stores the list in a timed cache. GetRepository looks
 * in that cache first and falls back to GetRepositories. GetUser builds the user once and keeps it
 * in a field, which CurrentLoggedUserName then reads. When the parent is not a CyberArk connection
 * or has no context, the safe list comes back empty and the user comes from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class CyberArkSecuritySubDataSource : SecuritySubDataSource
    {
        /// <summary>
        /// Falls back to the base name until GetUser has built a user from the vault account.
        /// </summary>
        public override string CurrentLoggedUserName => user?.UserSecurity.Name ?? base.CurrentLoggedUserName;
        public override bool IsDataSourcePermissionsSupported => false;
        public override bool IsLicensesSupported => true;
        public override bool IsRepositoryAccessServerSide => true;
        public override bool IsRepositoryManagementSupported => false;
        public override bool IsRepositorySupported => true;
        public override bool IsRepositorySwitchSupported => true;
        public override bool IsSecurityProviderSupported => false;
        public override bool IsSupported => true;
        public override bool IsUserSupported => false;

        /// <summary>
        /// Holds the last full safe list, and is also the lock object that both repository methods
        /// take.
        /// </summary>
        private readonly TimedCache<RepositoryEntity[]> repositoryCache = new TimedCache<RepositoryEntity[]>(5000, false);
        private UserEntity user;

        private CyberArkConnectionDataSource DataSource => Parent as CyberArkConnectionDataSource;

        public override (RepositoryEntity[] repositories, string cacheID) GetRepositories(bool includeDefault = false)
        {
            using var profiler = DebugStopwatchManager.Create("CyberArk - GetRepositories");

            // This is the fast path, taken without the lock while the cached list is still fresh.
            if (!repositoryCache.IsExpired)
            {
                return (repositoryCache.Value, null);
            }

            var repositories = new List<RepositoryEntity>();

            lock (repositoryCache)
            {
                // Tested again under the lock, since the cache may have changed between the first
                // check and getting the lock.
                if (!repositoryCache.IsExpired)
                {
                    return (repositoryCache.Value, null);
                }

                var dataSource = DataSource;

                // Returned without caching, so the next call tries the vault again.
                if (dataSource?.CyberArkContext == null)
                {
                    return (Array.Empty<RepositoryEntity>(), null);
                }

                int offset = 0;
                int total;

                // Reads safes 4000 at a time, with offset going 0, 4000, 8000 and so on. Paging
                // ends on a null or empty page, or once total is neither -1 nor at least 4000.
                do
                {
                    var display = CyberArkManager.GetFirstDisplayedSafes(dataSource.CyberArkContext, 4000, offset, out total);
                    // A null page gets one token refresh through the parent connection and one
                    // retry at the same offset. A second null stops paging and keeps the pages
                    // already read.
                    if (display == null)
                    {
                        LogManager.LogDebug("CyberArk - GetRepositories: RefreshToken");
                        RefreshToken();
                        display = CyberArkManager.GetFirstDisplayedSafes(dataSource.CyberArkContext, 4000, offset, out total);
                    }

                    if (display == null)
                    {
                        break;
                    }

                    if (display.Length <= 0)
                    {
                        break;
                    }

                    repositories.AddRange(display.Select(s => new RepositoryEntity()
                    {
                        ID = s.ID,
                        Name = s.SafeName,
                    }));

                    offset += 4000;
                } while (total == -1 || 4000 <= total);
            }

            // The gathered list, even when empty or partial, is cached and returned. The cacheID
            // is null on every path of this method.
            return (repositoryCache.Value = repositories.ToArray(), null);
        }

        public override RepositoryEntity GetRepository(string repositoryID)
        {
            // A string that is not a GUID throws here, before any lookup.
            var id = new Guid(repositoryID);
            lock (repositoryCache)
            {
                var repository = repositoryCache.Value?.FirstOrDefault(t => t.ID == id);

                if (repository != null)
                {
                    return repository;
                }
            }

            // On a cache miss this goes through GetRepositories, which serves the cache while it
            // is fresh and reloads it from the vault otherwise.
            return GetRepositories().repositories.FirstOrDefault(t => t.ID == id);
        }

        public override UserEntity GetUser(bool refreshUser = false)
        {
            using var profiler = DebugStopwatchManager.Create("CyberArk - GetUser");

            // Once built, the user is reused for the life of this object.
            if (user != null)
            {
                return user;
            }

            var dataSource = DataSource;

            // Fallback results are not stored in the user field, so a later call asks the vault
            // again.
            if (dataSource?.CyberArkContext == null)
            {
                return base.GetUser();
            }

            var currentUser = CyberArkManager.GetCurrentUser(dataSource.CyberArkContext);

            if (currentUser == null)
            {
                return base.GetUser();
            }

            // The account counts as an administrator when its vault authorizations include
            // AddSafes.
            var isAdmin = currentUser.VaultAuthorization.Contains("AddSafes");
            return user = new UserEntity()
            {
                UserSecurity =
                {
                    Name = currentUser.Username,
                    IsAdministrator = isAdmin
                }
            };
        }

        private void RefreshToken()
        {
            DataSource?.RefreshToken();
        }
    }
}
