using System;
using System.Net;
using System.Text;
using Daldevel.RemoteDesktopManager.Services;
using Dropbox.Api;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The Dropbox sign-in the waiting dialog runs: the browser opens Dropbox's authorize page; with a redirect, the
    /// page hands the access token back to a listener on this machine, otherwise Dropbox shows a code the user pastes.
    /// </summary>
    public static partial class DropBoxManager
    {
        private const string RedirectUri = "http://127.0.0.1:52475/";

        /// <summary>
        /// Takes the sign-in's redirect; a new one after each close, so the next sign-in can start it again.
        /// </summary>
        public static HttpListener HttpListener { get; private set; } = CreateHttpListener();

        public static void SendAuthorizationRequest(PKCEOAuthFlow oAuthFlow, bool redirect)
        {
            var apiKey = ServiceContainer.Resolve<IDropBoxService>()?.ApiKey;
            var uri = redirect
                ? DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Token, apiKey, new Uri(RedirectUri))
                : DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Code, apiKey, null);
            TrackingManager.OpenUrl(uri.ToString());
        }

        /// <summary>
        /// Dropbox puts the token in the redirect's fragment, which the browser keeps to itself: the first answer is a
        /// page that loads the address again with the fragment as its query, and that second request sets
        /// DropboxAccessToken. Ends when the token is read or the listener is closed.
        /// </summary>
        public static void HandleOAuth2Redirect(PKCEOAuthFlow oAuthFlow)
        {
            while (HttpListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = HttpListener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                var query = context.Request.Url?.Query.TrimStart('?');
                var hasToken = !string.IsNullOrEmpty(query) && query.Contains("access_token=");
                var page = hasToken
                    ? "<html><body></body></html>"
                    : "<html><body><script>window.location.replace(window.location.pathname + '?' + window.location.hash.substring(1));</script></body></html>";
                var body = Encoding.UTF8.GetBytes(page);
                context.Response.ContentType = "text/html";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();

                if (hasToken)
                {
                    DropboxAccessToken = DropboxOAuth2Helper.ParseTokenFragment(new Uri(RedirectUri + "#" + query)).AccessToken;
                    return;
                }
            }
        }

        public static void CloseHttpListener()
        {
            if (HttpListener.IsListening)
            {
                HttpListener.Stop();
            }

            HttpListener.Close();
            HttpListener = CreateHttpListener();
        }

        private static HttpListener CreateHttpListener()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(RedirectUri);
            return listener;
        }
    }
}
