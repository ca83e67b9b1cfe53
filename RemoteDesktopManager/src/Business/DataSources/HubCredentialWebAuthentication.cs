/*
 * Signs a user in to a hub server and records whether that succeeded. Login first tries to reuse
 * an already connected user through its device key. If the server configuration rules that out, it
 * runs an interactive authentication with a freshly generated key pair and connects with the key
 * that comes back. BearerToken looks up the connected user for the same username and environment
 * on every read, and the request handler relies on that lookup.
 */
using System;
using System.Threading.Tasks;

using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubCredentialWebAuthentication
    {
        public readonly string Host;
        private readonly string username;

        public HubCredentialWebAuthentication(string host, string username)
        {
            if (!host.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                host = $"https://{host}";
            }

            this.Host = host;
            this.username = username;
        }

        public string BearerToken
        {
            get => LucidAuthentication.LucidAuthentication.GetConnectedUserByUsername(username, UseStaging)?.BearerToken;
        }

        public bool IsLogged { get; private set; }

        /// <summary>
        /// Staging is chosen whenever Host contains neither of the two listed domain substrings.
        /// </summary>
        private bool UseStaging => !Host.Contains("daldevel.app") && !Host.Contains("daldevel.com");

        /// <summary>
        /// Returns the connected user's email on the device-key path but the token from Connect on
        /// the interactive path. Every failure except a propagated ApiException surfaces as
        /// UserCancelConnectionException.
        /// </summary>
        public string Login(ServerConfiguration serverConfiguration, bool propagateApiException = false)
        {
            try
            {
                var lucidAuthenticatedUser = LucidAuthentication.LucidAuthentication.GetConnectedUserByUsername(username, UseStaging);
                // Because && binds tighter than ||, this reads (ForceSSOLogin and user is SSO) or
                // not ForceSSOLogin. When SSO is not forced, any user qualifies. When it is
                // forced, a null or non-SSO user fails and leads to a fresh login.
                var validAuthenticatedUser = serverConfiguration.ForceSSOLogin && lucidAuthenticatedUser is { IsSSO: true } || !serverConfiguration.ForceSSOLogin;
                if (lucidAuthenticatedUser != null && !serverConfiguration.ForcePromptLogin && validAuthenticatedUser &&
                    DaldevelHubCredentialManager.ConnectFromDeviceKey(this, Host, username, propagateApiException))
                {
                    this.IsLogged = true;
                    return lucidAuthenticatedUser.Email;
                }

                var lucidParams = new LucidAuthenticationParams();
                // The local key pair is kept for Connect below; only the public half,
                // Base64Url-encoded, goes into the authentication request.
                var keyPair = Daldevel.Cryptography.Managed.GenerateKeyPair();
                var publicKey = Daldevel.Cryptography.Utils.EncodeToBase64UrlString(keyPair.PublicKey);

                lucidParams.ExtraAuthenticationParameters = new System.Collections.Generic.Dictionary<string, string>();
                if (serverConfiguration.ForceSSOLogin && !string.IsNullOrEmpty(serverConfiguration.OrganizationId))
                {
                    lucidParams.ExtraAuthenticationParameters.Add("skip_to_provider", "true");
                }

                lucidParams.PromptLogin = serverConfiguration.ForcePromptLogin;
                // A forced prompt asks for level 2 with two-factor or level 1 without it;
                // otherwise level 0 is requested.
                if (serverConfiguration.ForcePromptLogin)
                {
                    lucidParams.ExtraAuthenticationParameters.Add("acr_values", serverConfiguration.ForceTwoFactorAuthentication ? "2" : "1");
                }
                else
                {
                    lucidParams.ExtraAuthenticationParameters.Add("acr_values", "0");
                }

                if (!string.IsNullOrEmpty(serverConfiguration.EncryptionServiceUrl))
                {
                    using var client = new System.Net.Http.HttpClient();
                    // The health check runs synchronously; a failed status or an unreachable
                    // service simply leaves the encryption-service flag out.
                    try
                    {
                        // Blocking on Result wraps any request failure in an AggregateException,
                        // which is what the catch below handles.
                        using var httpMessage = Task.Run(() => client.GetAsync($"{serverConfiguration.EncryptionServiceUrl.TrimEnd('/')}/healthz")).Result;

                        if (httpMessage.IsSuccessStatusCode)
                        {
                            lucidParams.ExtraAuthenticationParameters ??= new System.Collections.Generic.Dictionary<string, string>();
                            lucidParams.ExtraAuthenticationParameters.Add("use_encryption_service", "true");
                        }
                    }
                    catch (AggregateException e)
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(e);
                    }
                }

                lucidParams.PublicKey = publicKey;
                lucidParams.DefaultUser = username;
                lucidParams.UseStaging = UseStaging;
                lucidParams.OrgId = serverConfiguration.OrganizationId;
                lucidParams.RequireKey = true;
                
                // A null result means the interactive authentication produced no user, and it is
                // treated as a cancellation.
                lucidAuthenticatedUser = LucidAuthentication.LucidAuthentication.Authenticate(lucidParams);

                if (lucidAuthenticatedUser == null)
                {
                    throw new UserCancelConnectionException();
                }

                // Connect combines the key returned by authentication with the local private key
                // generated above.
                var (result, token) = DaldevelHubCredentialManager.Connect(this, Host, username, lucidAuthenticatedUser.PrivateKeyBase64Url, keyPair.PrivateKey, propagateApiException);
                if (result)
                {
                    this.IsLogged = true;
                    return token;
                }

                throw new UserCancelConnectionException();
            }
            catch (ApiException) when (propagateApiException)
            {
                throw;
            }
            catch (Exception e)
            {
                // This also catches the UserCancelConnectionException thrown inside the try, so
                // cancellations are logged before a new one is thrown.
                LogManager.LogSilentErrorWithoutErrorHandling(e);
                this.IsLogged = false;
                throw new UserCancelConnectionException();
            }
        }
    }
}
