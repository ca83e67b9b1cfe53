using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// One broker-to-host event, printed as a JSON line on the broker's stdout. Event holds one of
/// AuthBrokerEventNames; the result fields are set only on the "result" event.
/// </summary>
public sealed class AuthBrokerEvent
{
    [JsonPropertyName("event")]
    public string Event { get; set; } = string.Empty;

    [JsonPropertyName("url")]
    public string? Url { get; set; }

    [JsonPropertyName("message")]
    public string? Message { get; set; }

    [JsonPropertyName("ok")]
    public bool? Ok { get; set; }

    [JsonPropertyName("data")]
    public Dictionary<string, JsonElement>? Data { get; set; }

    [JsonPropertyName("error")]
    public string? Error { get; set; }
}
