/*
 * Response envelope for a multi-factor attempt; the body is left untyped and may be null, while
 * the header is typed.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class AttemptMultiFactorAuthenticationResponseJsonObject
{
    [JsonPropertyName(name: "body")]
    public object? Body { get; set; }

    [JsonPropertyName(name: "header")]
    public ResponseHeader Header { get; set; } = null!;
}
