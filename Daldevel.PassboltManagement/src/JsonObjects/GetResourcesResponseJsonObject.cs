/*
 * Response envelope for a resource listing, with the body as a list of PassboltResource and a
 * ResponseHeaderWithPagination header.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class GetResourcesResponseJsonObject
{
    [JsonPropertyName(name: "body")]
    public List<PassboltResource> Body { get; set; } = null!;

    [JsonPropertyName(name: "header")]
    public ResponseHeaderWithPagination Header { get; set; } = null!;
}
