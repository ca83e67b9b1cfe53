using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// Serializer settings shared by both sides of the channel: the request on stdin and the events, one
/// JSON object a line, on stdout. Property names come from JsonPropertyName on each model.
/// </summary>
public static class AuthBrokerJson
{
    /// <summary>
    /// Unset (null) members are left out, and nothing is indented, so every event stays on one line.
    /// </summary>
    public static JsonSerializerOptions Options { get; } = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        WriteIndented = false,
    };
}
