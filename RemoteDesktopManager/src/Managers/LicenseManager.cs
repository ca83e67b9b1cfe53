/*
 * Provides static helpers for licences on the current connection's data source. They assign,
 * delete and save licences, logging each successful change and showing an error when a save fails.
 * Other helpers pick the serial a user may run under, check PAM and gateway licence status for
 * RDMS or Hub data sources, and test licence usage against a percentage. The only shared state is
 * a lazily computed flag for whether the data source holds any valid licence. IsDataSourceLicensed
 * fills that flag, and Reset clears it whenever DataSourceManager raises DataSourceChanged. The
 * two user lookups match the user's serials against a licence cache through the private
 * GetLicense.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Newtonsoft.Json;
using Daldevel.Hub.Clients;
using ProductLicense = Daldevel.RemoteDesktopManager.Business.ProductLicense;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class LicenseManager
    {
        /// <summary>
        /// Runs once before the class is first used and hooks the data source change event, so the
        /// cached licensed flag cannot outlive the data source it was computed for.
        /// </summary>
        static LicenseManager()
        {
            DataSourceManager.DataSourceChanged += OnDataSourceChanged;
        }

        /// <summary>
        /// Null means not computed yet. Only IsDataSourceLicensed sets it, and Reset is the only
        /// code that clears it.
        /// </summary>
        private static bool? isDataSourceLicensed;

        public static bool AssignLicense(UserEntity userEntity, DataSourceLicense license, BaseConnectionDataSource dataSource)
        {
            // Any null argument returns false without touching the data source.
            if (userEntity == null || license == null || dataSource == null)
                return false;

            List<LicenseAssignmentEntity> entries = new List<LicenseAssignmentEntity>();
            // The update carries a single membership entry for this one user. The data source's
            // full user list is passed alongside it.
            LicenseAssignmentEntity se = new LicenseAssignmentEntity { Serial = license.Serial, IsMember = true, UserId = userEntity.ID };
            entries.Add(se);

            dataSource.Security.UpdateLicenseUsers(license.Serial, entries, dataSource.Security.GetUsers());

            return true;
        }

        /// <summary>
        /// The engine's user may view the licences, and the data source doesn't serve them through
        /// its web UI. A null engine reads the data source engine.
        /// </summary>
        public static bool CanShowLicenses(ConnectionEngine engine)
        {
            // A null engine is replaced before the role check, so callers may pass null to mean
            // the data source engine.
            engine ??= EngineCurrencyManager.DataSourceEngine;
            return engine.Role.HasAccess(SecurityRoleDataSourceRight.RightToManageViewLicenses) &&
                   DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.TabLicenses) == false;
        }

        public static bool DeleteLicense(BaseConnectionDataSource dataSource, DataSourceLicense license)
        {
            if (dataSource == null)
                return false;

            if (license == null)
                return false;

            // The deletion is logged only when the data source reports success. A failed delete
            // returns false and leaves no log entry.
            if (dataSource.DeleteLicense(license))
            {
                LogManager.LogLicenseDeleted(dataSource, license);
                return true;
            }

            return false;
        }

        public static string GetLicenseSVGName(ProductLicense.ProductNames productName, ProductLicense.ProductTypes productType)
        {
            // The product name alone picks the icon, except for PAM, where the product type
            // decides. Any unmatched name or type falls back to the error icon.
            string icon = productName switch
            {
                ProductLicense.ProductNames.DaldevelPasswordServer => SvgNames.DPS,
                ProductLicense.ProductNames.RemoteDesktopManager => SvgNames.RDM,
                ProductLicense.ProductNames.PAM => productType switch
                {
                    ProductLicense.ProductTypes.BeyondTrustPasswordSafe => SvgNames.BeyondTrustPasswordSafe,
                    ProductLicense.ProductTypes.CyberArkAccessGroup => SvgNames.CyberArk,
                    ProductLicense.ProductTypes.QVaultAccessGroup => SvgNames.SecretServer,
                    _ => SvgNames.Error
                },
                _ => SvgNames.Error
            };
            return icon;
        }

        public static int GetLicenseUserCount(ConnectionEngine dataSourceEngine, string serial)
        {
            // Returns -1 for a missing engine so callers can tell it apart from a serial with no
            // users, which returns 0 when the lookup yields null.
            if (dataSourceEngine == null)
                return -1;
            LicenseAssignmentEntity[] res = dataSourceEngine.Context.User.GetLicenseUsers(serial);

            if (res == null)
                return 0;

            // Only entries that report themselves as assigned are counted, not every entry
            // returned for the serial.
            return res.Where(c => c.IsAssigned()).Count();
        }

        public static DataSourceLicense GetNextLicenseAvailable(ProductLicense.ProductNames productName, ICollection<DataSourceLicense> licenseCache, bool checkAutoAssigned = true)
        {
            if (licenseCache == null)
                return null;
            // Returns the first licence in collection order that has the product, is not expired
            // and is below its user limit. When checkAutoAssigned is true, the licence must also
            // be auto-assigned; passing false drops that condition. Returns null when nothing
            // matches.
            return licenseCache.FirstOrDefault(l => l.ProductName == productName && !l.IsExpired && (!checkAutoAssigned || l.IsAutoAssigned) && !l.IsMaximumUsersReached());
        }

        public static LicenseStatus GetPAMLicenseStatus(BaseConnectionDataSource dataSource = null, HubClient hubClient = null)
        {
            // For an RDMS source with a non-null Pam, the answer is settled here. The result is Ok
            // when per-user PAM licensing isn't supported, and otherwise depends on whether the
            // user holds a valid PAM licence. With a null Pam, the code falls through to the hub
            // client checks below.
            if (dataSource is RDMSConnectionDataSource rdmsConnectionDataSource)
            {
                if (rdmsConnectionDataSource.Pam != null && !rdmsConnectionDataSource.Pam.IsByUserPAMLicenseSupported)
                {
                    return LicenseStatus.Ok;
                }
                else if (rdmsConnectionDataSource.Pam != null && rdmsConnectionDataSource.Pam.IsByUserPAMLicenseSupported)
                {
                    if (!rdmsConnectionDataSource.Pam.UserHasValidPamLicense())
                    {
                        return LicenseStatus.MissingLicense;
                    }
                    else
                    {
                        return LicenseStatus.Ok;
                    }
                }
            }

            // Without a hub client, a Hub data source is judged by itself. A personal hub is
            // always reported as missing a licence; any other hub depends on its Pam check.
            if (hubClient == null)
            {
                if (dataSource is HubConnectionDataSource hubConnectionDataSource)
                {
                    if (hubConnectionDataSource.IsHubPersonal || !hubConnectionDataSource.Pam.UserHasValidPamLicense())
                    {
                        return LicenseStatus.MissingLicense;
                    }
                    else
                    {
                        return LicenseStatus.Ok;
                    }
                }
            }

            // When a hub client is given, the current user's PAM flag from the hub decides the
            // result. A user that can't be fetched is logged and counts as missing.
            if (hubClient != null)
            {
                var user = hubClient.GetCurrentUser();
                if (user != null && user.HasValidPamLicense)
                {
                    return LicenseStatus.Ok;
                }
                else
                {
                    if (user == null)
                        LogManager.LogDebug("HasValidPAMLicense - Cannot get current user");
                    return LicenseStatus.MissingLicense;
                }
            }

            // Reached when no earlier branch applied, for example another data source type with no
            // hub client.
            return LicenseStatus.MissingLicense;
        }

        public static string GetSerial(ConnectionEngine engine)
        {
            var dataSource = engine?.DataSource;
            if (dataSource == null)
                return null;
            // A cancelled data source yields no serial, the same as a missing engine or data
            // source.
            if (dataSource.UserCancelled)
                return null;

            if (!dataSource.Security.IsLicensesSupported)
            {
                return null;
            }

            UserSerial[] serialsToCheck = null;
            // When the data source supports users, the serials come from the logged-in user's
            // security. Otherwise every licence in the context is offered as a candidate serial.
            if (dataSource.Security.IsUserSupported)
            {
                serialsToCheck = engine.Context.User.UserEntity?.UserSecurity?.GetSerials();
            }
            else if (dataSource.Security.IsLicensesSupported)
            {
                serialsToCheck = engine.Context.Licenses?.Select(l => new UserSerial(l.Serial)).ToArray();
            }

            if (serialsToCheck == null)
            {
                return null;
            }

            // Returns the first candidate, in order, that RegistrationManager treats as both
            // unexpired and valid. Null means none qualified.
            foreach (var userSerial in serialsToCheck)
            {
                if (!RegistrationManager.IsExpired(userSerial.Serial) && RegistrationManager.IsValidLicense(userSerial.Serial))
                    return userSerial.Serial;
            }

            return null;
        }

        public static UserSerial GetUserSerial(UserEntity entity, ProductLicense.ProductNames productName, SortableBindingList<DataSourceLicense> licenseCache)
        {
            if (licenseCache == null || entity == null)
                return null;

            // Each of the user's serials is looked up in the cache for the given product. Misses,
            // lookup failures and expired licences are dropped, and the first survivor, in the
            // user's serial order, is returned.
            List<DataSourceLicense> licenses = (from t in entity.UserSecurity.GetSerials()
                                                select GetLicenseFunc(t, productName, licenseCache)
                                                    into l
                                                    where l != null && !l.IsExpired
                                                    select l).ToList();

            if (licenses.Count == 0)
            {
                return null;
            }

            return new UserSerial(licenses.First().Serial);

            // Swallows any exception from the lookup and returns null, so one bad serial can't
            // abort the whole query.
            static DataSourceLicense GetLicenseFunc(UserSerial s, ProductLicense.ProductNames productName, SortableBindingList<DataSourceLicense> licenseCache)
            {
                try
                {
                    return GetLicense(s.Serial, productName, licenseCache);
                }
                catch (Exception)
                {
                    // ignored
                }

                return null;
            }
        }

        public static UserSerial GetUserSerial(UserEntity user)
        {
            if (user == null)
                return null;

            BaseConnectionDataSource dataSource = ConnectionManager.DataSource;

            // Must run before the serials are read, because it may copy a linked account's serials
            // onto this user first.
            InjectLinkedAccountSerials(user, dataSource);

            List<UserSerial> SerialsList = new List<UserSerial>(user.UserSecurity.GetSerials());
            DataSourceLicense[] licenses = dataSource.Context.Licenses;

            foreach (UserSerial u in SerialsList)
            {
                // A serial is considered only if the context has a licence with that exact serial
                // whose product matches the running application's product.
                DataSourceLicense license = licenses.FirstOrDefault(l => l.Serial == u.Serial);
                if (license != null && license.ProductName == ApplicationManager.Descriptor.Product)
                {
                    // An expired serial gets one refresh attempt. If the refresh fails the serial
                    // is skipped; if it succeeds the serial must still pass IsValidLicense.
                    if (RegistrationManager.IsExpired(u?.Serial))
                    {
                        if (!RegistrationManager.UpdateJwtLicense(u?.Serial, false))
                            continue;
                    }
                    if (RegistrationManager.IsValidLicense(u?.Serial))
                        return u;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true when some licence is near its user limit, either at or above percent of its
        /// seats or with exactly one seat left.
        /// </summary>
        public static bool HasOneOrMoreLicensesAboveOrEqualXPercentOfUsage(ConnectionEngine engine, int percent, DataSourceLicense[] licenses)
        {
            if (engine == null)
                return false;

            if (licenses.IsNullOrEmpty())
                return false;

            foreach (var license in licenses)
            {
                // For non-Hub sources, the active user count is cached on the licence object. It
                // is recomputed only when missing or when the engine's ConnectionCacheID has
                // changed. Hub sources use whatever count the licence already carries.
                if (!engine.DataSource.IsHub)
                {
                    if (license.ActiveUsersCount == null || license.ActiveUsersCountCacheID != engine.ConnectionCacheID)
                    {
                        license.ActiveUsersCount = license.GetActiveUserCount(engine.DataSource);
                        license.ActiveUsersCountCacheID = engine.ConnectionCacheID;
                    }
                }

                var activeUsers = license.ActiveUsersCount ?? 0;
                // Unused licences and licences already exactly at their maximum are skipped, so a
                // full licence does not trigger the warning.
                if (activeUsers == 0)
                    continue;

                var maxUsers = license.MaximumUsers;

                if (activeUsers == maxUsers)
                    continue;

                // Single-seat licences never count as near their limit.
                if (maxUsers > 1)
                {
                    // Example: 20 seats and percent 80 give a threshold of 16. Then 16 active
                    // users return true, 19 active return true through the one-seat-left check,
                    // and 20 were already skipped.
                    float percentageUsage = maxUsers * percent / 100;
                    if (activeUsers + 1 == maxUsers)
                        return true;

                    if (activeUsers >= percentageUsage)
                        return true;
                }
            }

            return false;
        }

        public static LicenseStatus HasValidGatewayLicense(HubClient hubClient, Guid dataSourceID)
        {
            // With no hub client there is nothing to check, so the gateway licence counts as
            // present.
            if (hubClient == null)
                return LicenseStatus.Ok;

            // Hubs reporting a version lower than this one are not subject to the gateway check
            // and are treated as licensed.
            Version minimalVersion = new Version("2024.2.0.0");
            if (minimalVersion > DaldevelHubDataSourceManager.GetVersion(dataSourceID))
            {
                return LicenseStatus.Ok;
            }

            var user = hubClient.GetCurrentUser();

            // An unavailable hub user is logged and reported as missing a licence rather than
            // failing.
            if (user == null)
            {
                LogManager.LogDebug("HasValidGatewayLicense - Authenticated User is null");
                return LicenseStatus.MissingLicense;
            }

            if (user.HasValidGatewayLicense)
            {
                return LicenseStatus.Ok;
            }

            return LicenseStatus.MissingLicense;
        }

        public static bool HasValidPAMLicense(BaseConnectionDataSource dataSource, HubClient hubClient = null)
        {
            // Same check with the status message discarded.
            return HasValidPAMLicense(dataSource, out _, hubClient);
        }

        public static bool HasValidPAMLicense(BaseConnectionDataSource dataSource, out string statusMessage, HubClient hubClient = null)
        {
            var result = GetPAMLicenseStatus(dataSource, hubClient);
            // The expired status is tested before the general non-Ok case so it gets its own
            // message.
            if (result == LicenseStatus.ExpiredLicense)
            {
                statusMessage = UIResources.lblPamLicenseExpired;
                return false;
            }
            if (result != LicenseStatus.Ok)
            {
                statusMessage = UIResources.lblNoValidPamLicense;
                return false;
            }

            // Success always leaves an empty message rather than null.
            statusMessage = string.Empty;
            return true;
        }

        public static void InjectLinkedAccountSerials(UserEntity user, BaseConnectionDataSource dataSource)
        {
            // Only a user linked to another account, and not the primary one, on a data source
            // that supports injection gets serials copied. The data source must also be ready and
            // online.
            if (!dataSource.SupportClientLinkedAccountInjection || user == null || !user.UserSecurity.LinkedAccountID.HasValue || user.UserSecurity.IsPrimaryLinkedAccountID)
                return;

            if (!dataSource.IsReady)
                return;

            if (dataSource.IsOffline)
                return;

            var linkedUser = dataSource.Security.GetUser(user.UserSecurity.LinkedAccountID.Value);
            if (linkedUser == null)
                return;

            var linkedSerials = linkedUser.UserSecurity.GetSerials();
            // Clearing LinkedAccountID after the copy makes later calls for the same user object
            // return at the first guard, so the copy happens once.
            user.UserSecurity.SaveSerials(linkedSerials, true);
            user.UserSecurity.LinkedAccountID = null;

            // The offline engine's user gets the same serials. Assigning securityInfo back to the
            // offline engine stores the modified object. Without offline security info, only the
            // live user changes.
            var offlineEngine = dataSource.OfflineEngine;
            var securityInfo = offlineEngine?.SecurityInfoObject;
            if (securityInfo == null)
                return;

            var offlineuser = securityInfo.OfflineUserEntity;
            offlineuser.UserSecurity.SaveSerials(linkedSerials, true);
            offlineuser.UserSecurity.LinkedAccountID = null;
            offlineEngine.SecurityInfoObject = securityInfo;
        }

        public static bool IsDataSourceLicensed(BaseConnectionDataSource dataSource = null)
        {
            // Defaults to the current connection's data source.
            if (dataSource == null)
                dataSource = ConnectionManager.DataSource;

            // A data source that isn't ready returns false without caching, so the check is
            // repeated once it becomes ready.
            if (!dataSource.IsReady)
                return false;

            // Computed on the first call on a ready data source. Later calls return the cached
            // answer, even when passed a different data source, until Reset clears it.
            if (!isDataSourceLicensed.HasValue)
            {
                isDataSourceLicensed = dataSource.Context.Licenses.Any(l => l.IsValid);
            }

            return (bool)isDataSourceLicensed;
        }

        public static bool IsUserlicensed(UserEntity entity, ProductLicense.ProductNames productName, ICollection<DataSourceLicense> licenseCache)
        {
            if (licenseCache == null || entity == null)
                return false;

            List<DataSourceLicense> licenses = (from t in entity.UserSecurity.GetSerials()
                                                select GetLicenseFunc(t, productName, licenseCache)
                                                    into l
                                                    where l != null && !l.IsExpired
                                                    select l).ToList();
            return licenses.Count > 0;

            static DataSourceLicense GetLicenseFunc(UserSerial s, ProductLicense.ProductNames productName, ICollection<DataSourceLicense> licenseCache)
            {
                try
                {
                    return GetLicense(s.Serial, productName, licenseCache);
                }
                catch (Exception)
                {
                    // ignored
                }

                return null;
            }
        }

        /// <summary>
        /// Forces IsDataSourceLicensed to recompute on its next call. It runs on every data source
        /// change.
        /// </summary>
        public static void Reset()
        {
            isDataSourceLicensed = null;
        }

        /// <summary>
        /// The licence list's form; the data source adds or updates the licence by its ID whatever
        /// the action.
        /// </summary>
        public static SaveDataRowResult SaveLicense(BaseConnectionDataSource dataSource, DataSourceLicense license, UpsertAction action)
        {
            // The action argument is ignored, and both overloads behave the same.
            return SaveLicense(dataSource, license);
        }

        public static SaveDataRowResult SaveLicense(BaseConnectionDataSource dataSource, DataSourceLicense license)
        {
            // An error shows a message to the user, while new and updated saves are logged
            // separately. Any other result is returned with no message or log.
            SaveDataRowResult res = dataSource.AddOrUpdateLicense(license);
            switch (res)
            {
                case SaveDataRowResult.Error:
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveLicense);
                    break;
                case SaveDataRowResult.NewSaved:
                    LogManager.LogLicenseAdded(dataSource, license);
                    break;
                case SaveDataRowResult.SavedOrUpdated:
                    LogManager.LogLicenseEdited(dataSource, license);
                    break;
            }
            return res;
        }

        /// <summary>
        /// Returns the first cached licence with the same product and a serial equal under
        /// case-sensitive ordinal comparison. Returns null when the cache is null or nothing
        /// matches.
        /// </summary>
        private static DataSourceLicense GetLicense(string serial, ProductLicense.ProductNames productName, ICollection<DataSourceLicense> licenseCache)
        {
            if (licenseCache == null)
                return null;

            foreach (DataSourceLicense l in licenseCache)
            {
                if (l.ProductName == productName && string.CompareOrdinal(l.Serial, serial) == 0)
                    return l;
            }

            return null;
        }

        /// <summary>
        /// Handler attached in the static constructor. It only clears the cached licensed flag.
        /// </summary>
        private static void OnDataSourceChanged(object sender, EventArgs e)
        {
            Reset();
        }
    }
}
