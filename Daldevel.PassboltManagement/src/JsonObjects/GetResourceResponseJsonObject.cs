/*
 * Response envelope for fetching one resource, deserializing the JSON body into a PassboltResource
 * next to the shared header.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class GetResourceResponseJsonObject
{
    [JsonPropertyName(name: "body")]
    public PassboltResource Body { get; set; } = null!;

    [JsonPropertyName(name: "header")]
    public ResponseHeader Header { get; set; } = null!;
}
