using System.Text.Json.Serialization;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// A server certificate the broker accepts for one host: its SHA-1 thumbprint or SHA-256 hash, in
/// hex.
/// </summary>
public sealed class AuthBrokerTrustedCertificate
{
    [JsonPropertyName("host")]
    public string Host { get; set; } = string.Empty;

    [JsonPropertyName("thumbprint")]
    public string Thumbprint { get; set; } = string.Empty;
}
