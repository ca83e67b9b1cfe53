/*
 * Response envelope for a folder listing: the body deserializes into a list of PassboltFolder and
 * the header is a ResponseHeaderWithPagination.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class GetFoldersResponseJsonObject
{
    [JsonPropertyName(name: "body")]
    public List<PassboltFolder> Body { get; set; } = null!;

    [JsonPropertyName(name: "header")]
    public ResponseHeaderWithPagination Header { get; set; } = null!;
}
