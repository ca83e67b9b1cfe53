/*
 * Login response envelope whose nested ResponseBody exposes the challenge string returned by the
 * server, alongside the shared header.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class LoginJwtResponseJsonObject
{
    [JsonPropertyName(name: "header")]
    public ResponseHeader Header { get; set; } = null!;

    [JsonPropertyName(name: "body")]
    public ResponseBody Body { get; set; } = null!;

    public sealed class ResponseBody
    {
        [JsonPropertyName(name: "challenge")]
        public string Challenge { get; set; } = null!;
    }
}
