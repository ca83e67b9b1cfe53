/*
 * Response envelope carrying the server public key: the nested ResponseBody maps the JSON
 * fingerprint and keydata fields beside the shared header.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class GetServerPublicKeyResponseJsonObject
{
    [JsonPropertyName(name: "header")]
    public ResponseHeader Header { get; set; } = null!;

    [JsonPropertyName(name: "body")]
    public ResponseBody Body { get; set; } = null!;

    /// <summary>
    /// Being nested, this ResponseBody does not clash with the same-named body types in other
    /// envelopes; both strings stay null until deserialization fills them.
    /// </summary>
    public sealed class ResponseBody
    {
        [JsonPropertyName(name: "fingerprint")]
        public string Fingerprint { get; set; } = null!;

        [JsonPropertyName(name: "keydata")]
        public string KeyData { get; set; } = null!;
    }
}
