/*
 * Describes one hook read from JSON by the broker runtime: a trigger, a matcher, and actions on a
 * match such as extraction, script injection, redirection or cancelling navigation.
 */
using System.Text.Json.Serialization;

namespace Daldevel.AuthBroker.Sdk;

/// <summary>Hook configuration that the broker runtime installs declaratively.</summary>
public sealed class DeclarativeHook
{
    [JsonPropertyName("cancelNavigation")]
    public bool CancelNavigation { get; set; }

    /// <summary>
    /// Lists start empty, so an object built without these fields has none rather than null.
    /// </summary>
    [JsonPropertyName("extract")]
    public List<HookExtraction> Extract { get; set; } = new();

    [JsonPropertyName("hosts")]
    public List<string> Hosts { get; set; } = new();

    [JsonPropertyName("injectScript")]
    public string? InjectScript { get; set; }

    [JsonPropertyName("navigateTo")]
    public string? NavigateTo { get; set; }

    /// <summary>
    /// With no values given, a hook is a url-match on navigation-completed with the success outcome
    /// and an empty pattern.
    /// </summary>
    [JsonPropertyName("on")]
    public string On { get; set; } = AuthBrokerHookTriggers.NavigationCompleted;

    [JsonPropertyName("once")]
    public bool Once { get; set; }

    [JsonPropertyName("outcome")]
    public string Outcome { get; set; } = AuthBrokerHookOutcomes.Success;

    [JsonPropertyName("pattern")]
    public string Pattern { get; set; } = string.Empty;

    [JsonPropertyName("requireExtract")]
    public string? RequireExtract { get; set; }

    [JsonPropertyName("type")]
    public string Type { get; set; } = AuthBrokerHookTypes.UrlMatch;

    [JsonPropertyName("urlPrefix")]
    public string? UrlPrefix { get; set; }
}
