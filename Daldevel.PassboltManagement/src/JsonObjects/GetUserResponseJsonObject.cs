/*
 * Response envelope for fetching a user, deserializing the JSON body into a PassboltUser next to
 * the shared header.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class GetUserResponseJsonObject
{
    [JsonPropertyName(name: "body")]
    public PassboltUser Body { get; set; } = null!;

    [JsonPropertyName(name: "header")]
    public ResponseHeader Header { get; set; } = null!;
}
