/*
 * Classifies a URL as a sign-in page by testing its lowercased host, path and full string against
 * a static list of provider rules, and reports the name of the first provider that matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace Client.Controls;

public class AuthProviderRule
{
    public List<string> HostPatterns { get; init; } = new();
    public List<string> PathPatterns { get; init; } = new();
    public string Name { get; init; } = string.Empty;
}

public static class AuthUrlDetector
{
    /// <summary>
    /// Rules are checked in list order, so an earlier provider wins when patterns overlap.
    /// </summary>
    public static readonly List<AuthProviderRule> Providers = [
        new ()
        {
            Name = "Microsoft",
            HostPatterns =
            [
                "login.microsoftonline.com",
                ".microsoft.com",
            ],
            PathPatterns =
            [
                "oauth2",
                "authorize",
                "signin-oidc",
            ]
        },
    ];

    public static bool IsAuthUrl(NSUrl url, out string matchedProvider)
    {
        matchedProvider = null;
        if (url == null || string.IsNullOrEmpty(url.Host))
            return false;

        var host = url.Host.ToLowerInvariant();
        var path = url.Path?.ToLowerInvariant() ?? string.Empty;
        var full = url.AbsoluteString?.ToLowerInvariant() ?? string.Empty;

        foreach (var provider in Providers)
        {
            // Host patterns are plain substring tests on the lowercased host:
            // login.microsoftonline.com matches the first pattern, and any host containing
            // .microsoft.com matches the second.
            if (provider.HostPatterns.Any(pattern => host.Contains(pattern)))
            {
                matchedProvider = provider.Name;
                return true;
            }

            // Path patterns are also searched in the whole URL string, so a query such as
            // ?next=authorize on any host counts as a match.
            if (provider.PathPatterns.Any(pattern => path.Contains(pattern) || full.Contains(pattern)))
            {
                matchedProvider = provider.Name;
                return true;
            }
        }

        return false;
    }
}
