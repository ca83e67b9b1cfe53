/*
 * Handles WebKit frames whose provisional load failed. For an untrusted-server-certificate
 * failure, it reads the failing URL from the error's user info. If certificate errors are set to
 * be ignored, or the user picks Continue in a prompt naming the host, it opens a separate
 * NSUrlConnection to that URL through ConnectionDelegate. That delegate answers the server-trust
 * challenge with the server's own trust, reloads the URL in the original frame on the first
 * response, and cancels the connection. Other URL-domain failures are logged and can also be shown
 * with their error-code name.
 */
using System;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using WebKit;

namespace Client.Controls
{
    public class BaseWebFrameLoadDelegate : WebFrameLoadDelegate
    {
        /// <summary>
        /// Set through Initialize; when true, untrusted-certificate failures skip the prompt and go
        /// straight to the retry connection.
        /// </summary>
        private bool _ignoreCertificateError;
        private bool _showErrorMessage;

        public BaseWebFrameLoadDelegate(bool ignoreCertificateErrors, bool showErrorMessage = true)
        {
            Initialize(ignoreCertificateErrors, showErrorMessage);
        }

        /// <summary>
        /// Both flags stay false until Initialize is called.
        /// </summary>
        protected BaseWebFrameLoadDelegate()
        {

        }

        public override void FailedProvisionalLoad(WebKit.WebView webView, NSError error, WebFrame frame)
        {
            // A null error and any error outside NSUrlErrorDomain are ignored without logging.
            if (error != null)
            {
                if (error.Domain == NSError.NSUrlErrorDomain)
                {
                    if ((int)error.Code == (int)AppkitConstants.NSURLError.ServerCertificateUntrusted)
                    {
                        var userInfo = error.UserInfo;
                        // The host stays empty when the user info lacks the failing-URL key, so
                        // the prompt names no host. With no URL, the retry is skipped even after
                        // Continue.
                        string host = string.Empty;
                        NSUrl url = null;

                        if (userInfo != null)
                        {
                            if (userInfo.ContainsKey(new NSString("NSErrorFailingURLKey")))
                            {
                                url = userInfo.ObjectForKey(new NSString("NSErrorFailingURLKey")) as NSUrl;
                                if (url != null)
                                {
                                    host = url.Host;
                                }
                            }
                        }

                        if (_ignoreCertificateError ||
                            UIService.ShowYesNoCancelMessage(null, string.Format(MsgResources.TheIdentityOfTheWebsiteCantBeVerified, host), UIResources.butContinue, UIResources.butCancel, string.Empty, error.LocalizedDescription + " " + error.LocalizedRecoverySuggestion) == System.Windows.Forms.DialogResult.Yes)
                        {
                            if (url != null)
                            {
                                var request = NSUrlRequest.FromUrl(url);
                                var tempDelegate = new ConnectionDelegate(url, frame);
                                var connection = new NSUrlConnection(request, tempDelegate);
                                // The delegate is built before the connection exists, so it gets
                                // the connection's Cancel afterwards and calls it once a response
                                // arrives.
                                tempDelegate.CancelConnection = connection.Cancel;
                                connection.Start();
                            }
                        }
                    }
                    else
                    {
                        LogManager.LogError(string.Format("FailedProvisionalLoad:  {0} : {1}", error.Code, error.LocalizedDescription));

                        if (_showErrorMessage)
                        {
                            // Codes not defined in AppkitConstants.NSURLError are shown as
                            // Unknown, and the raw code still follows in parentheses.
                            var codeString = Enum.IsDefined(typeof(AppkitConstants.NSURLError), (int)error.Code) ? ((AppkitConstants.NSURLError)(int)error.Code).ToString() : "Unknown";
                            var result = UIService.ShowErrorMessage(string.Format("{0}\nError code:\n{1} ({2})", error.LocalizedDescription, codeString, error.Code));
                        }
                    }
                }
            }
        }

        protected void Initialize(bool ignoreCertificateError, bool showErrorMessage = true)
        {
            _ignoreCertificateError = ignoreCertificateError;
            _showErrorMessage = showErrorMessage;
        }

        private class ConnectionDelegate : NSUrlConnectionDelegate
        {
            private readonly NSUrl _url;
            private readonly WebFrame _frame;
            /// <summary>
            /// Assigned by the creator after construction; while it is null, the connection is not
            /// cancelled after the frame reload.
            /// </summary>
            private Action _cancelConnection;

            public ConnectionDelegate(NSUrl url, WebFrame frame)
            {
                _url = url;
                _frame = frame;
            }

            public Action CancelConnection
            {
                get { return _cancelConnection; }
                set { _cancelConnection = value; }
            }

            [Export("connection:didReceiveResponse:")]
            public void DidReceiveResponse(NSUrlConnection connection, NSUrlResponse response)
            {
                if (_url != null)
                {
                    if (_frame != null)
                    {
                        // The reload goes through the frame, not through this connection; the
                        // connection's own response data is not used.
                        var request = NSUrlRequest.FromUrl(_url);
                        _frame.LoadRequest(request);
                    }
                }

                if (_cancelConnection != null)
                {
                   _cancelConnection();
                }
            }

            public override void WillSendRequestForAuthenticationChallenge(NSUrlConnection connection, NSUrlAuthenticationChallenge challenge)
            {
                LogManager.LogInfo(string.Format("WillSendRequestForAuthenticationChallenge:  {0}", challenge.ProtectionSpace.AuthenticationMethod));

                // Only server-trust challenges are answered here, using a credential built from
                // the protection space's trust object; every other authentication method gets
                // default handling.
                if (challenge.ProtectionSpace.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodServerTrust)
                {
                    var trust = challenge.ProtectionSpace.ServerSecTrust;
                    if (trust != null)
                    {
                        var credential = NSUrlCredential.FromTrust(trust);
                        challenge.Sender.UseCredential(credential, challenge);
                    }
                    else
                    {
                        // When the trust is missing, no credential is sent and the failure is only
                        // logged through UIService.Invoke.
                        UIService.Invoke(() => { LogManager.LogSilentError(string.Format("Failed to retrieve trust certificate:  {0}", challenge.ProtectionSpace.AuthenticationMethod), true); });
                    }
                }
                else
                {
                    challenge.Sender.PerformDefaultHandling(challenge);
                }
            }
        }
    }
}
