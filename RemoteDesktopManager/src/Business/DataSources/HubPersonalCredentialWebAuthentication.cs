/*
 * Signs a user into a hub personal account in a browser, passes the resulting keys to the
 * credential manager to connect, and later renews the bearer token without a browser. Login reads
 * user settings to decide whether to force a login prompt, but only when a refresh token is
 * stored. It then sends a freshly generated public key with the sign-in request. IsLogged becomes
 * true only after both sign-in and connect succeed.
 */
using System.Collections.Generic;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalCredentialWebAuthentication : HubPersonalWebAuthentication {
        private readonly string server;
        private readonly string username;
        public bool IsLogged = false;

        public HubPersonalCredentialWebAuthentication(string username, string server) : base(null)
        {
            this.username = username;
            this.server = server;
        }

        /// <summary>
        /// Read from storage by username on every access, so it reflects tokens replaced by the
        /// silent refresh below.
        /// </summary>
        public override string RefreshToken => LucidManager.GetRefreshToken(username);

        public override void Login()
        {
            var hubPersonalWebAuthentication = new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContext());
            var forcePrompt = false;

            if (!string.IsNullOrEmpty(RefreshToken))
            {
                // Settings are fetched only when a refresh token exists; a null result counts as
                // no forced prompt.
                forcePrompt = GetHubPersonalUserSettings(hubPersonalWebAuthentication)?.ForcePrompt ?? false;
            }

            // The public half travels with the sign-in request, while the private half stays local
            // and is passed to Connect.
            var authKeyPair = Managed.GenerateKeyPair();
            var authPublicKeyBase64Url = Daldevel.Cryptography.Utils.EncodeToBase64UrlString(authKeyPair.PublicKey);
            var extraParameters = new Dictionary<string, string> { { "public_key", authPublicKeyBase64Url } };

            if (forcePrompt)
            {
                extraParameters.Add("prompt", "login");
            }
            
            var webAuthenticationUser = hubPersonalWebAuthentication.Authenticate(username, true, extraParameters);

            // A null user means the sign-in was not completed, and it is reported as a
            // cancellation.
            if (webAuthenticationUser is null)
            {
                IsLogged = false;
                throw new UserCancelConnectionException();
            }

            var authenticated = DaldevelHubPersonalCredentialManager.Connect(this, server, username,
                webAuthenticationUser.PrivateKeyBase64Url, authKeyPair.PrivateKey);

            if (authenticated.Item1)
            {
                AuthenticatedUserId = webAuthenticationUser.UserId;
            }
            else
            {
                IsLogged = false;
                throw new UserCancelConnectionException();
            }

            IsLogged = true;
        }

        public override void Logoff()
        {
        }

        public override void RefreshBearerTokenWithoutBrowserWindow()
        {
            var hubPersonalWebAuthentication =
                new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContextWindowless());

            var refreshToken = RefreshToken;

            var (nextRefreshToken, bearerToken) =
                hubPersonalWebAuthentication.RefreshTokenWithoutAuthenticationContext(refreshToken);

            // If either token is missing, the current bearer token and the stored refresh token
            // stay as they are.
            if (string.IsNullOrEmpty(bearerToken) || string.IsNullOrEmpty(nextRefreshToken)) return;

            BearerToken = bearerToken;
            LucidManager.RemoveRefreshToken(username);
            LucidManager.AddRefreshToken(username, nextRefreshToken);
            OptionManager.SaveOptions(false);
        }
    }
}
