/*
 * Describes one extraction step read from JSON; a step given no fields defaults to the javascript
 * kind, with As set to "value" and no name or script.
 */
using System.Text.Json.Serialization;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>Declarative sandbox-side extraction step executed before accumulation.</summary>
public sealed class HookExtraction
{
    [JsonPropertyName("as")]
    public string As { get; set; } = "value";

    [JsonPropertyName("kind")]
    public string Kind { get; set; } = AuthBrokerExtractionKinds.JavaScript;

    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("script")]
    public string? Script { get; set; }
}
