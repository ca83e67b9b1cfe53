/*
 * Request body for submitting a one-time multi-factor code, serialized to JSON under the keys
 * hotp, totp and remember.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class AttemptMultiFactorAuthenticationRequestJsonObject
{
    [JsonPropertyName(name: "hotp")]
    public string HotpCode { get; set; } = null!;

    [DefaultValue(value: "")]
    [JsonPropertyName(name: "totp")]
    public string TotpCode { get; set; } = null!;
    
    [JsonPropertyName("remember")]
    public int? Remember { get; set; } = 0; // DO NOT REMEMBER FOR THIS DEVICE BY DEFAULT
}
