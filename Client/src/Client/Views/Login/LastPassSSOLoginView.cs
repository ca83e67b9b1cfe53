/*
 * Shows a modal dialog that hosts an embedded web view, opens a single sign-on address in it and
 * waits for the browser to reach an expected redirect address. The constructor attaches the load
 * handler before it opens the page. When a load finishes, the handler compares the current address
 * with the expected prefix. On a match it stores the address in RedirectResult and closes the
 * dialog with Ok. Dispose detaches the handler and the script message handlers before it disposes
 * the web view.
 */
using System;
using System.Runtime.CompilerServices;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using static Client.Views.Controls.WebView;

namespace Client.Views.Login
{
    internal class LastPassSSOLoginView : BaseModalDialog
    {
        [UI] private readonly Box vbox;

        private readonly WebView webView;

        private readonly string expectedRedirectUrl;

        public string RedirectResult { get; private set; }

        public LastPassSSOLoginView(string ssoUrl, string expectedRedirectUrl) : this(ssoUrl, expectedRedirectUrl, BuilderHelper.CreateBuilder())
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                webView.OnLoadChanged -= OnLoadChanged;
                webView.UnregisterAllScriptMessageHandlers();
                webView.Dispose();
            }

            base.Dispose(disposing);
        }

        private LastPassSSOLoginView(string ssoUrl, string expectedRedirectUrl, Builder builder) : base(builder.GetRawOwnedObject("LastPassSSOLoginView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.expectedRedirectUrl = expectedRedirectUrl;

            // The web view is packed into the builder's vbox and opened only after the load
            // handler is attached, so the first finished load is not missed.
            webView = new WebView(false);
            webView.OnLoadChanged += OnLoadChanged;
            webView.AcceptCookies();
            vbox.PackStart(webView, true, true, 0);
            webView.Open(ssoUrl);
            ShowAll();
        }

        /// <summary>
        /// The return value decides whether the handler stays registered. It returns true while a
        /// load is still in progress and false once a load has finished, whether or not the address
        /// matched.
        /// </summary>
        private bool OnLoadChanged(IntPtr webview, WebKitLoadEvent loadEvent, IntPtr userData)
        {
            if (loadEvent != WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                return true; //keep handler registered
            }

            var currentUrl = webView.GetUri();

            // The match is a case-insensitive prefix test. With an expected prefix "abc", the
            // address "ABCdef?x=1" is accepted and stored in full, query text included. An empty
            // or null expected value never matches.
            if (!string.IsNullOrEmpty(expectedRedirectUrl) 
                && currentUrl != null 
                && currentUrl.StartsWith(expectedRedirectUrl, StringComparison.OrdinalIgnoreCase))
            {
                RedirectResult = currentUrl;
                Respond(ResponseType.Ok);
            }

            return false; //unregister handler
        }
    }
}
