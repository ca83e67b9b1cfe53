/*
 * Loads a URL in an offscreen web view and runs a field discovery script until it reports success,
 * then hands the result back as a Task. When the page finishes loading, the script runs once right
 * away and a GLib timer repeats it every 2.5 s. A 30 s timeout, a load failure, a successful
 * script message or running out of attempts all end through Complete. Complete resolves the task
 * once and schedules teardown on the idle loop. All the state lives in locals shared by the nested
 * handlers.
 */
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Results;
using GLib;
using Gtk;

namespace Client.Helpers
{
    internal static class WebFieldDiscoveryHelper
    {
        /// <summary>
        /// AttemptDelay and Timeout are GLib timer intervals in milliseconds.
        /// </summary>
        private const uint AttemptDelay = 2500;
        private const int MaxAttempts = 5;
        private const uint Timeout = 30000;

        public static Task<WebBrowserFieldDiscoveryResult> DiscoverAsync(
            string url,
            bool ignoreCertificateErrors)
        {
            // RunContinuationsAsynchronously keeps code that awaits the task from running inline
            // inside TrySetResult, and so inside a web view or timer callback.
            var completionSource = new TaskCompletionSource<WebBrowserFieldDiscoveryResult>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            var host = new OffscreenWindow();
            var webView = new Client.Views.Controls.WebView(enable: true, ignoreSSLErrors: ignoreCertificateErrors);
            // lastResult keeps the latest parsed script result. completed guards every path so
            // that the task is resolved and the teardown queued only once.
            WebBrowserFieldDiscoveryResult lastResult = null;
            var attempts = 0;
            var retryScheduled = false;
            var completed = false;

            // This is the retry step, and its return value keeps the GLib timer alive. After a
            // load finishes, the attempts run at 0, 2.5, 5, 7.5 and 10 s. At the 12.5 s tick
            // attempts is 5, so it completes with lastResult and returns false, which stops the
            // timer.
            bool DiscoverFields()
            {
                if (completed)
                {
                    return false;
                }

                if (attempts >= MaxAttempts)
                {
                    Complete(lastResult);
                    return false;
                }

                attempts++;
                webView.ExecuteJavaScript(WebBrowserManager.BuildFieldDiscoveryScript());
                return true;
            }

            // Because this returns false, the 30 s timeout fires at most once. It only logs when
            // discovery has not already ended.
            bool Timed()
            {
                if (completed)
                {
                    return false;
                }

                IServiceExtensions.Instance.LogDebug(
                    "DiscoverAsync - web login field discovery timed out.",
                    DebugLevel.Error);
                Complete(lastResult);
                return false;
            }

            // Unhooks all handlers, unregisters the script handlers, removes and disposes the view
            // and destroys the host. It runs from the idle loop, so the view is not torn down
            // inside the handler that called Complete. Returning false runs it only once.
            bool Removed()
            {
                webView.OnScriptMessageReceivedHandler -= WebViewOnScriptMessageReceived;
                webView.OnLoadChanged -= WebViewOnLoadChanged;
                webView.OnLoadFailed -= WebViewOnLoadFailed;
                webView.UnregisterAllScriptMessageHandlers();
                host.Remove(webView);
                webView.Dispose();
                host.Destroy();
                return false;
            }

            void Complete(WebBrowserFieldDiscoveryResult result)
            {
                if (completed)
                {
                    return;
                }

                completed = true;
                GLib.Idle.Add(Removed);
                // A null or unsuccessful result resolves the task with null, so callers see either
                // a successful result or null.
                completionSource.TrySetResult(result is { Success: true } ? result : null);
            }

            // Messages that do not parse are ignored. A parsed but unsuccessful result is stored
            // in lastResult, and the timer keeps retrying.
            void WebViewOnScriptMessageReceived(nint manager, nint result)
            {
                var message = Client.Views.Controls.WebView.GetJavascriptResultMessage(result);
                var fieldResult = WebBrowserManager.ParseFieldDiscoveryResult(message);
                if (fieldResult == null)
                {
                    return;
                }

                lastResult = fieldResult;
                if (fieldResult.Success)
                {
                    Complete(fieldResult);
                }
            }

            // Only the load-finished event matters here. A later load-finished resets the count
            // and runs the script again, but only the first one schedules the retry timer.
            bool WebViewOnLoadChanged(nint view, Client.Views.Controls.WebView.WebKitLoadEvent loadEvent, nint userData)
            {
                if (loadEvent != Client.Views.Controls.WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
                {
                    return false;
                }

                attempts = 0;
                DiscoverFields();
                if (!retryScheduled)
                {
                    retryScheduled = true;
                    GLib.Timeout.Add(AttemptDelay, DiscoverFields);
                }

                return false;
            }

            // A failed load ends discovery at once with null, without waiting for the timeout.
            bool WebViewOnLoadFailed(string failedUri, string message)
            {
                IServiceExtensions.Instance.LogDebug(
                    "DiscoverAsync - unable to load " + failedUri + ": " + message,
                    DebugLevel.Error);
                Complete(null);
                return false;
            }

            // The handlers and the script listener are attached before Open so that the first load
            // events are not missed.
            webView.OnScriptMessageReceivedHandler += WebViewOnScriptMessageReceived;
            webView.OnLoadChanged += WebViewOnLoadChanged;
            webView.OnLoadFailed += WebViewOnLoadFailed;
            webView.RegisterScriptMessageHandler("fieldDiscoveryListener");

            host.Add(webView);
            host.ShowAll();

            // The timeout is armed before the load starts, so a page that never finishes loading
            // still resolves the task.
            GLib.Timeout.Add(Timeout, Timed);
            webView.Open(url);

            return completionSource.Task;
        }
    }
}
