using System.Text.Json.Serialization;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// A browser cookie as it crosses the channel: seeded through AuthBrokerRequest.PreLoadCookies and
/// exported, as a JSON array of these, under AuthBrokerResultKeys.Cookies.
/// </summary>
public sealed class AuthBrokerCookie
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("value")]
    public string Value { get; set; } = string.Empty;

    [JsonPropertyName("domain")]
    public string Domain { get; set; } = string.Empty;

    [JsonPropertyName("path")]
    public string Path { get; set; } = "/";

    /// <summary>
    /// Null for a session cookie.
    /// </summary>
    [JsonPropertyName("expires")]
    public DateTimeOffset? Expires { get; set; }

    [JsonPropertyName("secure")]
    public bool Secure { get; set; }

    [JsonPropertyName("httpOnly")]
    public bool HttpOnly { get; set; }
}
