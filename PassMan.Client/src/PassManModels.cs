/*
 * JSON shapes bound by System.Text.Json to snake_case names: an error description, and an access
 * token with its expiry.
 */
using System.Text.Json.Serialization;

namespace PassMan.Client;

internal sealed class PassManErrorResponse
{
    [JsonPropertyName("error_description")]
    public string? ErrorDescription { get; set; }
}

internal sealed class PassManTokenResponse
{
    [JsonPropertyName("access_token")]
    public string? AccessToken { get; set; }

    /// <summary>
    /// Reads both 3600 and "3600"; stays null when the field is absent.
    /// </summary>
    [JsonPropertyName("expires_in")]
    [JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
    public double? ExpiresIn { get; set; }
}
