/*
 * Provides the security layer for a web-backed connection data source. It reports which security
 * features are available and reads the logged-in user name from the offline engine or a JWT bearer
 * token. It forwards user, group, settings and security-provider operations to the parent data
 * source's web client. Nearly every member goes through DataSource, the Parent cast to
 * RDMOConnectionDataSource, and wraps each client call in HandleWebException. Offline state from
 * OfflineManager changes several answers, and the connection-overrides hash falls back to the base
 * implementation for good after its first failure.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using System.IdentityModel.Tokens.Jwt;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Managers;
using System.Xml.Serialization;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMOSecuritySubDataSource : SecuritySubDataSource
    {
        /// <summary>
        /// Backs DataSourceAllowSharing; because IsSupported returns it, this sub data source
        /// reports itself unsupported until something sets it to true.
        /// </summary>
        private bool _dataSourceAllowSharing;

        /// <summary>
        /// Starts true; GetConnectionOverridesHash clears it when the server call throws, so every
        /// later call on this instance skips the server and uses the base hash.
        /// </summary>
        private bool _isConnectionOverridesHashAllowed = true;

        public override string ConnectionProtocol
        {
            get
            {
                return ProtocolServicesResources.RDM_WEB;
                
            }
        }

        /// <summary>
        /// Offline, the offline engine's user name is used. Online, the bearer token is decoded and
        /// the first UniqueName claim is returned. A missing token or any null link in the chain
        /// gives an empty string, and First throws if the token has no such claim.
        /// </summary>
        public override string CurrentLoggedUserName
        {
            get
            {
                if (OfflineManager.IsOffline)
                {
                    return OfflineManager.CurrentOfflineEngine.OfflineUserName;
                }
                
                var token = DataSource?.Client?.DaldevelLoginCredentials?.BearerToken;
                if (string.IsNullOrEmpty(token))
                {
                    return string.Empty;
                }

                // ReadJwtToken only parses the token; it checks neither signature nor expiry, so
                // this is a read of the claims the client already holds.
                var jwt = new JwtSecurityTokenHandler().ReadJwtToken(token);
                return jwt.Claims.First(c => c.Type == ClaimTypes.UniqueName).Value;
            }
        }

        /// <summary>
        /// Excluded from XML serialization, so the value is not written or restored with the object
        /// by XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public bool DataSourceAllowSharing
        {
            get => _dataSourceAllowSharing;
            set => _dataSourceAllowSharing = value;
        }

        public override bool IsChangePasswordAllowed
        {
            get
            {
                if (OfflineManager.IsOffline)
                {
                    return false;
                }

                return true;
            }
        }

        public override bool IsConnectionUserOverrideSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsContentEncryptionSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsDatabaseAdministrator
        {
            get
            {
                // The null-conditional chain yields null when not logged in, and comparing to true
                // turns that into false; IsSystemAdministrator uses the same owner test.
                return DataSource?.LoginInfo?.UserInfo?.IsOwner == true;
            }
        }

        public override bool IsDisableUserSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsMaximumUserReached
        {
            get
            {
                // Asks the server each time the property is read; nothing is cached here.
                return DataSource.HandleWebException(() => DataSource.Client.IsMaximumUserReached().Data);
            }
        }

        public override bool IsOfflineTwoFactorSupported
        {
            get
            {
                return true;
            }
        }
        
        public override bool IsPrivateVaultSupported
        {
            get
            {
                // Online drive types need a loaded private vault data source. LocalFile needs to
                // be online, logged in and to have a non-empty vault file name. Undefined, None
                // and any other value give false.
                switch (Parent.PrivateVaultConnectionType)
                {
                    case PrivateVaultConnectionType.Undefined:
                        return false;
                    case PrivateVaultConnectionType.None:
                        return false;
                    case PrivateVaultConnectionType.OnlineDrive_Google:
                    case PrivateVaultConnectionType.OnlineDrive_DaldevelOnline:
                        return this.DataSource.PrivateVaultDataSource != null;
                    case PrivateVaultConnectionType.LocalFile:
                        if (!OfflineManager.IsOffline && this.DataSource.LoginInfo != null)
                        {
                            return !string.IsNullOrEmpty(DataSource.PrivateVaultFileName);
                        }

                        return false;
                    default:
                        return false;
                }
            }
        }

        public override bool IsSupported
        {
            get
            {
                return DataSourceAllowSharing;
            }
        }

        public override bool IsSystemAdministrator
        {
            get
            {
                return DataSource?.LoginInfo?.UserInfo?.IsOwner == true;
            }
        }

        public override bool IsUserEmailRequired
        {
            get
            {
                return false;
            }
        }

        public override bool IsUserTemplateSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsWindowsAuthenticationSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Null when Parent is not an RDMOConnectionDataSource; most members dereference it
        /// directly, so they require that parent type.
        /// </summary>
        protected RDMOConnectionDataSource DataSource
        {
            get
            {
                return Parent as RDMOConnectionDataSource;
            }
        }

        public RDMOSecuritySubDataSource()
        {
        }

        public override bool ChangeSecurityProvider(ISecurityProvider securityProvider, SecurityProviderConfigurationResult configurationResult)
        {
            var ds = DataSource;
            if (ds == null || configurationResult == null)
            {
                return false;
            }

            // Read before the try block, so an exception from GetConnections reaches the caller
            // instead of being shown as an error message.
            var connections = ds.GetConnections();

            try
            {
                var settings = ds.GetDataSourceSettings();
                if (settings == null)
                {
                    settings = new DataSourceSettings();
                }

                // The provider is initialized before anything is changed; if it fails, no settings
                // are touched and nothing is sent to the server.
                bool ok = securityProvider.Initialize(Parent, configurationResult);
                if (!ok)
                {
                    return false;
                }
                
                settings.SecurityProviderName = securityProvider.Name;
                settings.SecurityProviderSettings = configurationResult.Configuration;

                // The connections are converted with the newly initialized provider, which is why
                // Initialize has to succeed first.
                var rdmconnections = RDMOConnectionDataSource.ToConnectionInfos(Parent, connections, securityProvider);
                
                // Connections and settings go to the server in one call; a null client gives a
                // null result, which the next line turns into false.
                var saveRes = ds.HandleWebException(() => ds.Client?.ChangeSecurityProvider(rdmconnections, RDMOConnectionDataSource.ToRDMODataSourceSettings(settings)));
                return saveRes?.Result == SaveResult.Successful;
            }
            catch (Exception e)
            {
                // Any failure after the connections are read is shown to the user and reported as
                // false rather than rethrown.
                UIService.ShowErrorMessage(e.ToString());
                return false;
            }
        }

        public override bool DeleteGroupInfo(Guid groupInfoId)
        {
            // True only when the server reports Successful; the group is identified by id alone.
            return DataSource.HandleWebException(() => DataSource.Client.DeleteGroupInfo(groupInfoId).Result == SaveResult.Successful);
        }

        public override bool DeleteUser(UserEntity user)
        {
            // The server record is addressed by the entity's UserSecurity.ID.
            return DataSource.HandleWebException(() => DataSource.Client.DeleteUserInfo(user.UserSecurity.ID).Result == SaveResult.Successful);
        }

        public override string GetConnectionOverridesHash()
        {
            if (!_isConnectionOverridesHashAllowed)
            {
                return base.GetConnectionOverridesHash();
            }

            try
            {
                // Any exception here, including a failed cast of the result to string, switches
                // this instance to the base hash permanently.
                return (string)DataSource.HandleWebException(() => DataSource.Client.GetConnectionOverridesHash());
            }
            catch
            {
                _isConnectionOverridesHashAllowed = false;
                return base.GetConnectionOverridesHash();
            }
        }

        public override GroupInfoEntity[] GetGroupInfos(Guid userInfoId)
        {
            // A null response from the client yields null rather than an empty array; the same
            // holds for the other list getters.
            return DataSource.HandleWebException(() => DataSource.Client.GetGroupInfosByUserInfoId(userInfoId)?.Data);
        }

        public override GroupInfoEntity[] GetGroupInfos()
        {
            return DataSource.HandleWebException(() => DataSource.Client.GetGroupInfos()?.Data);
        }

        public override string GetPrivateConnections()
        {
            // Only an online-drive private data source can supply XML; any other type, or none,
            // gives an empty string.
            var privateData = Managers.PrivateConnectionManager.GetPrivateDataSource(DataSource);

            if (privateData is DaldevelOnlineDriveConnectionDataSource devDs)
            {
                return devDs.GetXmlConnections();
            }
            
            return string.Empty;
        }

        public override UserEntity GetUser()
        {
            // When not logged in but a client exists, a login is attempted first. Success is
            // judged by whether LoginInfo got set, not by the discarded result.
            if (DataSource.LoginInfo == null)
            {
                if (DataSource.Client == null)
                {
                    return null;
                }

                var loginResult = DataSource.DoLogin(false);
            }

            if (DataSource.LoginInfo == null)
            {
                return null;
            }

            var inf = DataSource.LoginInfo.UserInfo;

            // Built from the cached login user info, so no server call is made once logged in;
            // fields not copied keep their defaults from UserEntity.Create.
            UserEntity result = UserEntity.Create();
            result.UserSecurity.ID = inf.ID;
            result.UserSecurity.Name = inf.Name;
            result.UserAccount.FullName = inf.FullName;

            result.UserSecurity.CanAdd = inf.CanAdd;
            result.UserSecurity.CanDelete = inf.CanDelete;
            result.UserSecurity.CanEdit = inf.CanEdit;
            result.UserSecurity.IsAdministrator = inf.IsAdministrator;
            result.UserSecurity.CustomSecurity = inf.CustomSecurity;
            result.UserSecurity.IsEnabled = inf.IsEnabled;
            result.UserAccount.IsOwner = inf.IsOwner;
            result.UserAccount.ConnectionOverrides = inf.ConnectionOverrides;
            result.UserSecurity.HasAccessRDM = inf.HasAccessRDM;
            result.UserSecurity.HasAccessWeb = inf.HasAccessWeb;
            result.UserSecurity.HasAccessWebLogin = inf.HasAccessWebLogin;
            result.UserSecurity.HasAccessLauncher = inf.HasAccessLauncher;

            return result;
        }

        public override UserEntity GetUser(Guid userId)
        {
            return DataSource.HandleWebException(() => DataSource.Client.GetUser(userId)?.Data);
        }
        
        public override bool ValidateOfflinePassword(SecurityInfo securityInfo)
        {
            // Only the ShowPassword mode prompts; every other mode accepts without checking, even
            // when securityInfo is null.
            if (DataSource.Engine.DataSourceSettings.PromptForOfflinePassword != PromptForOfflinePassword.ShowPassword)
            {
                return true;
            }

            if (securityInfo == null)
            {
                return false;
            }

            // Gives the user three attempts; cancelling any prompt returns false immediately, and
            // three mismatches also return false.
            for (int i = 0; i < 3; i++)
            {
                var loginResult = UIService.ShowRDMOLogin(securityInfo.OfflineUser, string.Empty, RDMOLoginMode.ValidateOfflinePassword, false);
                if (loginResult.Canceled)
                {
                    return false;
                }

                // The typed password is hashed with the same manager call and compared as a string
                // with the stored offline hash.
                string offlinePasswordHash = Managers.EncryptionManager.CreateHash(loginResult.Password);

                if (securityInfo.OfflineHash == offlinePasswordHash)
                {
                    return true;
                }
            }

            return false;
        }

        public override Guid[] GetUserGroupInfos(Guid userInfoID)
        {
            return DataSource.HandleWebException(() => DataSource.Client.GetUserGroupInfos(userInfoID)?.Data);
        }

        public override UserEntity[] GetUsers()
        {
            return DataSource.HandleWebException(() => DataSource.Client.GetUsers()?.Data);
        }

        public override void ResetUserCache()
        {
            // Clearing both makes the next GetUser call perform a fresh login.
            DataSource.LoginInfo = null;
            DataSource.IsLogged = false;
        }

        public override SaveDataRowResult SaveGroupInfo(GroupInfoEntity groupInfo)
        {
            // Edited versus Created is decided from the local group lookup before saving, not from
            // the server's answer.
            var bIsEdition = Managers.GroupInfoManager.GroupInfoExists(groupInfo);
        
            if (DataSource.HandleWebException(() => DataSource.Client.SaveGroupInfo(groupInfo.Name, RDMOBusinessHelper.ToRDMGroupInfo(groupInfo))).Result == SaveResult.Successful)
            {
                return bIsEdition ? SaveDataRowResult.Edited : SaveDataRowResult.Created;
            }

            return SaveDataRowResult.Failed;
        }

        public override SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SaveUserInfoCustomData customData, Guid[] userGroupInfos, SaveUserElement saveElement)
        {
            if (userGroupInfos == null)
            {
                // A null list becomes empty, so the user's Groups is cleared rather than left as
                // it was.
                userGroupInfos = new Guid[0];
            }

            // Each group id is stored as its default string form, for example one Guid gives one
            // hyphenated 36-character entry.
            user.Groups = userGroupInfos.Select(g => g.ToString()).ToArray();

            var result = DataSource.HandleWebException(() => DataSource.Client.SaveUser(user));
            if (result.Result == SaveResult.Successful)
            {
                // Edited versus Created comes from the caller's editMode flag, not from the
                // server.
                return editMode ? SaveDataRowResult.Edited : SaveDataRowResult.Created;
            }

            // The failed result is cast to string and appended to the message shown to the user.
            UIService.ShowErrorMessage(
                MsgResources.UnableToSaveTheUser + (string)result);
            return SaveDataRowResult.Failed;
        }

        public override void SaveUserSettings()
        {
            // Sends the current user settings value held by the security manager's custom
            // security.
            DataSource.HandleWebException(() => DataSource.Client.SaveUserSettings(Managers.SecurityManager.CustomSecurity.UserSettingsValue));
        }

        public override void SetCachedUserOverrides(string value)
        {
            // When not logged in this does nothing; otherwise only the cached login copy changes
            // and no server call is made.
            if (DataSource?.LoginInfo?.UserInfo == null)
            {
                return;
            }

            DataSource.LoginInfo.UserInfo.ConnectionOverrides = value;
        }

        public override ServerUserType[] SupportedServerUserTypes()
        {
            // Only classic server users are offered by this data source.
            return new ServerUserType[] { ServerUserType.Classic };
        }

        public override bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            // An empty name fails silently; a non-empty name that isn't a valid email shows an
            // error before failing.
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }

            if (!ValidationHelper.IsValidEmail(userName))
            {
                UIService.ShowErrorMessage(
                    MsgResources.TheUserNameMustBeAValidEmail);
                return false;
            }

            return true;
        }
    }
}
