/*
 * Logout response envelope with an untyped, nullable body and the shared ResponseHeader.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class LogoutResponseJsonObject
{
    [JsonPropertyName(name: "body")]
    public object? Body { get; set; } = null!;

    [JsonPropertyName(name: "header")]
    public ResponseHeader Header { get; set; } = null!;
}
