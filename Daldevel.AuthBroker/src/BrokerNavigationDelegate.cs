/*
 * Wraps another WebKit navigation delegate so a web view keeps its existing navigation callbacks
 * while this class handles authentication challenges itself. The constructor decides once for each
 * callback whether to forward it. It forwards only when an inner delegate exists and the package
 * delegate responds to the matching Objective-C selector. Policy decisions that are not forwarded
 * are allowed, and other events that are not forwarded are dropped. Server-trust challenges are
 * accepted only for hosts with pinned thumbprints, client-certificate challenges go to
 * BrokerClientCertificateSelector when enabled, and everything else gets default handling.
 */
using Daldevel.AuthBroker.Sdk;
using Foundation;
using Security;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using WebKit;
using ObjCRuntime;
namespace Daldevel.AuthBroker;

internal sealed class BrokerNavigationDelegate : WKNavigationDelegate
{
    private readonly bool clientCertificates;
    private readonly bool forwardCommit;
    private readonly bool forwardDecideAction;
    private readonly bool forwardDecideResponse;
    private readonly bool forwardFailNavigation;
    private readonly bool forwardFailProvisional;
    private readonly bool forwardFinish;
    private readonly bool forwardStartProvisional;
    private readonly IWKNavigationDelegate? inner;
    private readonly string startHost;
    /// <summary>
    /// Maps a normalized host to its pinned certificate thumbprints. Host keys compare ordinally
    /// and thumbprints ignore case, so pins written in lowercase hex still match the uppercase
    /// strings X509Certificate2 produces.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> trustedThumbprintsByHost;

    public BrokerNavigationDelegate(
        NSObject packageDelegate,
        IWKNavigationDelegate? inner,
        IEnumerable<AuthBrokerTrustedCertificate> trustedCertificates,
        bool clientCertificates,
        string startHost)
    {
        this.inner = inner;
        this.clientCertificates = clientCertificates;
        // Normalized the same way as pinned hosts and challenge hosts so later comparisons line
        // up; in this class only the client-certificate selector receives it.
        this.startHost = AuthBrokerHookScope.NormalizeHost(startHost);
        this.trustedThumbprintsByHost = BuildTrustIndex(trustedCertificates);

        // Each flag is fixed here, so selectors the package delegate gains or loses after
        // construction do not change forwarding.
        this.forwardCommit = Forwards(packageDelegate, inner, "webView:didCommitNavigation:");
        this.forwardDecideAction = Forwards(
            packageDelegate,
            inner,
            "webView:decidePolicyForNavigationAction:decisionHandler:");
        this.forwardDecideResponse = Forwards(
            packageDelegate,
            inner,
            "webView:decidePolicyForNavigationResponse:decisionHandler:");
        this.forwardFailNavigation = Forwards(
            packageDelegate,
            inner,
            "webView:didFailNavigation:withError:");
        this.forwardFailProvisional = Forwards(
            packageDelegate,
            inner,
            "webView:didFailProvisionalNavigation:withError:");
        this.forwardFinish = Forwards(packageDelegate, inner, "webView:didFinishNavigation:");
        this.forwardStartProvisional = Forwards(
            packageDelegate,
            inner,
            "webView:didStartProvisionalNavigation:");
    }

    public override void DecidePolicy(
        WKWebView webView,
        WKNavigationAction navigationAction,
        Action<WKNavigationActionPolicy> decisionHandler)
    {
        if (this.forwardDecideAction && this.inner is not null)
        {
            this.inner.DecidePolicy(webView, navigationAction, decisionHandler);
            return;
        }

        // Without a forwarding inner delegate every navigation action is allowed; the handler must
        // still be called so the load can continue.
        decisionHandler(WKNavigationActionPolicy.Allow);
    }

    public override void DecidePolicy(
        WKWebView webView,
        WKNavigationResponse navigationResponse,
        Action<WKNavigationResponsePolicy> decisionHandler)
    {
        if (this.forwardDecideResponse && this.inner is not null)
        {
            this.inner.DecidePolicy(webView, navigationResponse, decisionHandler);
            return;
        }

        decisionHandler(WKNavigationResponsePolicy.Allow);
    }

    public override void DidCommitNavigation(WKWebView webView, WKNavigation navigation)
    {
        if (this.forwardCommit)
        {
            this.inner?.DidCommitNavigation(webView, navigation);
        }
    }

    public override void DidFailNavigation(
        WKWebView webView,
        WKNavigation navigation,
        NSError error)
    {
        if (this.forwardFailNavigation)
        {
            this.inner?.DidFailNavigation(webView, navigation, error);
        }
    }

    public override void DidFailProvisionalNavigation(
        WKWebView webView,
        WKNavigation navigation,
        NSError error)
    {
        if (this.forwardFailProvisional)
        {
            this.inner?.DidFailProvisionalNavigation(webView, navigation, error);
        }
    }

    public override void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
    {
        if (this.forwardFinish)
        {
            this.inner?.DidFinishNavigation(webView, navigation);
        }
    }

