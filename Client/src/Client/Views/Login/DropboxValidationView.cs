/*
 * Runs the Dropbox OAuth2 token flow in an embedded web view and keeps the access token when the
 * browser reaches the local redirect address. The constructor builds the authorize URI with a
 * fresh random state value and opens it. Both finished and failed loads pass their URL to
 * HandleUrl, so the redirect is checked whichever way its load ends. A token is accepted only when
 * the URL starts with the redirect address and the parsed state matches, and accepting it closes
 * the dialog with Accept.
 */
using Client.Controls;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Managers;
using Dropbox.Api;
using Gtk;
using System;
using static Client.Controls.WebView;

namespace Client.Views.Login
{
    public class DropboxValidationView : BaseModalDialog
    {
        readonly WebView webView;
        /// <summary>
        /// This is a new GUID in "N" format, 32 hex digits without dashes, created for each dialog.
        /// It is compared with the state returned in the redirect fragment.
        /// </summary>
        private string oauth2State;
        private const string RedirectUri = "https://localhost/authorize";

        public string Token { get; set; }

#pragma warning disable 0649, 0169
        [Builder.Object] private readonly Box vbox;
#pragma warning restore 0649, 0169

        public DropboxValidationView(string appKey) : this(appKey, BuilderHelper.CreateBuilder())
        {
        }

        private DropboxValidationView(string appKey, Builder builder) : base(builder.GetRawOwnedObject(nameof(DropboxValidationView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.webView = new WebView(false);
            this.webView.OnLoadChanged += this.ChangedHandler;
            this.webView.OnLoadFailed += this.FailedHandler;
            this.webView.AcceptCookies();
            this.vbox.PackStart(this.webView, true, true, 0);

            this.oauth2State = Guid.NewGuid().ToString("N");
            // OAuthResponseType.Token requests the implicit flow, so the access token comes back
            // in the redirect URL's fragment and not as a code.
            Uri authorizeUri = DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Token,
                appKey, new Uri(RedirectUri), this.oauth2State);

            this.webView.Open(authorizeUri.ToString());
            this.ShowAll();
        }

        public void Open(string url)
        {
            this.webView.Open(url);
        }

        public void Close()
        {
            this.Respond(ResponseType.Accept);
        }

        public void SetToken(string token)
        {
            this.Token = token;
            this.Close();
        }

        private void HandleUrl(string url)
        {
            Uri uri = new Uri(url);
            // The prefix comparison ignores case. Any page that is not the redirect address is
            // ignored, and the dialog stays open.
            if (!uri.ToString().StartsWith(RedirectUri, StringComparison.OrdinalIgnoreCase)) return;

            try
            {
                var result = DropboxOAuth2Helper.ParseTokenFragment(uri);
                if (result.State != oauth2State) return;

                this.SetToken(result.AccessToken);
            }
            catch (ArgumentException)
            {
            }
        }

        private bool ChangedHandler(IntPtr webview, WebKitLoadEvent loadEvent, IntPtr user_data)
        {
            if (loadEvent == WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                Uri uri = new Uri(this.webView.GetUri());
                this.HandleUrl(uri.ToString());
            }

            return true;
        }

        private bool FailedHandler(string failedUri, string message)
        {
            Uri uri = new Uri(failedUri);
            this.HandleUrl(uri.ToString());

            return true;
        }
    }
}
