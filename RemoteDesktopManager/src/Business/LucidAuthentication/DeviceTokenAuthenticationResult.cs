/*
 * Holds a token reply that Newtonsoft.Json fills from the snake_case names in the attributes. The
 * setters are internal.
 */
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    public class DeviceTokenAuthenticationResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; internal set; }

        [JsonProperty("error")]
        public string Error { get; internal set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; internal set; }

        [JsonProperty("id_token")]
        public string IDToken { get; internal set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; internal set; }

        [JsonProperty("scope")]
        public string Scope { get; internal set; }

        /// <summary>
        /// This is true whenever error is null or empty, even if access_token is absent.
        /// </summary>
        public bool Success => string.IsNullOrEmpty(Error);

        [JsonProperty("token_type")]
        public string TokenType { get; internal set; }
    }
}
