using System;
using Daldevel.AuthBroker.Sdk;

namespace Daldevel.AuthBroker.Hooks;

/// <summary>
/// Matching rules of "url-match" hooks. A hook names its origins either by a URL prefix (scheme, host
/// and port, then a path prefix) or by a host list with a path pattern: the wildcard token, or text the
/// URL's path contains.
/// </summary>
internal static class UrlMatchHook
{
    /// <summary>
    /// True when <paramref name="uri"/> comes from an origin the hook declares, over a scheme the
    /// sign-in allows.
    /// </summary>
    public static bool IsOriginAllowed(DeclarativeHook hook, Uri? uri, Uri? startUrl)
    {
        if (hook is null || !AuthBrokerHookScope.IsSchemeAllowed(uri, startUrl))
        {
            return false;
        }

        // A URL prefix takes the place of the host list.
        if (!string.IsNullOrEmpty(hook.UrlPrefix))
        {
            return TryGetPrefix(hook, out var prefix) && AuthBrokerHookScope.MatchesUrlPrefixOrigin(prefix, uri);
        }

        return AuthBrokerHookScope.IsHostAllowed(hook.Hosts, uri);
    }

    /// <summary>
    /// True when <paramref name="uri"/> comes from a declared origin and its path matches the hook.
    /// </summary>
    public static bool Matches(DeclarativeHook hook, Uri? uri, Uri? startUrl)
    {
        if (!IsOriginAllowed(hook, uri, startUrl))
        {
            return false;
        }

        if (!string.IsNullOrEmpty(hook.UrlPrefix))
        {
            return TryGetPrefix(hook, out var prefix) && AuthBrokerHookScope.MatchesUrlPrefix(prefix, uri);
        }

        return MatchesPath(hook.Pattern, uri!);
    }

    /// <summary>
    /// True when the hook's pattern is found in the URL (its authority or query) but not in its path,
    /// which is the only part a pattern is matched against.
    /// </summary>
    public static bool MatchesOutsidePathOnly(DeclarativeHook hook, Uri uri)
    {
        if (hook is null || uri is null || !uri.IsAbsoluteUri || !string.IsNullOrEmpty(hook.UrlPrefix) ||
            string.IsNullOrEmpty(hook.Pattern) || hook.Pattern == AuthBrokerHookPatterns.MatchAny)
        {
            return false;
        }

        return !MatchesPath(hook.Pattern, uri) &&
               uri.AbsoluteUri.Contains(hook.Pattern, StringComparison.OrdinalIgnoreCase);
    }

    private static bool MatchesPath(string pattern, Uri uri)
    {
        // An empty pattern matches nothing: the wildcard has to be written out.
        if (string.IsNullOrEmpty(pattern))
        {
            return false;
        }

        return pattern == AuthBrokerHookPatterns.MatchAny ||
               uri.AbsolutePath.Contains(pattern, StringComparison.OrdinalIgnoreCase);
    }

    private static bool TryGetPrefix(DeclarativeHook hook, out Uri prefix) =>
        Uri.TryCreate(hook.UrlPrefix, UriKind.Absolute, out prefix!);
}
