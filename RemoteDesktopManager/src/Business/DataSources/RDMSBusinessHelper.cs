/*
 * Converts server API models into the business entities the data source layer works with. A
 * connection is brought to a resolved state through the data source, encrypted by the supplied
 * security provider and wrapped with its identity and grouping fields; arrays go through the same
 * single-connection path. Data source settings and the public and private web instance
 * descriptions are flattened into single entities, with null input giving a default object instead
 * of null.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public static class RDMSBusinessHelper
    {
        /// <summary>
        /// Returns null for a null connection. For any other connection the security provider is
        /// always dereferenced, so it must be non-null.
        /// </summary>
        public static ConnectionInfoEntity ToConnectionInfoEntity(BaseConnectionDataSource dataSource, Connection connection, ISecurityProvider securityProvider)
        {
            if (connection == null)
            {
                return null;
            }

            // If either the password flag or the sensitive flag is unset, both resolve calls run,
            // even the one whose flag is already set. A fully resolved connection goes straight to
            // encryption.
            if (!connection.PasswordResolved || !connection.SensitiveResolved)
            {
                // Only on a development computer, the connection is serialized to text and a
                // silent error is logged when that text contains the marker string. This check
                // runs before resolution and does not change the connection.
                if (SystemManager.IsDevelopmentComputer)
                {
                    if (SerializationManager.SaveObjectToString(connection).Contains("[#XX#]"))
                    {
                        LogManager.LogSilentError("Sensitives restored", true);
                    }
                }

                dataSource.ResolvePasswords(connection);
                dataSource.ResolveSensitives(connection);
            }

            // Encryption comes after the resolve step, so the provider receives the connection in
            // its resolved state.
            var encryptedData = securityProvider.Encrypt(dataSource, connection);

            // MetaData uses a nested initializer, which sets Name and Group on the instance the
            // entity already holds instead of creating a new one. A null OriginalId becomes
            // Guid.Empty.
            return new ConnectionInfoEntity
            {
                ID = connection.ID,
                ConnectionType = connection.ConnectionType,
                Data = encryptedData,
                IsPrivate = connection.IsPrivate,
                MetaData = { Name = connection.Name, Group = connection.Group },
                OriginalId = connection.OriginalId ?? Guid.Empty,
                GroupMain = connection.GroupMain,
                RepositoryID = connection.RepositoryID.ToGuid(),
                ParentID = connection.ParentID,
            };
        }

        /// <summary>
        /// One data source and provider are shared across all elements. A null element yields a
        /// null slot at the same index, so the output length always equals the input length.
        /// </summary>
        public static ConnectionInfoEntity[] ToConnectionInfos(BaseConnectionDataSource dataSource, Connection[] connections, ISecurityProvider securityProvider)
        {
            return connections.Select(c => ToConnectionInfoEntity(dataSource, c, securityProvider)).ToArray();
        }

        /// <summary>
        /// A null argument yields a default entity with no Settings string. Otherwise the three
        /// offline-mode fields are copied as typed values, and the whole settings object is also
        /// serialized into Settings, so those values appear in both places.
        /// </summary>
        public static DataSourceSettingsEntity ToDataSourceSettingsEntity(DataSourceSettings dataSourceSettings)
        {
            var entity = new DataSourceSettingsEntity();
            if (dataSourceSettings == null)
            {
                return entity;
            }

            entity.AllowOfflineMode = dataSourceSettings.AllowOfflineMode;
            entity.OfflineModeExpiration = dataSourceSettings.OfflineModeExpiration;
            entity.OfflineModeExpirationNotification = dataSourceSettings.OfflineModeExpirationNotification;
            entity.Settings = SerializationManager.SaveObjectToString(dataSourceSettings);

            return entity;
        }

        /// <summary>
        /// Either argument may be null, and only the properties of a non-null side are copied, so
        /// two nulls give a default WebServerInfo. The two blocks assign different properties, so
        /// their order does not change the result.
        /// </summary>
        public static WebServerInfo ToWebServerInfo(this PublicWebInstanceInfo publicWebInstanceInfo, PrivateWebInstanceInfo privateWebInstanceInfo)
        {
            var entity = new WebServerInfo();
            if (publicWebInstanceInfo != null)
            {
                entity.AllowBrowserExtension = publicWebInstanceInfo.AllowBrowserExtension;
                entity.AuthenticationsDetails = publicWebInstanceInfo.AuthenticationsDetails;
                entity.AvailableAlternateTwoFactorTypes = publicWebInstanceInfo.AvailableAlternateTwoFactorTypes;
                entity.EnableEmergencyLogin = publicWebInstanceInfo.EnableEmergencyLogin;
                entity.ExpirationDate = publicWebInstanceInfo.ExpirationDate;
                entity.PublicKey = publicWebInstanceInfo.PublicKey;
                entity.ServerLogoLarge = publicWebInstanceInfo.ServerLogoLarge;
                entity.SupportsDwlApiV2 = publicWebInstanceInfo.SupportsDwlApiV2;
                entity.SupportsPartialSensitives = publicWebInstanceInfo.SupportsPartialSensitives;
                entity.SupportsSealedEntries = publicWebInstanceInfo.SupportsSealedEntries;
                entity.Version = publicWebInstanceInfo.Version;
                entity.WindowsAuthenticationEnabled = publicWebInstanceInfo.WindowsAuthenticationEnabled;
            }

            if (privateWebInstanceInfo != null)
            {
                entity.AddEntryMode = privateWebInstanceInfo.AddEntryMode;
                entity.AzureADAuthenticationTrustedGroup = privateWebInstanceInfo.AzureADAuthenticationTrustedGroup;
                entity.BrowserExtensionCapabilities = privateWebInstanceInfo.BrowserExtensionCapabilities;
                entity.DefaultPasswordTemplate = privateWebInstanceInfo.DefaultPasswordTemplate;
                entity.DaldevelGatewayEnabled = privateWebInstanceInfo.DaldevelGatewayEnabled;
                entity.EnableDaldevelSend = privateWebInstanceInfo.EnableDaldevelSend;
                entity.EnableGravatar = privateWebInstanceInfo.EnableGravatar;
                entity.EnableInternetAccess = privateWebInstanceInfo.EnableInternetAccess;
                entity.EnablePwned = privateWebInstanceInfo.EnablePwned;
                entity.Exception = privateWebInstanceInfo.Exception;
                entity.Failed = privateWebInstanceInfo.Failed;
                entity.HasLicense = privateWebInstanceInfo.HasLicense;
                entity.InactivityTime = privateWebInstanceInfo.InactivityTime;
                entity.IsExpired = privateWebInstanceInfo.IsExpired;
                entity.IsLimitedMode = privateWebInstanceInfo.IsLimitedMode;
                entity.Is2FATwilioActivated = privateWebInstanceInfo.Is2FATwilioActivated;
                entity.LauncherConnectionMode = privateWebInstanceInfo.LauncherConnectionMode;
                entity.MaxUploadSizeByte = privateWebInstanceInfo.MaxUploadSizeByte;
                entity.PamEnabled = privateWebInstanceInfo.PamEnabled;
                entity.PasswordStrengthCalculator = privateWebInstanceInfo.PasswordStrengthCalculator;
                entity.SystemMessage = privateWebInstanceInfo.SystemMessage;
                entity.TwoFactorDefault = privateWebInstanceInfo.TwoFactorDefault;
                entity.TwoFactorUsageType = privateWebInstanceInfo.TwoFactorUsageType;
                entity.ServerLogoSmall = privateWebInstanceInfo.ServerLogoSmall;
                entity.PamUsagePoliciesEnabled = privateWebInstanceInfo.PamUsagePoliciesEnabled;
                entity.PamUsageAvailableApplications = privateWebInstanceInfo.PamUsageAvailableApplications;
                entity.PamUsageAvailableTypes = privateWebInstanceInfo.PamUsageAvailableTypes;
            }

            return entity;
        }
    }
}
