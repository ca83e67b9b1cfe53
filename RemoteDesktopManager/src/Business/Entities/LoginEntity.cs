/*
 * Holds the outcome of a server login and the session data that goes with it. The plain
 * constructor leaves every property for the caller; the version-and-result one reports an outcome
 * without a session; both session constructors record ServerLoginResult.Success and copy
 * expiration and versions from the server info when it is present, the longer one adding
 * two-factor, repository, access, password-change and licence data. DebugInfo, Message,
 * ProfilerLogs and ServerSerial are set by no constructor, only through their setters.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;


namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LoginEntity
    {
        #region Constructor

        /// <summary>
        /// Leaves all properties at their defaults, for callers or serializers that assign them one
        /// by one.
        /// </summary>
        public LoginEntity()
        {
        }

        /// <summary>
        /// Used when only the outcome and versions are known; SessionKey, UserEntity and TokenId
        /// stay unset.
        /// </summary>
        public LoginEntity(string serverVersion, int databaseVersion, ServerLoginResult result)
        {
            this.ServerVersion = serverVersion;
            this.DatabaseVersion = databaseVersion;
            this.Result = result;
        }

        public LoginEntity(string sessionKey, UserEntity userEntity, WebServerInfo serverInfo, Guid tokenId, string dbID)
        {
            this.SessionKey = sessionKey;
            this.UserEntity = userEntity;
            // With null server info, ServerExpiration and ServerVersion stay null and
            // DatabaseVersion stays 0, while ServerInfo below is still assigned and so is null
            // too.
            if (serverInfo != null)
            {
                this.ServerExpiration = serverInfo.ExpirationDate;
                this.ServerVersion = serverInfo.Version;
                this.DatabaseVersion = serverInfo.DatabaseVersion;
            }
            TokenId = tokenId;
            ServerInfo = serverInfo;
            Result = ServerLoginResult.Success;
            DbID = dbID;
        }

        /// <summary>
        /// Repeats the shorter session constructor's steps, then stores the extras; without
        /// repositoryId the selected repository stays null and the licence type falls back to
        /// ConnectionManagement.
        /// </summary>
        public LoginEntity(string sessionKey, UserEntity userEntity, WebServerInfo serverInfo, Guid tokenId, string dbID,
            TwoFactorEntity twoFactorEntity, RepositoryEntity[] repositories, LoginAccessEntity access, Guid needToChangePasswordID
            , string repositoryId = null, UserLicenceTypeMode userLicenceType = UserLicenceTypeMode.ConnectionManagement)
        {
            this.SessionKey = sessionKey;
            this.UserEntity = userEntity;
            if (serverInfo != null)
            {
                this.ServerExpiration = serverInfo.ExpirationDate;
                this.ServerVersion = serverInfo.Version;
                this.DatabaseVersion = serverInfo.DatabaseVersion;
            }
            TokenId = tokenId;
            ServerInfo = serverInfo;
            Result = ServerLoginResult.Success;
            DbID = dbID;
            this.TwoFactorEntity = twoFactorEntity;
            this.Repositories = repositories;
            this.SelectedRepositoryId = repositoryId;
            this.Access = access;
            this.NeedToChangePasswordID = needToChangePasswordID;
            this.UserLicenceType = userLicenceType;
        }
        #endregion

        #region Properties

        public LoginAccessEntity Access { get; set; }
        public int DatabaseVersion { get; set; }
        public string DbID { get; set; }
        public string DebugInfo { get; set; }
        public string Message { get; set; }
        public Guid NeedToChangePasswordID { get; set; }
        public string[] ProfilerLogs { get; set; }
        public RepositoryEntity[] Repositories { get; set; }
        public ServerLoginResult Result { get; set; }
        public string SelectedRepositoryId { get; set; }
        public DateTime? ServerExpiration { get; set; }
        public WebServerInfo ServerInfo { get; set; }
        public string ServerSerial { get; set; }
        public string ServerVersion { get; set; }
        public string SessionKey { get; set; }
        public Guid TokenId { get; set; }
        public TwoFactorEntity TwoFactorEntity { get; set; }
        public UserEntity UserEntity { get; set; }
        public UserLicenceTypeMode UserLicenceType { get; set; }
        #endregion
    }
}
