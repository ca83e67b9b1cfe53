/*
 * Response envelope for refreshing the access token; the nested ResponseBody maps access_token,
 * the only body field read from the JSON.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class RefreshAccessTokenResponseJsonObject
{
    [JsonPropertyName(name: "header")]
    public ResponseHeader Header { get; set; } = null!;

    [JsonPropertyName(name: "body")]
    public ResponseBody Body { get; set; } = null!;

    public sealed class ResponseBody
    {
        [JsonPropertyName(name: "access_token")]
        public string AccessToken { get; set; } = null!;
    }
}
