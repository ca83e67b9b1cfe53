using System.Text.Json.Serialization;
using PassMan.Client.ServiceModels;

namespace PassMan.Client;

[JsonSourceGenerationOptions(GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(PassManErrorResponse))]
[JsonSerializable(typeof(PassManTokenResponse))]
[JsonSerializable(typeof(SUsageComment))]
[JsonSerializable(typeof(string))]
internal sealed partial class PassManJsonSerializerContext : JsonSerializerContext
{
}
