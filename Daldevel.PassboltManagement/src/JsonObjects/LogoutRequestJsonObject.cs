/*
 * Logout request body that sends the refresh token under the JSON key refresh_token.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class LogoutRequestJsonObject
{
    [JsonPropertyName(name: "refresh_token")]
    public string RefreshToken { get; set; } = null!;
}
