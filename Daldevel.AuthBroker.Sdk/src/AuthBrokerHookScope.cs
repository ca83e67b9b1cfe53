namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// Origin-scoping helpers:
///
/// <list type="bullet">
/// <item><description><see cref="HostsFor"/> derives a host list from a set of URLs.</description></item>
/// <item><description><see cref="IsCookieDomainAllowed"/> matches cookie domains against an
/// allowlist (exact host or any dot-bounded subdomain).</description></item>
/// <item><description><see cref="IsHostAllowed"/> / <see cref="IsSchemeAllowed"/> /
/// <see cref="MatchesUrlPrefix"/> / <see cref="MatchesUrlPrefixOrigin"/> check hosts,
/// schemes and URL prefixes.</description></item>
/// </list>
///
/// Pure and stateless.
/// </summary>
public static class AuthBrokerHookScope
{
    private const string SubdomainWildcardPrefix = "*.";

    /// <summary>
    /// The normalized, de-duplicated hosts of every absolute URL in <paramref name="urls"/>;
    /// unparsable or non-absolute URLs are skipped.
    /// </summary>
    public static List<string> HostsFor(params string[] urls)
    {
        var hosts = new List<string>();

        foreach (var url in urls)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                continue;
            }

            var host = NormalizeHost(uri.Host);
            // Hosts are kept in first-seen order; an empty normalized host is dropped.
            if (host.Length > 0 && !hosts.Contains(host))
            {
                hosts.Add(host);
            }
        }

        return hosts;
    }

    /// <summary>
    /// True when <paramref name="cookieDomain"/> is covered by the allowlist: an allowlist
    /// entry covers its exact host and any dot-bounded subdomain, and a dotted cookie domain
    /// also covers entries that are its subdomains. Always false when the list is empty.
    /// </summary>
    public static bool IsCookieDomainAllowed(IReadOnlyCollection<string>? allowedDomains, string cookieDomain)
    {
        if (allowedDomains == null || allowedDomains.Count <= 0)
        {
            return false;
        }

        // A leading dot, as in ".example.com", is ignored, so ".example.com" and "example.com" are
        // treated the same.
        var normCookie = NormalizeHost(cookieDomain).TrimStart('.');
        if (normCookie.Length == 0)
        {
            return false;
        }

        foreach (var raw in allowedDomains)
        {
            var normSite = NormalizeHost(raw).TrimStart('.');
            // The "*." form is reduced to its suffix here, so every entry already matches its
            // subdomains.
            if (normSite.StartsWith(SubdomainWildcardPrefix, StringComparison.Ordinal))
            {
                normSite = normSite[SubdomainWildcardPrefix.Length..];
            }

            if (normSite.Length == 0)
            {
                continue;
            }

            if (string.Equals(normCookie, normSite, StringComparison.Ordinal))
            {
                return true;
            }

            // The '.' boundary keeps "badexample.com" from matching "example.com".
            if (normCookie.EndsWith("." + normSite, StringComparison.Ordinal))
            {
                return true;
            }

            // Reverse match: cookie "example.com" covers entry "login.example.com". Requiring a
            // dot keeps a bare label like "com" from covering every entry.
            if (normCookie.Contains('.', StringComparison.Ordinal) &&
                normSite.EndsWith("." + normCookie, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when <paramref name="uri"/>'s host is covered by <paramref name="allowedHosts"/>.
    /// Accepts exact hosts and subdomain wildcards (<c>*.example.com</c>, which also matches
    /// the bare apex), case-insensitively, with any trailing dot stripped. Always false when
    /// the list is empty.
    /// </summary>
    public static bool IsHostAllowed(IReadOnlyCollection<string>? allowedHosts, Uri? uri)
    {
        if (uri == null || !uri.IsAbsoluteUri || allowedHosts == null || allowedHosts.Count <= 0)
        {
            return false;
        }

        var host = NormalizeHost(uri.Host);
        if (host.Length == 0)
        {
            return false;
        }

        foreach (var rule in allowedHosts)
        {
            if (MatchesHostRule(host, NormalizeHost(rule)))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// https is always allowed; http only when the start URL is http as well.
    /// </summary>
    public static bool IsSchemeAllowed(Uri? uri, Uri? startUrl)
    {
        if (uri == null || !uri.IsAbsoluteUri)
        {
            return false;
        }

        if (string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Http is accepted only when the flow started on http; a https start never allows a later
        // drop to http.
        return string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
               && startUrl != null
               && startUrl.IsAbsoluteUri
               && string.Equals(startUrl.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// True when <paramref name="uri"/> matches the <paramref name="prefix"/> URL:
    /// the same origin (scheme + host + port) and a path starting with the prefix's path.
    /// </summary>
    public static bool MatchesUrlPrefix(Uri? prefix, Uri? uri)
    {
        // The path comparison is plain prefix and ignores case: prefix path "/auth" also matches
        // "/authorize".
        return MatchesUrlPrefixOrigin(prefix, uri)
               && uri!.AbsolutePath.StartsWith(prefix!.AbsolutePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// True when <paramref name="uri"/>'s origin (scheme + host + port) matches
    /// the <paramref name="prefix"/>'s origin.
    /// </summary>
    public static bool MatchesUrlPrefixOrigin(Uri? prefix, Uri? uri)
    {
        if (prefix == null || !prefix.IsAbsoluteUri || uri == null || !uri.IsAbsoluteUri)
        {
            return false;
        }

        if (!string.Equals(prefix.Scheme, uri.Scheme, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(NormalizeHost(prefix.Host), NormalizeHost(uri.Host), StringComparison.Ordinal))
        {
            return false;
        }

        return prefix.Port == uri.Port;
    }

    /// <summary>Trims whitespace, a trailing dot, and lowercases a host for matching.</summary>
    public static string NormalizeHost(string? host)
    {
        return string.IsNullOrWhiteSpace(host) ? string.Empty : host.Trim().TrimEnd('.').ToLowerInvariant();
    }

    private static bool MatchesHostRule(string host, string rule)
    {
        if (rule.Length == 0)
        {
            return false;
        }

        if (!rule.StartsWith(SubdomainWildcardPrefix, StringComparison.Ordinal))
        {
            return string.Equals(host, rule, StringComparison.Ordinal);
        }

        var suffix = rule[SubdomainWildcardPrefix.Length..];
        // A bare "*." leaves an empty suffix and matches nothing.
        return suffix.Length > 0
               && (string.Equals(host, suffix, StringComparison.Ordinal)
                   || host.EndsWith("." + suffix, StringComparison.Ordinal));
    }
}
