using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators.OAuth2;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// The calls of the token reader: it signs in with the OAuth password grant, keeps the token for the host and
    /// user (SecretServerManager.Authenticators), and signs in again once when the server says the token expired.
    /// </summary>
    public partial class SecretServerTokenReader
    {
        private string refreshTokenValue;

        private string ApiUrl => VaultUrl.TrimEnd('/') + BASE_URL;

        /// <summary>
        /// Takes the token already kept for this host and user; with refreshToken, or when there is none, asks for a
        /// new one (with the refresh token when there is one, else with the user name and password).
        /// </summary>
        public void Authenticate(bool refreshToken = false)
        {
            if (!refreshToken && SecretServerManager.AuthenticatorExists(this))
            {
                (this.Authenticator, var vaultUrl) = SecretServerManager.GetAuthenticator(this);
                this.VaultUrl = string.IsNullOrEmpty(vaultUrl) ? Configuration.Host : vaultUrl;
                return;
            }

            var request = new RestRequest(Configuration.Host.TrimEnd('/') + AUTH_URL, Method.Post);
            if (refreshToken && !string.IsNullOrEmpty(this.refreshTokenValue))
            {
                request.AddParameter("grant_type", "refresh_token").AddParameter("refresh_token", this.refreshTokenValue);
            }
            else
            {
                request.AddParameter("grant_type", "password")
                    .AddParameter("username", Configuration.GetUsername())
                    .AddParameter("password", Configuration.Password.FromSecureString() ?? string.Empty);
            }

            var response = new RestClient().Execute(request);
            var json = SecretServerManager.TryParseContent(response, nameof(SecretServerTokenReader) + "." + nameof(Authenticate)).json;
            var accessToken = json?["access_token"]?.Value<string>();
            if (!response.IsSuccessful || string.IsNullOrEmpty(accessToken))
            {
                throw new Exception(SecretServerApi.GetErrorMessage(response, nameof(SecretServerTokenReader) + "." + nameof(Authenticate)));
            }

            this.refreshTokenValue = json["refresh_token"]?.Value<string>();
            this.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(accessToken, "Bearer");
            this.VaultUrl = Configuration.Host;
            SecretServerManager.AddAuthenticator(this);
        }

        public string GetAttachment(string secretID, string fieldName) => Call(client => SecretServerApi.GetAttachment(client, ApiUrl, secretID, fieldName));

        public FolderSummary[] GetFolders() => Call(client => SecretServerApi.GetFolders(client, ApiUrl));

        public SecretModel GetRestrictedSecret(int secretID, string comment = "", string doubleLockPassword = "") =>
            Call(client => SecretServerApi.GetRestrictedSecret(client, ApiUrl, secretID, comment, doubleLockPassword));

        public SecretModel GetSecret(int secretID) => Call(client => SecretServerApi.GetSecret(client, ApiUrl, secretID, code => PromptForRestrictedParameters(secretID, code)));

        public SecretSummary[] GetSecrets(SecretRequestParameters parameters = null) => Call(client => SecretServerApi.GetSecrets(client, ApiUrl, parameters));

        public void RequestApproval(int secretId, string requestComment, string startDate, string expirationDate) =>
            Call(client => { SecretServerApi.RequestApproval(client, ApiUrl, secretId, requestComment, startDate, expirationDate); return true; });

        private static string GetErrorMessage(RestResponse response, string context) => SecretServerApi.GetErrorMessage(response, context);

        /// <summary>
        /// Makes the call with the token; when the server answers that the token expired, gets a new one and makes it
        /// once more.
        /// </summary>
        private T Call<T>(Func<RestClient, T> call)
        {
            try
            {
                return call(new RestClient(new RestClientOptions { Authenticator = this.Authenticator }));
            }
            catch (Exception ex) when (ex.Data["response"] is RestResponse response && IsTokenExpired(response, nameof(SecretServerTokenReader)))
            {
                Authenticate(true);
                return call(new RestClient(new RestClientOptions { Authenticator = this.Authenticator }));
            }
        }
    }
}
