/*
 * Login request body pairing a user_id with a challenge string, written with user_id first as
 * JsonPropertyOrder dictates.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class LoginJwtRequestJsonObject
{
    [JsonPropertyName("user_id")]
    [JsonPropertyOrder(1)]
    public string UserID { get; set; } = null!;

    [JsonPropertyName("challenge")]
    [JsonPropertyOrder(2)]
    public string Challenge { get; set; } = null!;
}
