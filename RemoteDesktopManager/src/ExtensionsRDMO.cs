/*
 * Maps business-layer entities and enums onto the RDMO-prefixed types, and maps one array of RDMO
 * connections back into entities. Most methods return null for a null source and copy members one
 * by one. Connection info is built in several steps: its metadata goes through the private
 * metadata mapper and its metadata string goes through the private escaping method. Data-source
 * settings are deserialized from their stored string, mapped, and then given the raw string back.
 * Save results are converted in two ways: one method casts by numeric value and the other chooses
 * each case by name.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    public static class ExtensionsRDMO
    {
        /// <summary>
        /// A null array gives null through the null-conditional operator rather than an empty
        /// array. Otherwise each element is converted by ToConnectionInfoEntity, in the same order.
        /// </summary>
        public static ConnectionInfoEntity[] ToEntities(this RDMOConnectionInfo[] source)
        {
            return source?.Select(c => c.ToConnectionInfoEntity()).ToArray();
        }

        /// <summary>
        /// A plain enum cast keeps the underlying integer, so the result is the
        /// RDMODeleteResult-style member with the same number, not the same name.
        /// ToRDMODeleteResult below maps by name instead.
        /// </summary>
        public static RDMOSaveResult ToRDMO(this SaveResult source)
        {
            return ((RDMOSaveResult)source);
        }

        public static RDMOConnectionInfos ToRDMO(this ConnectionInfosEntity source)
        {
            // A null source returns null, so callers of the RDMO form must handle null too.
            if (source == null) return null;

            var info = new RDMOConnectionInfos() { Connections = source.Connections, Version = source.Version };
            // A missing repository is sent as the text form of Guid.Empty, so RepositoryID is
            // never null once a source exists.
            info.RepositoryID = source.Repository == null ? Guid.Empty.ToString() : source.Repository.ID.ToString();
            
            return info;
        }

        public static RDMOUserInfo ToRDMO(this UserInfoEntity source)
        {
            // A null entity gives null; otherwise every listed member is assigned directly from
            // the entity of the same name.
            if (source == null) return null;

            return new RDMOUserInfo
            {
                ID = source.ID,
                CanAdd = source.CanAdd,
                CanDelete = source.CanDelete,
                CanEdit = source.CanEdit,
                ConnectionOverrides = source.ConnectionOverrides,
                CustomSecurity = source.CustomSecurity,
                CustomSecurityValue = source.CustomSecurityValue,
                Email = source.Email,
                FullName = source.FullName,
                GroupInfos = source.GroupInfos,
                IsAdministrator = source.IsAdministrator,
                IsChangePasswordAllowed = source.IsChangePasswordAllowed,
                IsEnabled = source.IsEnabled,
                IsGroupLoaded = source.IsGroupLoaded,
                IsOwner = source.IsOwner,
                Name = source.Name,
                RoleGroupInfos = source.RoleGroupInfos,
                Roles = source.Roles,
                UserType = source.UserType,
                HasAccessRDM = source.HasAccessRDM,
                HasAccessPVM = source.HasAccessPVM,
                HasAccessWeb = source.HasAccessWeb,
                HasAccessWebLogin = source.HasAccessWebLogin,
                HasAccessLauncher = source.HasAccessLauncher,
            };
            
        }

        public static RDMOConnectionInfo ToRDMO(this ConnectionInfoEntity source)
        {
            // A null entity returns null before any member is read. The array mapper ToRDMOs
            // relies on this to put null entries where its input has nulls.
            if (source == null) return null;

            RDMOConnectionInfo dest = new RDMOConnectionInfo();
            dest.ID = source.ID;
            dest.AttachmentCount = source.AttachmentCount;
            dest.AttachmentPrivateCount = source.AttachmentPrivateCount;
            dest.ConnectionType = source.ConnectionType;
            dest.Data = source.Data;
            dest.IntelligentCacheAction = source.IntelligentCacheAction;
            // The null-conditional operator skips the private metadata mapper when MetaData is
            // null, and that mapper also returns null for null input. Either way, a missing
            // metadata object stays null.
            dest.MetaData = (source.MetaData)?.ToRDMO();
            // This resolves to the private string overload because the argument is a string. It
            // escapes backslashes and double quotes, and turns a null or empty string into
            // string.Empty.
            dest.MetaDataString = ToRDMO(source.MetaDataString);
            dest.SecurityGroup = source.SecurityGroup;
            dest.TodoOpenCount = source.TodoOpenCount;
            dest.HandbookCount = source.HandbookCount;
            dest.Version = source.Version;

            return dest;
        }

        /// <summary>
        /// A null entity returns null. Otherwise its Settings string is deserialized into a
        /// DataSourceSettings, which the overload below maps member by member.
        /// </summary>
        public static RDMODataSourceSettings ToRDMO(this DataSourceSettingsEntity source)
        {
            if (source == null) return null;

            var settings = SerializationManager.LoadObjectFromString<DataSourceSettings>(source.Settings, false).ToRDMO();
            // The mapped object carries only the deserialized members, so the original serialized
            // string is copied back onto Settings. The result then holds both the parsed values
            // and the raw text.
            settings.Settings = source.Settings;
            return settings;
        }

        public static RDMODataSourceSettings ToRDMO(this DataSourceSettings source)
        {
            // Null gives null; every other member is assigned straight across from the member
            // named after it, without conversion.
            if (source == null) return null;

            return new RDMODataSourceSettings()
            {
                AllowAttachments = source.AllowAttachments,
                AllowAccessAndroidPVM = source.AllowAccessAndroidPVM,
                AllowAccessWindowsRDM = source.AllowAccessWindowsRDM,
                AllowAccessWindowsPVM = source.AllowAccessWindowsPVM,
                AllowAccessAndroidRDM = source.AllowAccessAndroidRDM,
                AllowAccessIOSPVM = source.AllowAccessIOSPVM,
                AllowAccessIOSRDM = source.AllowAccessIOSRDM,
                AllowAccessMacPVM = source.AllowAccessMacPVM,
                AllowAccessMacRDM = source.AllowAccessMacRDM,
                AllowDatabaseCleanUp = source.AllowDatabaseCleanUp,
                AllowClipboardPassword = source.AllowClipboardPassword,
                AllowConnectionLogs = source.AllowConnectionLogs,
                AllowConnectionStates = source.AllowConnectionStates,
                AllowLocalSpecificSettings = source.AllowLocalSpecificSettings,
                AllowLogCommentsEditing = source.AllowLogCommentsEditing,
                AllowOfflineCaching = source.AllowOfflineCaching,
                AllowOfflineEdit = source.AllowOfflineEdit,
                AllowOfflineMode = source.AllowOfflineMode,
                AllowRevealPassword = source.AllowRevealPassword,
                AllowSendKeyPassword = source.AllowSendKeyPassword,
                AllowUserSpecificSettings = source.AllowUserSpecificSettings,
                AutoLockOnIdle = source.AutoLockOnIdle,
                AutoLockOnMinimize = source.AutoLockOnMinimize,
                AutoLockTimeOut = source.AutoLockTimeOut,
                CheckMinimalVersion = source.CheckMinimalVersion,
                ConnectionUnsafePassword = source.ConnectionUnsafePassword,
                DBID = source.DBID,
                DisableAutoUpdate = source.DisableAutoUpdate,
                DisableDataSourcePassword = source.DisableDataSourcePassword,
                DisableDragAndDrop = source.DisableDragAndDrop,
                DisableLocalPassword = source.DisableLocalPassword,
                DisablePrivateVault = source.DisablePrivateVault,
                DisablePasswordVariable = source.DisablePasswordVariable,
                DisableSharedFavorites = source.DisableSharedFavorites,
                DisableSharedPassword = source.DisableSharedPassword,
                DisableToolPassword = source.DisableToolPassword,
                DisableUserSpecificSettingsPassword = source.DisableUserSpecificSettingsPassword,
                DisableStackTrace = source.DisableStackTrace,
                DisableQuickConnect = source.DisableQuickConnect,
                DisableRdmAgentAndJump = source.DisableRdmAgentAndJump,
                IncludePrivateVaultLogs = source.IncludePrivateVaultLogs,
                ExcludedTypes = source.ExcludedTypes,
                ForceApplicationPasswordWindows = source.ForceApplicationPasswordWindows,
                HideRegistration = source.HideRegistration,
                OfflineModeExpiration = source.OfflineModeExpiration,
                PasswordClipboard = source.PasswordClipboard,
                PasswordHistory = source.PasswordHistory,
                PromptForOfflinePassword = source.PromptForOfflinePassword,
                PVMInstallerPath = source.PVMInstallerPath,
                PVMMinimalVersion = source.PVMMinimalVersion,
                RDMInstallerPath = source.RDMInstallerPath,
                RDMMinimalVersion = source.RDMMinimalVersion,
                SecurityProviderName = source.SecurityProviderName,
                SecurityProviderSettings = source.SecurityProviderSettings,
                Serial = source.Serial,
                SystemMessage = source.SystemMessage,

                CheckMinimalVersionMac = source.CheckMinimalVersionMac,
                RDMMinimalVersionMac = source.RDMMinimalVersionMac,
                PVMMinimalVersionMac = source.PVMMinimalVersionMac,
                MinimalVersionMessage = source.MinimalVersionMessage,
                MinimalMacVersionMessage = source.MinimalMacVersionMessage,

                CheckMaximalVersion = source.CheckMaximalVersion,
                CheckMaximalVersionMac = source.CheckMaximalVersionMac,
                RDMMaximalVersion = source.RDMMaximalVersion,
                RDMMaximalVersionMac = source.RDMMaximalVersionMac,
                PVMMaximalVersion = source.PVMMaximalVersion,
                PVMMaximalVesionMac = source.PVMMaximalVersionMac,
                MaximalMacVersionMessage = source.MaximalMacVersionMessage,
                MaximalVersionMessage = source.MaximalVersionMessage,

                DisableAutoUpdateMac = source.DisableAutoUpdateMac,
                RDMInstallerPathMac = source.RDMInstallerPathMac,
                PVMInstallerPathMac = source.PVMInstallerPathMac,

                EnableSynchronizationByNonAdministrators = source.EnableSynchronizationByNonAdministrators,
                EnableConnectionAfterExpiration = source.EnableConnectionAfterExpiration,
                TimeBasedUsageDays = source.TimeBasedUsageDays,
                TimeBasedUsageHours = source.TimeBasedUsageHours,
                TimeBasedUsageStartTime = source.TimeBasedUsageStartTime,
                TimeBasedUsageEndTime = source.TimeBasedUsageEndTime,
                AllowCredentialRepositoryInPrivateVault = source.AllowCredentialRepositoryInPrivateVault,
                ResolveCredentialsInOverview = source.ResolveCredentialsInOverview,
                DefaultTags = source.DefaultTags
            };
        }

        /// <summary>
        /// Every case is written out rather than cast, so names line up even where the two enums
        /// differ. Error, Success, AccessDenied, InvalidData and NotFound keep their meaning. For
        /// example, SaveResult.NotFound becomes RDMODeleteResult.NotFound.
        /// </summary>
        public static RDMODeleteResult ToRDMODeleteResult(this SaveResult source)
        {
            switch (source)
            {
                case SaveResult.Error:
                    return RDMODeleteResult.Error;
                case SaveResult.Success:
                    return RDMODeleteResult.Success;
                case SaveResult.AccessDenied:
                    return RDMODeleteResult.AccessDenied;
                case SaveResult.InvalidData:
                    return RDMODeleteResult.InvalidData;
                // AlreadyExists, MaximumReached, LicenseExpired and Unknown have no counterpart
                // here, so each of them collapses to Error.
                case SaveResult.AlreadyExists:
                    return RDMODeleteResult.Error;
                case SaveResult.MaximumReached:
                    return RDMODeleteResult.Error;
                case SaveResult.NotFound:
                    return RDMODeleteResult.NotFound;
                case SaveResult.LicenseExpired:
                    return RDMODeleteResult.Error;
                case SaveResult.Unknown:
                    return RDMODeleteResult.Error;
            }

            // Any value not listed above reaches this line and is reported as Error. That includes
            // a number with no named SaveResult member.
            return RDMODeleteResult.Error;
        }

        /// <summary>
        /// The method group resolves to the ConnectionInfoEntity overload from the element type. A
        /// null array gives null, and a null element gives a null entry because that overload
        /// returns null.
        /// </summary>
        public static RDMOConnectionInfo[] ToRDMOs(this ConnectionInfoEntity[] source)
        {
            return source?.Select(ToRDMO).ToArray();
        }

        /// <summary>
        /// This is private and only reached from the connection-info mapper, which already guards
        /// null through the null-conditional operator. The null check here keeps the method correct
        /// on its own.
        /// </summary>
        private static RDMOConnectionMetaData ToRDMO(this ConnectionMetaDataEntity c)
        {
            if (c == null) return null;

            return new RDMOConnectionMetaData()
            {
                Name = c.Name,
                ConnectionMasterSubType = c.ConnectionMasterSubType,
                ConnectionSubType = c.ConnectionSubType,
                ConnectionType = c.ConnectionType,
                Description = c.Description,
                Group = c.Group,
                GroupMain = c.GroupMain,
                Image = c.Image,
                ImageName = c.ImageName,
                Url = c.Url,
                SharedTemplate = c.SharedTemplate,
                SortPriority = c.SortPriority,
                Host = c.Host,
                Security = c.Security.Clone(),
                BrowserExtensionMetaData = c.BrowserExtensionMetaData,
                DataSourcePermissions = c.DataSourcePermissions,
                Expiration = c.Expiration,
                Status = c.Status,
                StatusMessage = c.StatusMessage,
                Keywords = c.Keywords
            };
        }

        /// <summary>
        /// Escapes a string for embedding between double quotes. Null and empty input both return
        /// string.Empty, so the caller never stores null here.
        /// </summary>
        private static string ToRDMO(string value)
        {
            string escaped = string.Empty;
            if (string.IsNullOrEmpty(value))
            {
                return escaped;
            }

            // Backslashes must be doubled before quotes are escaped. In the reverse order, the
            // backslash added in front of each quote would be doubled again. For example, a"b\c
            // becomes a"b\\c after this line and a\"b\\c after the next.
            escaped = value.Replace(@"\", @"\\");
            escaped = escaped.Replace("\"", "\\\"");

            return escaped;
        }
    }
}
