using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Daldevel.AuthBroker.Sdk;
using Foundation;
using WebKit;

namespace Daldevel.AuthBroker.Hooks;

/// <summary>
/// Reads and writes the cookies of the web view's data store (WKHTTPCookieStore). Every method is a
/// no-op, or yields null, when there is no native web view.
/// </summary>
internal static class CookieExtractor
{
    /// <summary>
    /// The cookies whose domain the list covers, as a JSON array of AuthBrokerCookie; null when none
    /// is covered.
    /// </summary>
    public static async Task<string?> AllAsJsonAsync(WKWebView? webView, IReadOnlyCollection<string> domains)
    {
        var store = CookieStore(webView);
        if (store is null)
        {
            return null;
        }

        var cookies = (await store.GetAllCookiesAsync().ConfigureAwait(true))
            .Where(cookie => AuthBrokerHookScope.IsCookieDomainAllowed(domains, cookie.Domain))
            .Select(ToBrokerCookie)
            .ToList();
        return cookies.Count == 0 ? null : JsonSerializer.Serialize(cookies, AuthBrokerJson.Options);
    }

    /// <summary>
    /// Deletes every cookie that <paramref name="domain"/> covers: its cookies are session-only for
    /// this sign-in.
    /// </summary>
    public static async Task ClearSessionCookiesByDomainAsync(WKWebView? webView, string domain)
    {
        var store = CookieStore(webView);
        if (store is null || string.IsNullOrWhiteSpace(domain))
        {
            return;
        }

        foreach (var cookie in await store.GetAllCookiesAsync().ConfigureAwait(true))
        {
            if (AuthBrokerHookScope.IsCookieDomainAllowed([domain], cookie.Domain))
            {
                await store.DeleteCookieAsync(cookie).ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// "true" when a cookie of that name holds a value; null otherwise, so a hook waiting on it
    /// retries. The value itself is not returned.
    /// </summary>
    public static async Task<string?> PresentAsync(WKWebView? webView, string name)
    {
        var store = CookieStore(webView);
        if (store is null || string.IsNullOrEmpty(name))
        {
            return null;
        }

        var cookies = await store.GetAllCookiesAsync().ConfigureAwait(true);
        return cookies.Any(cookie => cookie.Name == name && !string.IsNullOrEmpty(cookie.Value)) ? "true" : null;
    }

    /// <summary>
    /// Seeds the store; a cookie without a name or domain is skipped.
    /// </summary>
    public static async Task SetCookiesAsync(WKWebView? webView, IEnumerable<AuthBrokerCookie> cookies)
    {
        var store = CookieStore(webView);
        if (store is null || cookies is null)
        {
            return;
        }

        foreach (var cookie in cookies)
        {
            var nativeCookie = ToNativeCookie(cookie);
            if (nativeCookie is not null)
            {
                await store.SetCookieAsync(nativeCookie).ConfigureAwait(true);
            }
        }
    }

    private static WKHttpCookieStore? CookieStore(WKWebView? webView) =>
        webView?.Configuration?.WebsiteDataStore?.HttpCookieStore;

    private static AuthBrokerCookie ToBrokerCookie(NSHttpCookie cookie) => new()
    {
        Name = cookie.Name,
        Value = cookie.Value,
        Domain = cookie.Domain,
        Path = cookie.Path,
        // A session cookie has no expiry date.
        Expires = cookie.ExpiresDate is { } expires ? new DateTimeOffset((DateTime)expires, TimeSpan.Zero) : null,
        Secure = cookie.IsSecure,
        HttpOnly = cookie.IsHttpOnly,
    };

    private static NSHttpCookie? ToNativeCookie(AuthBrokerCookie? cookie)
    {
        if (cookie is null || string.IsNullOrEmpty(cookie.Name) || string.IsNullOrEmpty(cookie.Domain))
        {
            return null;
        }

        var properties = new NSMutableDictionary
        {
            [NSHttpCookie.KeyName] = new NSString(cookie.Name),
            [NSHttpCookie.KeyValue] = new NSString(cookie.Value ?? string.Empty),
            [NSHttpCookie.KeyDomain] = new NSString(cookie.Domain),
            [NSHttpCookie.KeyPath] = new NSString(string.IsNullOrEmpty(cookie.Path) ? "/" : cookie.Path),
        };
        if (cookie.Expires is { } expires)
        {
            properties[NSHttpCookie.KeyExpires] = (NSDate)expires.UtcDateTime;
        }

        if (cookie.Secure)
        {
            properties[NSHttpCookie.KeySecure] = new NSString("TRUE");
        }

        return NSHttpCookie.CookieFromProperties(properties);
    }
}
