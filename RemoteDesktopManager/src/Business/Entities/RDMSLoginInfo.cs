using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>The outcome of signing in to the server, as the data source keeps it: the session, the user and what the user may reach.</summary>
    public class RDMSLoginInfo
    {
        public RDMSLoginInfo()
        {
        }

        public RDMSLoginInfo(ServerLoginResult result)
        {
            Result = result;
        }

        public RDMSLoginInfo(string sessionKey, UserEntity user, WebServerInfo serverInfo, int databaseVersion)
        {
            SessionKey = sessionKey;
            User = user;
            ServerInfo = serverInfo;
            DatabaseVersion = databaseVersion;
        }

        public LoginAccessEntity Access { get; set; }

        public int DatabaseVersion { get; set; }

        public string DebugInfo { get; set; }

        public string ErrorMessage { get; set; }

        public Guid NeedToChangePasswordID { get; set; }

        public string[] ProfilerLogs { get; set; }

        public ServerLoginResult Result { get; set; }

        public WebServerInfo ServerInfo { get; set; }

        public string SessionKey { get; set; }

        public TwoFactorEntity TwoFactorEntity { get; set; }

        public UserEntity User { get; set; }
    }
}
