/*
 * Response envelope returned when a folder is created, deserializing the JSON body into a single
 * PassboltFolder.
 */
using System.Text.Json.Serialization;

namespace Daldevel.PassboltManagement.JsonObjects;

internal class CreateFolderResponseJsonObject
{
    [JsonPropertyName(name: "body")]
    public PassboltFolder Body { get; set; } = null!;

    [JsonPropertyName(name: "header")]
    public ResponseHeader Header { get; set; } = null!;
}
