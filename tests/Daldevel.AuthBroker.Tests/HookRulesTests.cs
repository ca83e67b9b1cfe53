using Daldevel.AuthBroker.Hooks;
using Daldevel.AuthBroker.Sdk;

namespace Daldevel.AuthBroker.Tests;

/// <summary>The URL-match and extraction rules, on the URLs, script values and cookies the hooks receive.</summary>
public sealed class HookRulesTests
{
    private static readonly Uri HttpsStart = new("https://login.example.com/start");

    [Fact]
    public void UrlMatch_WithHostsAndPattern_MatchesTheDeclaredHostsPathOnly()
    {
        var hook = new DeclarativeHook { Hosts = ["Login.Example.com."], Pattern = "/callback" };

        Assert.True(UrlMatchHook.Matches(hook, new Uri("https://login.example.com/oauth/callback?code=1"), HttpsStart));
        Assert.False(UrlMatchHook.Matches(hook, new Uri("https://evil.example.net/callback"), HttpsStart));
        // http only once the sign-in itself started on http.
        Assert.False(UrlMatchHook.Matches(hook, new Uri("http://login.example.com/callback"), HttpsStart));
        Assert.True(UrlMatchHook.Matches(hook, new Uri("http://login.example.com/callback"), new Uri("http://login.example.com/")));

        // The pattern is looked for in the path alone.
        var inQuery = new Uri("https://login.example.com/home?next=/callback");
        Assert.True(UrlMatchHook.IsOriginAllowed(hook, inQuery, HttpsStart));
        Assert.False(UrlMatchHook.Matches(hook, inQuery, HttpsStart));
        Assert.True(UrlMatchHook.MatchesOutsidePathOnly(hook, inQuery));
        Assert.False(UrlMatchHook.MatchesOutsidePathOnly(hook, new Uri("https://login.example.com/callback")));

        // An empty pattern matches nothing; the wildcard matches every path.
        Assert.False(UrlMatchHook.Matches(new DeclarativeHook { Hosts = ["login.example.com"] }, HttpsStart, HttpsStart));
        var wildcard = new DeclarativeHook { Hosts = ["*.example.com"], Pattern = AuthBrokerHookPatterns.MatchAny };
        Assert.True(UrlMatchHook.Matches(wildcard, new Uri("https://example.com/"), HttpsStart));
        Assert.True(UrlMatchHook.Matches(wildcard, new Uri("https://a.login.example.com/x"), HttpsStart));
        Assert.False(UrlMatchHook.Matches(wildcard, new Uri("https://badexample.com/"), HttpsStart));
    }

    [Fact]
    public void UrlMatch_WithUrlPrefix_NeedsItsOriginAndPathPrefix()
    {
        var hook = new DeclarativeHook { UrlPrefix = "https://login.example.com:8443/auth", Hosts = ["other.example.com"] };

        Assert.True(UrlMatchHook.Matches(hook, new Uri("https://login.example.com:8443/Authorize?x=1"), HttpsStart));
        Assert.False(UrlMatchHook.Matches(hook, new Uri("https://login.example.com/auth"), HttpsStart));
        // The prefix takes the place of the host list.
        Assert.False(UrlMatchHook.IsOriginAllowed(hook, new Uri("https://other.example.com/auth"), HttpsStart));
        var otherPath = new Uri("https://login.example.com:8443/home");
        Assert.True(UrlMatchHook.IsOriginAllowed(hook, otherPath, HttpsStart));
        Assert.False(UrlMatchHook.Matches(hook, otherPath, HttpsStart));
        Assert.False(UrlMatchHook.Matches(new DeclarativeHook { UrlPrefix = "not a url" }, otherPath, HttpsStart));
    }

    [Fact]
    public void JavaScriptValue_IsUnquotedAndEmptyValuesAreNothing()
    {
        Assert.Equal("tok|en \"1\"", JavaScriptExtractor.Normalize("\"tok|en \\\"1\\\"\""));
        Assert.Equal("42", JavaScriptExtractor.Normalize("42"));
        Assert.Equal("{\"a\":1}", JavaScriptExtractor.Normalize(" {\"a\":1} "));
        Assert.Null(JavaScriptExtractor.Normalize("null"));
        Assert.Null(JavaScriptExtractor.Normalize("undefined"));
        Assert.Null(JavaScriptExtractor.Normalize("\"\""));
        Assert.Null(JavaScriptExtractor.Normalize(null));
    }

    [Fact]
    public async Task Cookies_AreSeededReadAndClearedByDomain()
    {
        var webView = new WebKit.WKWebView();
        var expires = new DateTimeOffset(2031, 5, 6, 7, 8, 9, TimeSpan.Zero);
        await CookieExtractor.SetCookiesAsync(webView,
        [
            new AuthBrokerCookie { Name = "session", Value = "s1", Domain = "login.example.com" },
            new AuthBrokerCookie { Name = "remember", Value = "r1", Domain = ".example.com", Path = "/app", Expires = expires, Secure = true },
            new AuthBrokerCookie { Name = "tracker", Value = "t1", Domain = "ads.example.net" },
            new AuthBrokerCookie { Name = "nodomain", Value = "x" },
        ]);

        Assert.Equal("true", await CookieExtractor.PresentAsync(webView, "session"));
        Assert.Null(await CookieExtractor.PresentAsync(webView, "nodomain"));

        var exported = System.Text.Json.JsonSerializer.Deserialize<List<AuthBrokerCookie>>(
            (await CookieExtractor.AllAsJsonAsync(webView, ["example.com"]))!, AuthBrokerJson.Options)!;
        Assert.Equal(["remember", "session"], exported.Select(c => c.Name).Order());
        var remember = exported.Single(c => c.Name == "remember");
        Assert.Equal(("r1", "/app", expires, true), (remember.Value, remember.Path, remember.Expires, remember.Secure));
        Assert.Null(exported.Single(c => c.Name == "session").Expires);
        // A cookie set for the parent domain is exported for a sign-in on its subdomain.
        Assert.Contains("remember", await CookieExtractor.AllAsJsonAsync(webView, ["sso.example.com"]));
        Assert.Null(await CookieExtractor.AllAsJsonAsync(webView, []));

        await CookieExtractor.ClearSessionCookiesByDomainAsync(webView, "example.com");
        Assert.Null(await CookieExtractor.AllAsJsonAsync(webView, ["example.com"]));
        Assert.Contains("tracker", await CookieExtractor.AllAsJsonAsync(webView, ["example.net"]));
    }
}
