using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Daldevel.AuthBroker.Hooks;
using Daldevel.AuthBroker.Sdk;
using Daldevel.AuthBroker.Views;

namespace Daldevel.AuthBroker;

/// <summary>
/// Owns one sign-in window and its hooks for a single session. Closing the window shuts the
/// application down; until a hook resolves, the result stays "user-cancelled".
/// </summary>
internal sealed class BrokerHost
{
    private readonly AuthBrokerRequest request;
    private readonly Dictionary<string, JsonElement> accumulated = new();
    private readonly HashSet<DeclarativeHook> firedOnceHooks = new();
    private readonly HashSet<string> refusedOrigins = new(StringComparer.Ordinal);
    private readonly HashSet<string> visitedHosts = new(StringComparer.Ordinal);
    private readonly System.Uri? startUrl;
    private bool resolved;
    private AuthBrokerWindow? window;

    public AuthBrokerResult Result { get; private set; } = new AuthBrokerResult
        { Ok = false, Error = "user-cancelled", Message = "Window closed before any hook matched." };

    public BrokerHost(AuthBrokerRequest request)
    {
        this.request = request ?? throw new System.ArgumentNullException(nameof(request));
        // An unparsable Url leaves startUrl null, so StartHost is null and hook matching gets no
        // start URL.
        this.startUrl = System.Uri.TryCreate(this.request.Url, System.UriKind.Absolute, out var uri) ? uri : null;
    }

    public AuthBrokerWindow CreateWindow()
    {
        // A zero or negative requested size falls back to 800x720.
        int width = this.request.Window.Width > 0 ? this.request.Window.Width : 800;
        int height = this.request.Window.Height > 0 ? this.request.Window.Height : 720;

        // Requested data store. "global" is the default; "connection" gets a per-host keyed store.
        string mode = string.IsNullOrEmpty(this.request.DataStoreMode) ? "global" : this.request.DataStoreMode;
        string? storeKey = this.request.DataStoreKey;
        if (mode == "connection" && string.IsNullOrEmpty(storeKey))
        {
            storeKey = DeriveDataStoreKeyFromUrl(this.request.Url);
        }

        this.window = new AuthBrokerWindow
        {
            Title = string.IsNullOrEmpty(this.request.Title) ? "Sign in" : this.request.Title,
            Width = width,
            Height = height,
            DataStoreMode = mode,
            DataStoreKey = storeKey,
            TrustedServerCertificates = this.request.TrustedServerCertificates,
            ClientCertificates = this.request.ClientCertificates,
            StartHost = this.startUrl?.Host,
        };
        this.window.Topmost = true;

        // The window is already at its size, so resolve the anchored placement (with the work area)
        // before the first navigation rather than repositioning a visible window afterwards.
        if (this.request.Window is { AnchorX: { } ax, AnchorY: { } ay, AnchorWidth: { } aw, AnchorHeight: { } ah })
        {
            var position = ResolveAnchoredPosition(this.window, new PixelRect(ax, ay, aw, ah), width, height);
            if (position is { } resolvedPosition)
            {
                this.window.WindowStartupLocation = WindowStartupLocation.Manual;
                this.window.Position = resolvedPosition;
            }
        }

        this.window.NavigationStarted += this.OnNavigationStartedSync;
        this.window.NavigationCompleted += this.OnNavigationCompletedAsync;
        this.window.WebMessageReceived += this.OnWebMessageReceivedAsync;
        this.window.Opened += async (_, _) =>
        {
            // ready fires once the window has opened, before the first navigation.
            Program.EmitEventStatic(new AuthBrokerEvent { Event = "ready" });

            try
            {
                // Pre-load cookies are set before the first navigation, so the login page can see
                // them. A failure here still proceeds to navigate.
                if (this.request.PreLoadCookies.Count > 0)
                {
                    await CookieExtractor.SetCookiesAsync(this.window?.NativeWebKitView, this.request.PreLoadCookies)
                        .ConfigureAwait(true);
                }
            }
            catch
            {
                // best-effort pre-state
            }

            this.window?.Navigate(this.request.Url);
        };
        this.window.Closing += (_, e) =>
        {
            // A close before any hook resolved is a cancel. The main window's close ends the app
            // before an await in Closed returns, so the close waits here for the cookie cleanup.
            if (this.resolved)
            {
                return;
            }

            this.resolved = true;
            e.Cancel = true;
            Avalonia.Threading.Dispatcher.UIThread.Post(async () =>
            {
                try
                {
                    await this.ClearManagedSessionCookiesAsync().ConfigureAwait(true);
                }
                catch
                {
                    // best-effort cleanup
                }
                finally
                {
                    this.window?.Close();
                }
            });
        };
        this.window.Closed += (_, _) =>
        {
            // Closing the window ends the application. Result keeps "user-cancelled" unless a hook
            // resolved first.
            if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime lifetime)
            {
                lifetime.Shutdown();
            }
        };

