/*
 * JSON payload for a login challenge token, whose four fields are written in the fixed order set
 * by JsonPropertyOrder: version, domain, verify_token, verify_token_expiry.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class LoginJwtRequestChallengeTokenJsonObject
{
    /// <summary>
    /// Version defaults to 1.0.0; the other three strings stay null until the caller sets them.
    /// </summary>
    [JsonPropertyName("version")]
    [JsonPropertyOrder(1)]
    public string Version { get; set; } = "1.0.0";

    [JsonPropertyName("domain")]
    [JsonPropertyOrder(2)]
    public string Domain { get; set; } = null!;

    [JsonPropertyName("verify_token")]
    [JsonPropertyOrder(3)]
    public string VerifyToken { get; set; } = null!;

    [JsonPropertyName("verify_token_expiry")]
    [JsonPropertyOrder(4)]
    public string VerifyTokenExpiry { get; set; } = null!;
}
