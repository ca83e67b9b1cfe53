/*
 * Signs a Hub Personal data source in and keeps its bearer token and authenticated user id. Login
 * does nothing if the source is already logged in. Otherwise it tries the stored device key,
 * unless the server's user settings force a prompt. Failing that, it runs a browser authentication
 * that sends a newly generated public key, then connects with the returned key and the matching
 * private key. RefreshBearerTokenWithoutBrowserWindow replaces the stored refresh token and
 * BearerToken, which ReEncryptWithDeviceKey then sends.
 */
using Daldevel.Cryptography;
using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Managers;
using Hub.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalWebAuthentication
    {
        public string AuthenticatedUserId { get; set; } = null;
        public string BearerToken { get; set; } = null;

        /// <summary>
        /// Read from the token store by user name on every access rather than cached here.
        /// </summary>
        public virtual string RefreshToken { get => LucidManager.GetRefreshToken(this.dataSource.UserName); }

        private readonly HubPersonalConnectionDataSource dataSource;

        public HubPersonalWebAuthentication(HubPersonalConnectionDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        /// <summary>
        /// Fetches the account's Hub Personal settings from the issuer endpoint, blocking on the
        /// async HTTP calls. Any failure, including a non-success status turned into an exception
        /// below, is logged at debug level and returns null instead of throwing.
        /// </summary>
        public virtual HubPersonalUserSettings GetHubPersonalUserSettings(WebAuthentication.WebAuthentication webAuth)
        {
            LucidAuthentication.Endpoints endpoints = webAuth.GetEndpoints();
            using (HttpClient client = new HttpClient(new HubPersonalClientDelegate(this) { }))
            {
                try
                {
                    HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{endpoints.Issuer}/api/v1/account/hub-personal-settings");

                    HttpResponseMessage result = Task.Run(async () => await client.SendAsync(requestMessage)).ConfigureAwait(false).GetAwaiter().GetResult();

                    var resultString = result.Content.ReadAsStringAsync().Result;

                    if (result.IsSuccessStatusCode)
                    {
                        DefaultContractResolver contractResolver = new DefaultContractResolver
                        {
                            NamingStrategy = new CamelCaseNamingStrategy()
                        };

                        // Uses camel-case naming, so a JSON property such as forcePrompt maps to
                        // ForcePrompt.
                        return JsonConvert.DeserializeObject<HubPersonalUserSettings>(resultString, new JsonSerializerSettings
                        {
                            ContractResolver = contractResolver,
                            Formatting = Formatting.Indented,
                        });
                    }

                    throw new Exception($"Failed to add key to user: {resultString}");
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e, false, true);
                }
                return null;
            }
        }

        public virtual void Login()
        {
            if (this.dataSource.IsLogged)
                return;

            WebAuthentication.WebAuthentication webAuth = new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContext());

            // Settings are queried only when a refresh token exists. Without one, or when the
            // query returns null, forcePrompt stays false.
            bool forcePrompt = false;            
            if (!string.IsNullOrEmpty(this.RefreshToken))
            {
                HubPersonalUserSettings settings = GetHubPersonalUserSettings(webAuth);
                forcePrompt = settings?.ForcePrompt ?? false;
            }

            // A successful device-key connection skips the browser flow. The user id then comes
            // from a lookup by user name rather than from an authentication result.
            if (!forcePrompt && DaldevelHubPersonalLegacyDataSourceManager.ConnectFromDeviceKey(this.dataSource))
            {
                this.AuthenticatedUserId = webAuth.GetUserIDFromUsername(this.dataSource.UserName);
                return;
            }

            // A fresh key pair is made for each interactive login. Its public half is sent
            // base64url-encoded as public_key, and its private half goes to Connect together with
            // the user's returned private key.
            KeyPair pair = Daldevel.Cryptography.Managed.GenerateKeyPair();
            string publicKey = Daldevel.Cryptography.Utils.EncodeToBase64UrlString(pair.PublicKey);

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("public_key", publicKey);
            if (forcePrompt)
            {
                parameters.Add("prompt", "login");
            }

            var user = webAuth.Authenticate(this.dataSource.UserName, true, parameters);
            // A null user and a failed Connect both surface as UserCancelConnectionException.
            if (user == null)
            {
                throw new UserCancelConnectionException();
            }
            if (DaldevelHubPersonalLegacyDataSourceManager.Connect(this.dataSource, user.PrivateKeyBase64Url, pair.PrivateKey))
            {
                AuthenticatedUserId = user.UserId;
                return;
            }
            throw new UserCancelConnectionException();
        }

        public virtual void Logoff()
        {
            DaldevelHubPersonalLegacyDataSourceManager.Disconnect(this.dataSource.ID);
        }

        public virtual void ReEncryptWithDeviceKey(byte[] privateKey)
        {
            WebAuthentication.WebAuthentication webAuth = new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContext());
            webAuth.ReEncryptWithDeviceKey(privateKey, this.BearerToken);
        }

        public virtual void RefreshBearerTokenWithoutBrowserWindow()
        {
            WebAuthentication.WebAuthentication webAuth = new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContextWindowless());
            string refreshToken = this.RefreshToken;

            var result = webAuth.RefreshTokenWithoutAuthenticationContext(refreshToken);
            string newRefreshToken = result.Item1;
            string newBearerToken = result.Item2;
            // If either returned token is empty, BearerToken and the stored refresh token are left
            // as they were.
            if (string.IsNullOrEmpty(newBearerToken) || string.IsNullOrEmpty(newRefreshToken))
            {
                return;
            }

            this.BearerToken = newBearerToken;

            // The old refresh token is removed before the new one is added, then options are
            // saved.
            LucidManager.RemoveRefreshToken(this.dataSource.UserName);
            LucidManager.AddRefreshToken(this.dataSource.UserName, newRefreshToken);
            OptionManager.SaveOptions();
        }

    }
}
