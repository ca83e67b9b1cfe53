/*
 * Shows a connection's documentation address in an embedded web view. LoadConnectionInControls
 * stores the connection and its address, then Initialise builds a new web view and loads either
 * the address or a local message page. A null connection changes nothing, and passing the
 * connection already shown keeps the current page without building a new view.
 */
using System;
using AppKit;
using Client.Controls;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using WebKit;

namespace Client
{
	public class ConnectionDocumentationView : BaseView
	{
		Connection connection;
		string url;
		DashboardWebView webView;

		public ConnectionDocumentationView(ConnectionEngine engine) : base(engine)
		{
		}



		public ConnectionDocumentationView(NativeHandle handle) : base(handle)
		{
		}

		public ConnectionDocumentationView(NSCoder coder) : base(coder)
		{
		}
		public ConnectionDocumentationView(CGRect frameRect) : base(frameRect)
		{
		}


		public void LoadConnectionInControls(Connection connection)
		{
			if (connection == null)
			{
				return;
			}

			// The check comes after the null test, so clearing the view by passing null is not
			// possible; the last connection stays shown.
			if (this.connection == connection)
			{
				return;
			}

			this.connection = connection;

			this.url = this.connection.ConfluenceDocumentationUrl;

			Initialise();
		}

		private void Initialise()
		{
			PreferredSize = new CGSize(640, 680);

			var configuration = new WKWebViewConfiguration();
			// Removing the old view first keeps repeated loads from stacking web views on top of
			// each other.
			webView?.RemoveFromSuperview();
			// A new web view replaces any previous one, is sized to the current bounds and resizes with this view.
			webView = new DashboardWebView(Bounds, configuration);
			webView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			webView.CustomUserAgent = WebViewUtils.UserAgent;
			AddSubview(webView);
			// Only absolute, well-formed http or https addresses are requested; other, relative, empty or null values
			// fall to the message page.
			if (Uri.IsWellFormedUriString(url, UriKind.Absolute) && Uri.TryCreate(url, UriKind.Absolute, out var uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				webView.LoadRequest(NSUrlRequest.FromUrl(new NSUrl(url)));
			}
			else
			{
				// The address is HTML-encoded, so characters such as angle brackets in a bad value
				// show as text rather than being read as markup. The null base address gives the
				// page no base for relative links.
				webView.LoadHtmlString($"<html><body><h1>{UIResources.lblTheUrlIsInvalid}</h1><p>{UIResources.lblTheUrlMustStartWithHttpOrHttps}</p><p>{UIResources.lblInvalidURL}: {System.Net.WebUtility.HtmlEncode(url)}</p></body></html>", null);
			}
		}
	}
}