        return this.window;
    }

    // MARK: - Anchored placement

    // Anchoring is expressed in screen coordinates sent on the request. The resolved position is
    // clamped inside the target monitor's work area; when the popup does not fit there no position is
    // returned and the window keeps its default placement.
    private static PixelPoint? ResolveAnchoredPosition(Window window, PixelRect anchor, int width, int height)
    {
        var screen = window.Screens?.ScreenFromBounds(anchor);
        if (screen is null) return null;

        // A non-positive scaling is treated as 1.0 so the pixel size never collapses to zero.
        double scaling = screen.Scaling > 0 ? screen.Scaling : 1.0;
        var workingArea = screen.WorkingArea;
        // Width and height are logical units, so they are scaled to device pixels. For example,
        // 800x720 at scaling 1.5 becomes 1200x1080.
        var requested = PixelSize.FromSize(new Size(width, height), scaling);
        // This check also keeps the Math.Clamp bounds ordered. Without it, Right - Width could
        // fall below X, and Math.Clamp throws when min exceeds max.
        if (workingArea.Width < requested.Width || workingArea.Height < requested.Height) return null;

        // The window is centred on the anchor. For example, an anchor at (100,100) sized 1000x800
        // with an 800x720 window gives x = 100 + 100 = 200 and y = 100 + 40 = 140, before
        // clamping.
        int x = anchor.X + ((anchor.Width - requested.Width) / 2);
        int y = anchor.Y + ((anchor.Height - requested.Height) / 2);
        // The clamp keeps the whole window inside the work area. An anchor near a screen edge
        // shifts the window inward rather than letting it spill over.
        return new PixelPoint(
            System.Math.Clamp(x, workingArea.X, workingArea.Right - requested.Width),
            System.Math.Clamp(y, workingArea.Y, workingArea.Bottom - requested.Height));
    }

    // MARK: - Hook processing

    private async Task<bool> ApplyHookOutcomeAsync(DeclarativeHook hook, Dictionary<string, JsonElement> extracted)
    {
        // Gate before running injectScript/navigateTo, not after.
        if (!string.IsNullOrEmpty(hook.RequireExtract) && !extracted.ContainsKey(hook.RequireExtract!))
        {
            // Required extraction missing: leave the hook unfired for a retry.
            return false;
        }

        // A declared extraction produced nothing: do not run the chained step either.
        if (hook.Extract.Count == 0 || extracted.Count > 0)
        {
            if (!string.IsNullOrEmpty(hook.InjectScript) && this.window is { } injectWindow)
            {
                await JavaScriptExtractor.EvaluateAsync(injectWindow.WebView, hook.InjectScript!).ConfigureAwait(true);
                // The hook counts as fired only when a window existed to run the script.
                MarkFired(hook);
            }

            if (!string.IsNullOrEmpty(hook.NavigateTo))
            {
                string target = hook.NavigateTo!;
                MarkFired(hook);
                // The navigation is posted instead of being started inside the current navigation
                // or message handler. Returning true ends hook processing for this event.
                Avalonia.Threading.Dispatcher.UIThread.Post(() => this.window?.Navigate(target));
                return true;
            }
        }

        if (string.Equals(hook.Outcome, "accumulate", System.StringComparison.OrdinalIgnoreCase))
        {
            foreach (var kvp in extracted)
            {
                this.accumulated[kvp.Key] = kvp.Value;
            }
            // Seeding accumulated values counts as fired.
            if (extracted.Count > 0)
            {
                MarkFired(hook);
            }

            // Returning false lets later hooks in the same pass see the event.
            return false;
        }

        bool isSuccess = string.Equals(hook.Outcome, "success", System.StringComparison.OrdinalIgnoreCase);

        // success with empty extracted is a spurious match (e.g. cookie not yet set); stay open and retry.
        // failure always resolves so the CLI can show an error.
        if (isSuccess && extracted.Count == 0)
        {
            // No MarkFired here, so a once hook can still retry on a later navigation.
            return false;
        }

        await this.ResolveAsync(extracted, isSuccess).ConfigureAwait(true);
        return true;
    }

    // Clears the managed store's session cookies when PersistRequiresKeep is on. Called on every
    // result path so routine failed/cancelled sign-ins cannot leave session cookies behind.
    private async Task ClearManagedSessionCookiesAsync()
    {
        // Nothing is cleared unless keep is required and at least one session cookie domain is
        // declared.
        if (!this.request.PersistRequiresKeep || this.request.SessionCookieDomains.Count == 0)
        {
            return;
        }

        foreach (var domain in this.request.SessionCookieDomains)
        {
            await CookieExtractor.ClearSessionCookiesByDomainAsync(this.window?.NativeWebKitView, domain)
                .ConfigureAwait(true);
        }
    }

    // Domains a cookie export filters on: the declared CookieDomains merged with every host this
    // sign-in actually visited.
    private List<string> CookieExportDomains()
    {
        var domains = System.Linq.Enumerable.ToList(this.request.CookieExportDomains);
        foreach (var visited in this.visitedHosts)
        {
            // Visited hosts that are already declared are not added twice. The comparison is
            // ordinal, as in visitedHosts.
            if (!domains.Contains(visited))
            {
                domains.Add(visited);
            }
        }

        return domains;
    }

    private Uri? CurrentUri()
    {
        try
        {
            // The native view's URL is preferred; the WebView Source is the fallback. Any failure
            // while reading them yields null, and the hooks then judge the message with a null
            // origin.
            var current = this.window?.NativeWebKitView?.Url?.AbsoluteString ?? this.window?.WebView.Source?.ToString();
            return System.Uri.TryCreate(current, System.UriKind.Absolute, out var uri) ? uri : null;
        }
        catch
        {
            // never let it throw.
            return null;
        }
    }

    // An unhandled exception in a navigation/handler async void resolves the result as failed instead
    // of leaving the host waiting on a window that never closes.
    private void FailFromUnhandledHandler(Exception ex, string url)
    {
        Program.EmitEventStatic(new AuthBrokerEvent
        {
            Event = "log",
            Url = RedactUrl(url),
            Message = "handler-error: " + ex.GetType().Name,
        });
        // The log event is emitted even after resolution. Only the first resolution may set
        // Result.
        if (this.resolved)
        {
            return;
        }

        // The flag is set before Close is posted, so any handler still in flight sees resolved and
        // returns without overwriting Result.
        this.resolved = true;
        this.Result = new AuthBrokerResult { Ok = false, Error = "navigation-error", Message = null };
        Avalonia.Threading.Dispatcher.UIThread.Post(() => this.window?.Close());
    }

    private bool IsUrlMatch(DeclarativeHook hook, Uri? uri)
    {
        if (UrlMatchHook.Matches(hook, uri, this.startUrl))
        {
            return true;
        }

        // Diagnose targeted divergence only: Origins refusal (once per hook-and-host)
        // and matches outside the path (once per hook).
        if (uri is not null && uri.IsAbsoluteUri)
        {
            string host = AuthBrokerHookScope.NormalizeHost(uri.Host);
            // The set's Add returns false for a key already logged. Each origin refusal is
            // therefore logged once per hook and host, and each outside-the-path match once per
            // hook.
            if (!UrlMatchHook.IsOriginAllowed(hook, uri, this.startUrl) && this.refusedOrigins.Add($"origin:{HookLabel(hook)}:{host}"))
            {
                Log($"hook skipped: {host} is not a declared origin for this sign-in (hook {HookLabel(hook)})");
            }
            else if (UrlMatchHook.MatchesOutsidePathOnly(hook, uri) && this.refusedOrigins.Add($"query:{HookLabel(hook)}"))
            {
                Log($"pattern '{hook.Pattern}' matched only outside the path (authority or query) and was ignored");
            }
        }

        return false;
    }

    private void Log(string message)
    {
        try
        {
            Program.EmitEventStatic(new AuthBrokerEvent { Event = "log", Message = message });
        }
        catch
        {
            // diagnostics must never affect flow
        }
    }

    private void MarkFired(DeclarativeHook hook)
    {
        if (hook.Once)
        {
            this.firedOnceHooks.Add(hook);
        }
    }

    private async void OnNavigationCompletedAsync(object? sender, string urlString)
    {
        try
        {
            await this.OnNavigationCompletedCoreAsync(urlString).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            this.FailFromUnhandledHandler(ex, urlString);
        }
    }

    private async Task OnNavigationCompletedCoreAsync(string urlString)
    {
        // Events that arrive after resolution are ignored, so they never emit further events or
        // run hooks.
        if (this.resolved)
        {
            return;
        }

        Program.EmitEventStatic(new AuthBrokerEvent { Event = "navigated", Url = RedactUrl(urlString) });
        var parsed = System.Uri.TryCreate(urlString, System.UriKind.Absolute, out var uri) ? uri : null;
        this.RecordVisitedHost(parsed);

        await this.ProcessHooksAsync("navigation-completed", d => this.IsUrlMatch(d, parsed), async extraction =>
            await this.RunExtractionAsync(extraction, parsed).ConfigureAwait(true))
            .ConfigureAwait(true);
    }

    // Pre-navigation event for hooks declared with "on": "navigation-started".
    private void OnNavigationStartedSync(object? sender, AuthBrokerNavigationStartingEventArgs e)
    {
        try
        {
            if (this.resolved)
            {
                return;
            }

            string url = e.Request.ToString();
            Program.EmitEventStatic(new AuthBrokerEvent { Event = "navigating", Url = RedactUrl(url) });

            foreach (var hook in this.request.Hooks)
            {
                if (!IsHookTrigger(hook, "navigation-started") || !IsHookOriginDeclared(hook) || !IsUrlMatch(hook, e.Request))
                {
                    continue;
                }

                var extracted = ExtractFromUrl(hook, e.Request);
                bool isSuccess = string.Equals(hook.Outcome, "success", System.StringComparison.OrdinalIgnoreCase);

                // Pre-navigation hooks only read URL-derived values. success with an empty extraction is
                // a spurious match (e.g. cookie-only destination URL): let the navigation proceed and
                // let the post-navigation path retry rather than abandoning in-flight auth.
                if (isSuccess && extracted.Count == 0)
                {
                    // This uses break, not continue, so no later navigation-started hook is tried
                    // for this navigation either.
                    break;
                }

                if (hook.CancelNavigation)
                {
                    // Cancel must be set synchronously inside the event. It cannot be set from the
                    // posted continuation below.
                    e.Cancel = true;
                }

                if (isSuccess && this.request.ExportCookiesOnSuccess)
                {
                    // The dictionary is captured for the deferred resolve. The loop breaks right
                    // after, so it is not modified in the meantime.
                    var toResolve = extracted;
                    // The cookie export is asynchronous and this handler is synchronous, so the
                    // resolve runs later on the UI thread. Its exceptions are caught there because
                    // nothing awaits it.
                    Avalonia.Threading.Dispatcher.UIThread.Post(async () =>
                    {
                        try
                        {
                            await this.ResolveAsync(toResolve, isSuccess).ConfigureAwait(true);
                        }
                        catch (Exception ex)
                        {
                            this.FailFromUnhandledHandler(ex, string.Empty);
                        }
                    });
                }
                else
                {
                    this.Resolve(extracted, isSuccess);
                }
                break;
            }
        }
        catch (Exception ex)
        {
            this.FailFromUnhandledHandler(ex, e.Request?.ToString() ?? string.Empty);
        }
    }

    private async void OnWebMessageReceivedAsync(object? sender, string body)
    {
        try
        {
            await this.OnWebMessageReceivedCoreAsync(body).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            this.FailFromUnhandledHandler(ex, string.Empty);
        }
    }

    private async Task OnWebMessageReceivedCoreAsync(string body)
    {
        if (this.resolved)
        {
            return;
        }

        // Accept only messages carrying the launch nonce, then validate the receive URL and payload
        // again inside the hooks.
        string payload = string.Empty;
        // On success, TryUnwrap writes the unwrapped body into payload. A missing or wrong nonce
        // stops the message before any hook sees it.
        if (!AuthBrokerWebMessage.TryUnwrap(this.request.MessageNonce, body, out payload))
        {
            Program.EmitEventStatic(new AuthBrokerEvent
            {
                Event = "log",
                Message = "web-message rejected: missing or wrong launch nonce",
            });
            return;
        }

        var origin = this.CurrentUri();
        await this.ProcessHooksAsync(
            "web-message",
            // WebMessage hooks scope only by the receive origin; the pattern is matched against the message body.
            hook => UrlMatchHook.IsOriginAllowed(hook, origin, this.startUrl)
                && (string.Equals(hook.Pattern, "*", System.StringComparison.Ordinal)
                    || payload.Contains(hook.Pattern, System.StringComparison.Ordinal)),
            extraction => string.Equals(extraction.Kind, "message", System.StringComparison.Ordinal)
                ? Task.FromResult<string?>(payload)
                : this.RunExtractionAsync(extraction, origin))
            .ConfigureAwait(true);
    }

    private async Task ProcessHooksAsync(string trigger, System.Func<DeclarativeHook, bool> isMatch,
        System.Func<HookExtraction, Task<string?>> extractValue)
    {
        foreach (var hook in this.request.Hooks)
        {
            if (!IsHookTrigger(hook, trigger) || !IsHookOriginDeclared(hook) || !isMatch(hook))
            {
                continue;
            }

            // A once hook is skipped only after MarkFired has recorded it. A hook that was not
            // marked can match again on a later event.
            if (hook.Once && this.firedOnceHooks.Contains(hook))
            {
                continue;
            }

            this.Log($"hook matched: trigger={trigger}, pattern={(string.IsNullOrEmpty(hook.UrlPrefix) ? hook.Pattern : "<url-prefix>")}, outcome={hook.Outcome}");
            var extracted = new Dictionary<string, JsonElement>();
            foreach (var extraction in hook.Extract)
            {
                var value = await extractValue(extraction).ConfigureAwait(true);
                if (!string.IsNullOrEmpty(value))
                {
                    // Null or empty values are dropped, so extracted.Count counts only real
                    // results. Two extractions with the same As name keep the later one.
                    extracted[extraction.As] = JsonSerializer.SerializeToElement(value);
                }
            }

            // Hooks run in declared order. The first hook that resolves or navigates stops the
            // loop, while accumulate and retry outcomes let later hooks run.
            if (await this.ApplyHookOutcomeAsync(hook, extracted).ConfigureAwait(true))
            {
                return;
            }
        }
    }

    private void RecordVisitedHost(Uri? uri)
    {
        if (uri is null || !uri.IsAbsoluteUri)
        {
            return;
        }

        // Only http and https hosts are recorded, so other schemes never widen the cookie export
        // domains.
        if (!string.Equals(uri.Scheme, Uri.UriSchemeHttps, System.StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(uri.Scheme, Uri.UriSchemeHttp, System.StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        string host = AuthBrokerHookScope.NormalizeHost(uri.Host);
        // A host that normalizes to an empty string is not recorded.
        if (host.Length > 0)
        {
            this.visitedHosts.Add(host);
        }
    }

    private void Resolve(Dictionary<string, JsonElement> extracted, bool isSuccess)
    {
        if (this.resolved)
        {
            return;
        }

        this.resolved = true;

        if (isSuccess)
        {
            // Merge accumulated values in; per-hook extractions win on collision.
            foreach (var kvp in this.accumulated)
            {
                // TryAdd keeps the per-hook value when a key already exists. Accumulated values
                // only fill gaps.
                extracted.TryAdd(kvp.Key, kvp.Value);
            }
        }

        this.Result = new AuthBrokerResult
        {
            Ok = isSuccess,
            Data = isSuccess ? extracted : null,
            Error = isSuccess ? null : "hook-failure",
            Message = null,
        };

        // Close is posted so it runs after the current handler returns. The finally block still
        // closes the window when cookie clearing throws.
        Avalonia.Threading.Dispatcher.UIThread.Post(async () =>
        {
            try
            {
                await this.ClearManagedSessionCookiesAsync().ConfigureAwait(true);
            }
            catch
            {
                // best-effort cleanup
            }
            finally
            {
                this.window?.Close();
            }
        });
    }

    // Async resolve used on the success path when cookie export must run before window close.
    private async Task ResolveAsync(Dictionary<string, JsonElement> extracted, bool isSuccess)
    {
        // This check skips the export when another path has already resolved, since Resolve would
        // discard the data anyway.
        if (isSuccess && this.request.ExportCookiesOnSuccess && !this.resolved)
        {
            var tokenString = await CookieExtractor.AllAsJsonAsync(this.window?.NativeWebKitView, this.CookieExportDomains()).ConfigureAwait(true);
            if (!string.IsNullOrEmpty(tokenString))
            {
                // The reserved key "__cookies" is written last, so it replaces any extraction that
                // declared the same name.
                extracted["__cookies"] = JsonSerializer.SerializeToElement(tokenString);
            }
        }

        this.Resolve(extracted, isSuccess);
    }

    private async Task<string?> RunExtractionAsync(HookExtraction extraction, Uri? navigationUri)
    {
        if (this.window is null)
        {
            return null;
        }

        return extraction.Kind switch
        {
            "javascript" when !string.IsNullOrEmpty(extraction.Script) =>
                await JavaScriptExtractor.EvaluateAsync(this.window.WebView, extraction.Script!).ConfigureAwait(true),
            "cookie-present" when !string.IsNullOrEmpty(extraction.Name) =>
                await CookieExtractor.PresentAsync(this.window.NativeWebKitView, extraction.Name!).ConfigureAwait(true),
            "cookies-all" =>
                await CookieExtractor.AllAsJsonAsync(this.window.NativeWebKitView, this.CookieExportDomains()).ConfigureAwait(true),
            "url" when navigationUri is not null => navigationUri.ToString(),
            _ => null,
        };
    }

    // Derive a stable per-connection key when dataStoreKey is omitted for datastore=connection.
    private static string? DeriveDataStoreKeyFromUrl(string url)
    {
        // A string that is not an absolute URL is hashed as if it were the host itself. Only a
        // null or empty input yields no key.
        string host = System.Uri.TryCreate(url, System.UriKind.Absolute, out var parsed) ? parsed.Host : url;
        if (string.IsNullOrEmpty(host))
        {
            return null;
        }

        // GUID string built from the first 16 bytes of the host's SHA-256 hash.
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(host.ToLowerInvariant()));
        // Only the first 16 of the 32 hash bytes fit a Guid. The host is lower-cased before
        // hashing, so hosts that differ only in case share one store key.
        return new Guid(bytes[..16]).ToString();
    }

    // Captures url-kind extractions from a URL-based hook (navigation-started) so callers do not
    // have to read the destination URL off the request themselves.
    private static Dictionary<string, JsonElement> ExtractFromUrl(DeclarativeHook hook, Uri uri)
    {
        var extracted = new Dictionary<string, JsonElement>();
        foreach (var extraction in hook.Extract)
        {
            // Only url-kind extractions yield values before navigation. Cookie and script kinds
            // produce nothing here.
            var value = extraction.Kind == "url" ? uri.ToString() : null;
            if (!string.IsNullOrEmpty(value))
            {
                extracted[extraction.As] = JsonSerializer.SerializeToElement(value);
            }
        }

        return extracted;
    }

    // Short label identifying a hook in diagnostics.
    private static string HookLabel(DeclarativeHook hook) =>
        string.IsNullOrEmpty(hook.UrlPrefix) ? "pattern=" + hook.Pattern : "url-prefix";

    // Whether a hook matches the given trigger, per the hook's declared "on" field (default
    // navigation-completed). Only url-match hooks have a trigger surface.
    private static bool IsHookTrigger(DeclarativeHook hook, string expectedTrigger)
    {
        // Hooks of any other type never match a trigger, so they never run.
        if (!string.Equals(hook.Type, "url-match", System.StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        string declared = string.IsNullOrEmpty(hook.On) ? "navigation-completed" : hook.On!;
        return string.Equals(declared, expectedTrigger, System.StringComparison.OrdinalIgnoreCase);
    }

    // A url-match hook must name its origins (url prefix or Hosts). A success hook additionally
    // refuses wildcard host suffixes such as "*.example.com", which are subdomain-wide.
    private static bool IsHookOriginDeclared(DeclarativeHook hook)
    {
        if (!string.IsNullOrEmpty(hook.UrlPrefix))
        {
            return true;
        }

        if (hook.Hosts.Count == 0)
        {
            return false;
        }

        // For example, a success hook listing "*.example.com" is refused, while a failure or
        // accumulate hook may list it.
        return !string.Equals(hook.Outcome, "success", System.StringComparison.OrdinalIgnoreCase) ||
               !hook.Hosts.Exists(host => host.TrimStart().StartsWith("*.", System.StringComparison.Ordinal));
    }

    // Redact a URL for the events stream: scheme/host/path may legitimately fingerprint the IdP, but
    // the query and fragment routinely carry tokens/codes/secrets and are never logged.
    private static string RedactUrl(string? url)
    {
        if (string.IsNullOrEmpty(url) || !System.Uri.TryCreate(url, System.UriKind.Absolute, out var uri))
        {
            return "(invalid-url)";
        }

        string query = uri.Query.Length > 0 ? "?[redacted]" : string.Empty;
        string fragment = uri.Fragment.Length > 0 ? "#[redacted]" : string.Empty;
        return $"{uri.Scheme}://{uri.Host}{uri.AbsolutePath}{query}{fragment}";
    }
}
