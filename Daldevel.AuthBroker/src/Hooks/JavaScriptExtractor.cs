using System;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Controls;

namespace Daldevel.AuthBroker.Hooks;

/// <summary>
/// Runs a hook's script in the page and turns what the web view hands back into the extracted text.
/// </summary>
internal static class JavaScriptExtractor
{
    /// <summary>
    /// The script's value as text, or null when there is no web view, the script fails or it yields
    /// nothing.
    /// </summary>
    public static async Task<string?> EvaluateAsync(NativeWebView? webView, string script)
    {
        if (webView is null || string.IsNullOrEmpty(script))
        {
            return null;
        }

        string? raw;
        try
        {
            raw = await webView.InvokeScript(script).ConfigureAwait(true);
        }
        catch (Exception)
        {
            // A script error is "nothing extracted": the hook stays open and retries.
            return null;
        }

        return Normalize(raw);
    }

    /// <summary>
    /// Web views return the script's value JSON-encoded: a string comes back quoted, undefined and
    /// null as those words. A string is unquoted, other JSON values are kept as their JSON text, and
    /// null, undefined and empty results become null.
    /// </summary>
    internal static string? Normalize(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return null;
        }

        var trimmed = raw.Trim();
        if (trimmed is "null" or "undefined")
        {
            return null;
        }

        if (trimmed.StartsWith('"'))
        {
            try
            {
                var text = JsonSerializer.Deserialize<string>(trimmed);
                return string.IsNullOrEmpty(text) ? null : text;
            }
            catch (JsonException)
            {
            }
        }

        return trimmed;
    }
}
