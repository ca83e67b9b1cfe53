// Stand-in (stubs/Daldevel.WaykDen): the Wayk Den client library's credential. It keeps one server's access token:
// Init exchanges the refresh token its store holds (or that its sign-in provider gives) at the server's token route.
using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace Daldevel.WaykDen.Credentials
{
    /// <summary>
    /// The interactive sign-in to a Wayk Den server's identity provider: the signed-in e-mail and a refresh token.
    /// </summary>
    public interface IWebAuthenticationProvider
    {
        (string email, string refreshToken) Authenticate(string defaultUser);
    }

    /// <summary>
    /// A signed-in session with one Wayk Den server.
    /// </summary>
    public class Credential
    {
        private readonly IWebAuthenticationProvider _provider;
        private readonly ITokenStore _tokenStore;

        public Credential(IWebAuthenticationProvider provider, ITokenStore tokenStore)
        {
            _provider = provider;
            _tokenStore = tokenStore;
        }

        /// <summary>
        /// Ignores the stored refresh token and asks the provider to sign in again.
        /// </summary>
        public bool ForcePrompt { get; set; }

        public bool IsAuthenticated => !string.IsNullOrEmpty(AccessToken);

        public string AccessToken { get; private set; }

        public Uri Server { get; private set; }

        /// <summary>
        /// Signs in to the server: the stored refresh token (unless ForcePrompt), else the provider's sign-in, is
        /// exchanged for an access token, and the refresh token the server gives back is stored. With neither, the
        /// credential stays unauthenticated. A refused or failed exchange throws WaykDenResponseException.
        /// </summary>
        public void Init(Uri server, string defaultUser = null)
        {
            Server = server;
            AccessToken = null;
            string refreshToken = ForcePrompt ? null : _tokenStore.Get();
            if (string.IsNullOrEmpty(refreshToken) && _provider != null)
            {
                refreshToken = _provider.Authenticate(defaultUser).refreshToken;
            }

            if (string.IsNullOrEmpty(refreshToken))
            {
                return;
            }

            using var http = new HttpClient();
            HttpResponseMessage response;
            try
            {
                response = http.PostAsync(new Uri(server, "auth/token"), new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "refresh_token",
                    ["refresh_token"] = refreshToken,
                })).GetAwaiter().GetResult();
            }
            catch (HttpRequestException e)
            {
                throw new WaykDenResponseException(e.Message);
            }

            WaykDenResponseException.ThrowIfFailed(response);
            var token = response.Content.ReadFromJsonAsync<TokenResponse>().GetAwaiter().GetResult();
            _tokenStore.Store(token.RefreshToken ?? refreshToken);
            AccessToken = token.AccessToken;
        }

        /// <summary>
        /// Signs out: the access token is dropped and the stored refresh token removed.
        /// </summary>
        public void Uninit()
        {
            AccessToken = null;
            _tokenStore.Remove();
        }

        private class TokenResponse
        {
            [JsonPropertyName("access_token")]
            public string AccessToken { get; set; }

            [JsonPropertyName("refresh_token")]
            public string RefreshToken { get; set; }
        }
    }
}