    public override void DidReceiveAuthenticationChallenge(
        WKWebView webView,
        NSUrlAuthenticationChallenge challenge,
        Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
    {
        // Starts as default handling so an early exit, an unhandled authentication method or a
        // failed pin leaves the system to judge the challenge normally.
        var disposition = NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling;
        NSUrlCredential? credential = null;
        var space = challenge.ProtectionSpace;

        try
        {
            if (space is null)
            {
                // Returning inside try still runs finally, so the completion handler is called
                // even when there is no protection space.
                return;
            }

            if (space.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodServerTrust)
            {
                credential = this.TryPinnedServerTrust(space, out disposition);
            }
            else if (this.clientCertificates &&
                     space.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodClientCertificate)
            {
                credential = BrokerClientCertificateSelector.TrySelectCredential(
                    challenge,
                    space,
                    this.startHost,
                    out disposition);
            }
        }
        catch
        {
            // An exception from pin checking or client-certificate selection falls back to default
            // handling instead of leaving the challenge unanswered.
            disposition = NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling;
            credential = null;
        }
        finally
        {
            // Runs on every path, exceptions included, so WebKit gets one answer; credential may
            // be null here and the ! only suppresses the nullability warning.
            completionHandler(disposition, credential!);
        }
    }

    public override void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation)
    {
        if (this.forwardStartProvisional)
        {
            this.inner?.DidStartProvisionalNavigation(webView, navigation);
        }
    }

    /// <summary>
    /// Null input counts as empty. Entries whose host normalizes to empty, or whose thumbprint is
    /// blank, are skipped. Several entries for one host merge into one set: two pins for
    /// example.com give one key holding two thumbprints.
    /// </summary>
    private static Dictionary<string, HashSet<string>> BuildTrustIndex(
        IEnumerable<AuthBrokerTrustedCertificate> trustedCertificates)
    {
        var result = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);

        foreach (var trusted in trustedCertificates ?? [])
        {
            var host = AuthBrokerHookScope.NormalizeHost(trusted?.Host);
            if (host.Length == 0 || string.IsNullOrWhiteSpace(trusted!.Thumbprint))
            {
                continue;
            }

            if (!result.TryGetValue(host, out var thumbprints))
            {
                thumbprints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                result[host] = thumbprints;
            }

            // Trimmed so stray whitespace around a configured pin does not prevent a match.
            thumbprints.Add(trusted.Thumbprint.Trim());
        }

        return result;
    }

    /// <summary>
    /// True only when both delegates exist and the package delegate implements the selector.
    /// </summary>
    private static bool Forwards(
        NSObject packageDelegate,
        IWKNavigationDelegate? inner,
        string selector)
    {
        return inner is not null &&
               packageDelegate is not null &&
               packageDelegate.RespondsToSelector(new Selector(selector));
    }

    /// <summary>
    /// Accepts either the SHA-1 thumbprint or the SHA-256 hash of the leaf, both as hex without
    /// separators, so a pin may be given in either form.
    /// </summary>
    private static bool IsPinnedThumbprint(HashSet<string> thumbprints, X509Certificate2 certificate)
    {
        return thumbprints.Contains(certificate.Thumbprint) ||
               thumbprints.Contains(certificate.GetCertHashString(
                   System.Security.Cryptography.HashAlgorithmName.SHA256));
    }

    /// <summary>
    /// Yields a credential with UseCredential only when three checks pass: the host is pinned, the
    /// leaf matches a pin, and the trust re-evaluates with that leaf as its sole anchor. Any other
    /// outcome returns null with default handling.
    /// </summary>
    private NSUrlCredential? TryPinnedServerTrust(
        NSUrlProtectionSpace space,
        out NSUrlSessionAuthChallengeDisposition disposition)
    {
        disposition = NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling;

        var host = AuthBrokerHookScope.NormalizeHost(space.Host);
        // Hosts without pins are not judged here, so normal system validation still applies to
        // them.
        if (host.Length == 0 || !this.trustedThumbprintsByHost.TryGetValue(host, out var thumbprints))
        {
            return null;
        }

        var trust = space.ServerSecTrust;
        if (trust is null || trust.Count == 0)
        {
            return null;
        }

        // Index 0 of a SecTrust chain is the server's leaf certificate.
        var leaf = trust[0];
        using var certificate = X509CertificateLoader.LoadCertificate(leaf.DerData.ToArray());
        if (!IsPinnedThumbprint(thumbprints, certificate))
        {
            return null;
        }

        // A basic X.509 policy with the leaf as the only anchor lets evaluation succeed for the
        // pinned certificate even if it is self-signed or absent from the system store. The
        // binding to a host comes from the per-host pin lookup above, not from this policy.
        using var policy = SecPolicy.CreateBasicX509Policy();
        trust.SetPolicy(policy);
        trust.SetAnchorCertificates([leaf]);
        trust.SetAnchorCertificatesOnly(true);

        // Evaluation can still fail, for example on a certificate outside its validity period, and
        // the challenge then falls back to default handling.
        if (!trust.Evaluate(out _))
        {
            return null;
        }

        disposition = NSUrlSessionAuthChallengeDisposition.UseCredential;
        return NSUrlCredential.FromTrust(trust);
    }
}
