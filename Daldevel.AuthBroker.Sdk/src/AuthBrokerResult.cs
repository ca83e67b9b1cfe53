using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// Outcome of one broker run: the values the hooks extracted on success, or an AuthBrokerErrorCodes
/// value and a message on failure, with the broker's exit code.
/// </summary>
public sealed class AuthBrokerResult
{
    [JsonPropertyName("ok")]
    public bool Ok { get; set; }

    /// <summary>
    /// Extracted values keyed by HookExtraction.As, plus AuthBrokerResultKeys.Cookies when cookies
    /// were exported.
    /// </summary>
    [JsonPropertyName("data")]
    public Dictionary<string, JsonElement>? Data { get; set; }

    [JsonPropertyName("error")]
    public string? Error { get; set; }

    [JsonPropertyName("message")]
    public string? Message { get; set; }

    [JsonPropertyName("exitCode")]
    public int ExitCode { get; set; }
}
