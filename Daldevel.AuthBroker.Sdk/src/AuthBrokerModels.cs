using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// Serialized to JSON on the broker's stdin; the property names are the wire contract with the
/// broker.
/// </summary>
public sealed class AuthBrokerRequest
{
    [JsonPropertyName("schemaVersion")]
    public int SchemaVersion { get; set; } = 1;

    [JsonPropertyName("plugin")]
    public string? Plugin { get; set; }

    [JsonPropertyName("url")]
    public string Url { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string? Title { get; set; }

    [JsonPropertyName("window")]
    public AuthBrokerWindowOptions Window { get; set; } = new();

    /// <summary>
    /// The default value "global" is sent when no mode is set.
    /// </summary>
    [JsonPropertyName("dataStoreMode")]
    public string DataStoreMode { get; set; } = "global";

    [JsonPropertyName("dataStoreKey")]
    public string? DataStoreKey { get; set; }

    /// <summary>
    /// Cookie-store isolation key. Kept on the host side; not serialized into the request.
    /// </summary>
    [JsonIgnore]
    public string? CookieStoreKey { get; set; }

    [JsonPropertyName("timeoutSeconds")]
    public int TimeoutSeconds { get; set; } = 600;

    [JsonPropertyName("hooks")]
    public List<DeclarativeHook> Hooks { get; set; } = new();

    [JsonPropertyName("trustedServerCertificates")]
    public List<AuthBrokerTrustedCertificate> TrustedServerCertificates { get; set; } = new();

    /// <summary>
    /// Cookies to seed into the embedded browser before it navigates to the initial URL.
    /// </summary>
    [JsonPropertyName("preLoadCookies")]
    public List<AuthBrokerCookie> PreLoadCookies { get; set; } = new();

    /// <summary>
    /// Host suffixes whose cookies are treated as session-only.
    /// </summary>
    [JsonPropertyName("sessionCookieDomains")]
    public List<string> SessionCookieDomains { get; set; } = new();

    /// <summary>
    /// Domains whose cookies the broker returns.
    /// </summary>
    [JsonPropertyName("cookieExportDomains")]
    public List<string> CookieExportDomains { get; set; } = new();

    /// <summary>
    /// Asks the broker to export its cookies when the run succeeds.
    /// </summary>
    [JsonPropertyName("exportCookiesOnSuccess")]
    public bool ExportCookiesOnSuccess { get; set; }

    /// <summary>
    /// Nonce the broker prefixes to parent-bound message bodies
    /// (<c>nonce + '|' + payload</c>). Strip it with
    /// <see cref="AuthBrokerWebMessage.TryUnwrap"/> before JSON dispatch.
    /// </summary>
    [JsonPropertyName("messageNonce")]
    public string? MessageNonce { get; set; }

    /// <summary>
    /// Enables client certificate prompts for this broker session.
    /// </summary>
    [JsonPropertyName("clientCertificates")]
    public bool ClientCertificates { get; set; }

    /// <summary>
    /// Persistence gate for plugin sessions.
    /// </summary>
    [JsonPropertyName("persistRequiresKeep")]
    public bool PersistRequiresKeep { get; set; }
}

/// <summary>
/// Window size defaults to 800 by 720; the anchor values are nullable and left out of the defaults.
/// </summary>
public sealed class AuthBrokerWindowOptions
{
    [JsonPropertyName("width")]
    public int Width { get; set; } = 800;

    [JsonPropertyName("height")]
    public int Height { get; set; } = 720;

    [JsonPropertyName("anchorX")]
    public int? AnchorX { get; set; }

    [JsonPropertyName("anchorY")]
    public int? AnchorY { get; set; }

    [JsonPropertyName("anchorWidth")]
    public int? AnchorWidth { get; set; }

    [JsonPropertyName("anchorHeight")]
    public int? AnchorHeight { get; set; }
}
