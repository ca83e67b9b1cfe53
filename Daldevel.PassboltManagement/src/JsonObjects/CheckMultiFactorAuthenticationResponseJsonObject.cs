/*
 * Response envelope for checking multi-factor status, pairing an untyped body with the shared
 * typed ResponseHeader.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class CheckMultiFactorAuthenticationResponseJsonObject
{
    [JsonPropertyName(name: "body")]
    public object Body { get; set; } = null!;

    [JsonPropertyName(name: "header")]
    public ResponseHeader Header { get; set; } = null!;
}
