/*
 * Holds a token response deserialized by Json.NET from snake_case fields such as access_token and
 * expires_in. The internal setters are still filled because each carries JsonProperty.
 */
using Newtonsoft.Json;

namespace Daldevel.Hub.Interoperability.Entities.Authentication
{
    public class AuthenticationLucidData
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
        /// Success is true when Error is null or empty, so a response with no error field counts as
        /// success.
        /// </summary>
        public bool Success => string.IsNullOrEmpty(Error);

        [JsonProperty("token_type")]
        public string TokenType { get; internal set; }
    }
}
