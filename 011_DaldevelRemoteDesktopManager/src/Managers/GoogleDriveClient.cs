using System;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Drive.v3;
using Google.Apis.Services;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A Google Drive account reached with an OAuth refresh token. A restricted client only sees the
    /// files this application created.
    /// </summary>
    public class GoogleDriveClient : IDisposable
    {
        private readonly DriveService service;

        public GoogleDriveClient(string refreshToken, string clientId, string clientSecret, bool restricted)
        {
            var flow = new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets { ClientId = clientId, ClientSecret = clientSecret },
                Scopes = new[] { restricted ? DriveService.Scope.DriveFile : DriveService.Scope.Drive },
            });
            var credential = new UserCredential(flow, "user", new TokenResponse { RefreshToken = refreshToken });
            service = new DriveService(new BaseClientService.Initializer { HttpClientInitializer = credential, ApplicationName = ApplicationManager.ApplicationName });
        }

        /// <summary>
        /// Whether the account answers with the token: its user record can be read.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    var request = service.About.Get();
                    request.Fields = "user";
                    return request.Execute()?.User != null;
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                    return false;
                }
            }
        }

        public void Dispose() => service.Dispose();
    }
}
