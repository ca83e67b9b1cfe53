/*
 * Modal dialog that hosts an embedded web view, opens an SSO URL and reads a token from the loaded
 * page. After each finished load it evaluates a script for window.token. When the script result is
 * ready, that result becomes Token and the dialog responds Ok and hides.
 */
using System;
using Client.Controls;
using Client.Windows;
using Gdk;
using Gtk;

namespace Client.Views.Login
{
	public class KeeperSSOLoginView : BaseModalDialog
	{
		[Builder.Object] readonly Box vbox;

		readonly WebView webView;

		public KeeperSSOLoginView(string url) : this(url, Helpers.BuilderHelper.CreateBuilder())
		{
		}

		KeeperSSOLoginView(string url, Builder builder) : base(builder.GetRawOwnedObject("KeeperSSOLoginView"))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);

			webView = new WebView(false);
			webView.OnLoadChanged += ChangedHandler;
			webView.OnJsReadyHandler += JsReadyHandler;
			webView.AcceptCookies();

			this.vbox.PackStart(webView, true, true, 0);

			webView.Open(url);

			this.ShowAll();
		}

		public string Token { get; set; }

		bool ChangedHandler(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr userData)
		{
			if (loadEvent == WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
			{
				// A string token is returned as is, an object is JSON-stringified, and when
				// window.token is unset the expression yields nothing.
				this.webView.ExecuteJavaScript("if(window.token) { (typeof(window.token) === 'string' ? window.token : JSON.stringify(window.token)); }");
			}

			return true;
		}

		private void JsReadyHandler()
		{
			// Runs on the first script result, so whatever that result is, empty or not, closes
			// the dialog with Ok.
			Token = this.webView.GetJavaScriptRespond();
			this.Respond(ResponseType.Ok);
			this.Hide();
		}
	}
}
