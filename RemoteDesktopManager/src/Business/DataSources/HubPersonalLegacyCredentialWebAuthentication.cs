/*
 * Signs a user in by user name and server alone, without a data source, for credential entries. It
 * follows the base Login order: an already connected user, then settings, then the device key,
 * then interactive key-pair authentication. It differs in taking the staging flag from the host,
 * sending the public key through PublicKey, using the credential manager, and recording the
 * outcome in IsLogged.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalLegacyCredentialWebAuthentication : HubPersonalLegacyWebAuthentication
    {
        /// <summary>
        /// True after either successful path; set to false before every cancel exception.
        /// </summary>
        public bool IsLogged;
        private readonly string server;
        private readonly string username;

        public HubPersonalLegacyCredentialWebAuthentication(string username, string server) : base(null)
        {
            this.server = server;
            this.username = username;
        }

        public override void Login()
        {
            var forcePrompt = false;
            var existingUser =
                LucidAuthentication.LucidAuthentication.GetConnectedUserByUsername(username, server.Contains(".xyz"));

            if (existingUser != null)
            {
                // Set before fetching settings, so BearerToken already resolves to this user
                // during that request.
                AuthenticatedUserId = existingUser.UserId;

                forcePrompt = GetHubPersonalUserSettings(existingUser, server)?.ForcePrompt ?? false;
            }

            if (!forcePrompt &&
                DaldevelHubPersonalLegacyCredentialManager.ConnectFromDeviceKey(this, server, username))
            {
                IsLogged = true;
                return;
            }

            var param = new LucidAuthenticationParams();
            var keyPair = Cryptography.Managed.GenerateKeyPair();
            var publicKeyBase64Url = Cryptography.Utils.EncodeToBase64UrlString(keyPair.PublicKey);

            param.PublicKey = publicKeyBase64Url;
            param.PromptLogin = forcePrompt;
            param.DefaultUser = username;
            param.RequireKey = true;

            // Same ".xyz" host test as the user lookup above.
            param.UseStaging = server.Contains(".xyz");

            var user = LucidAuthentication.LucidAuthentication.Authenticate(param);

            if (user == null)
            {
                IsLogged = false;
                throw new UserCancelConnectionException();
            }

            AuthenticatedUserId = user.UserId;

            var res = DaldevelHubPersonalLegacyCredentialManager.Connect(this, server, username,
                user.PrivateKeyBase64Url, keyPair.PrivateKey);

            // Only the tuple's first item is checked; on failure the ID is cleared as well.
            if (!res.Item1)
            {
                IsLogged = false;
                AuthenticatedUserId = null;
                throw new UserCancelConnectionException();
            }

            IsLogged = true;
        }

        /// <summary>
        /// Nothing to disconnect; IsLogged is left unchanged.
        /// </summary>
        public override void Logoff()
        {
        }
    }
}
