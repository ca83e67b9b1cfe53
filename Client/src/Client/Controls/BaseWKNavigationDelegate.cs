/*
 * Decides what the embedded WebKit views do with each navigation response, navigation action and
 * server-trust challenge. A response is allowed, or turned into a download when it looks like a
 * file payload or WebKit cannot display its MIME type. An action is downloaded, routed to the
 * app's internal navigator, allowed, or handed to the macOS open command for schemes WebKit does
 * not handle. Each method ends by calling its WebKit completion handler once, from a finally
 * block.
 */
using AppKit;

using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

using Foundation;

using Security;

using System;
using System.Diagnostics;
using System.Threading.Channels;

using WebKit;

namespace Client.Controls;

public class BaseWKNavigationDelegate : WKNavigationDelegate
{
    public BaseWKNavigationDelegate()
    {
    }

    public override void DecidePolicy (WKWebView webView, WKNavigationResponse navigationResponse, Action<WKNavigationResponsePolicy> decisionHandler)
    {
        WKNavigationResponsePolicy policy = WKNavigationResponsePolicy.Allow;

        try
        {
            // Workaround to catch downloads on Mac Blazor
            // Also, "Download (2 & 3).min.js" causes an infinite loop if not ignored
            var requestFileName = navigationResponse.Response?.Url?.LastPathComponent ?? string.Empty;
            var responseFileName = navigationResponse.Response?.SuggestedFilename ?? string.Empty;
            // Example: a request path ending in download whose suggested filename is report.pdf
            // becomes a download, while a suggested name of page.html, or of download itself,
            // falls through to the MIME check.
            if (requestFileName == "download" && !responseFileName.EndsWith(".htm") && !responseFileName.EndsWith(".html") && requestFileName != responseFileName)
            {
                policy = WKNavigationResponsePolicy.Download;
                // The return still runs the finally block, so the handler receives Download.
                return;
            }

            if (navigationResponse.CanShowMimeType)
            {
                policy = WKNavigationResponsePolicy.Allow;
            }
            else
            {
                policy = WKNavigationResponsePolicy.Download;
            }
        }
        finally
        {
            // Calling the handler in finally means WebKit always gets an answer, even when reading
            // the response throws.
            decisionHandler(policy);
        }
    }

    public override void DecidePolicy (WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler)
    {
        WKNavigationActionPolicy policy = WKNavigationActionPolicy.Allow;

        try
        {
            bool shouldPerformDownload = false;
            // ShouldPerformDownload is read only on macOS 11.3 or later; older systems keep false
            // and go through URL routing.
            if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur11_3)
            {
                shouldPerformDownload = navigationAction.ShouldPerformDownload;
            }
            
            if (shouldPerformDownload)
            {
                policy = WKNavigationActionPolicy.Download;
            }
            else
            {
                NSUrl url = navigationAction.Request.Url;

                // When the internal navigation manager claims an absolute URL, the app opens it on
                // the current UI engine and the web view's own navigation is cancelled.
                if (Uri.TryCreate(url.ToString(), UriKind.Absolute, out var uri) && NavigationInternalManager.IsInternal(uri))
                {
                    NavigationInternalManager.Navigate(EngineCurrencyManager.CurrentUIEngine, uri);
                    policy = WKNavigationActionPolicy.Cancel;
                }
                else if (url.Scheme == null || WKWebView.HandlesUrlScheme(url.Scheme))
                {
                    policy = WKNavigationActionPolicy.Allow;
                }
                else
                {
                    // Other schemes are passed to the open command as a single argument, with
                    // stderr redirected so its message can be shown to the user.
                    using var p = new Process
                    {
                        StartInfo = {
                            FileName = "open",
                            UseShellExecute = false,
                            RedirectStandardError = true
                        }
                    };
                    p.StartInfo.ArgumentList.Add(url.ToString());

                    try
                    {
                        p.Start();
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex);
                    }

                    string errOut = p.StandardError.ReadToEnd();

                    if (!string.IsNullOrEmpty(errOut))
                    {
                        UIManager.ShowErrorMessage(errOut);
                    }

                    // The web view never loads these URLs itself.
                    policy = WKNavigationActionPolicy.Cancel;
                }
            }
        }
        finally
        {
            decisionHandler(policy);
        }
    }

    public override void DidReceiveAuthenticationChallenge(WKWebView webView, NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
    {
        NSUrlSessionAuthChallengeDisposition disposition = NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling;
        NSUrlCredential credential = null;

        try
        {
            // Only server-trust challenges are answered here; client certificates and other
            // methods get default handling.
            if (challenge.ProtectionSpace.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodServerTrust)
            {
                SecTrust serverTrust = challenge.ProtectionSpace.ServerSecTrust;

                if (serverTrust != null)
                {
                    // A trust that evaluates successfully is accepted as the credential; a failed
                    // evaluation leaves default handling in place.
                    if (serverTrust.Evaluate(out NSError _))
                    {
                        credential = NSUrlCredential.FromTrust(serverTrust);
                        disposition = NSUrlSessionAuthChallengeDisposition.UseCredential;
                    }
                }
                else
                {
                    UIService.Invoke(() => LogManager.LogSilentError($"Authentication challenge with method {challenge.ProtectionSpace.AuthenticationMethod} failed: No Server Trust"));
                }
            }
        }
        finally
        {
            completionHandler(disposition, credential);
        }
    }
}
