using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Newtonsoft.Json;
using RemoteDesktopManager.AppKitFramework;
using System;
using System.Collections.Generic;
#if NET8_0_OR_GREATER
using System.Drawing.Drawing2D;
#endif
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.TokenStorage;
using Daldevel.RemoteDesktopManager.Business.TwoFactorAuthentication;
using Foundation;
#if !NET8_0_OR_GREATER
using MonoMac.CoreGraphics;
#endif
using WebKit;
using SecretServer = Daldevel.RemoteDesktopManager.Business.SecretServer;

namespace Daldevel.RemoteDesktopManager
{
	class SecretServerSSOLoginViewController : Client.BaseViewController
	{
		public SecretServer.SecretServerTokenInfo AccessTokenInfo { get; set; } = null;

		private WKWebView webView;
		private Uri url;

		public SecretServerSSOLoginViewController(Uri url)
		{
			this.url = url;
		}

		public override void LoadView()
		{
			if (DialogHost != null)
			{
				DialogHost.CancelButton.Hidden = true;
				DialogHost.OKButton.Title = UIResources.lblCancel;
			}

			this.PreferredContentSize = new CGSize(600f, 600f);
			base.LoadView(new CGRect(new CGPoint(0, 0), this.PreferredContentSize));

			WKPreferences preferences = new WKPreferences();
			preferences.JavaScriptCanOpenWindowsAutomatically = true;

			WKUserContentController contentController = new WKUserContentController();
			WKWebViewConfiguration configuration = new WKWebViewConfiguration();
			contentController.AddScriptMessageHandler(new ScriptMessageHandler(this), "scriptListener");

			configuration.Preferences = preferences;
			configuration.UserContentController = contentController;

			webView = Daldevel.Utils.WebViewUtils.CreateWebView(View.Frame, configuration);
			webView.NavigationDelegate = new NavigationDelegate(this);
			webView.TranslatesAutoresizingMaskIntoConstraints = false;
			webView.AllowsLinkPreview = true;
			View.AddSubview(webView);
			View.AddConstraints(new[] {
				NSLayoutConstraint.Create(webView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(webView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(webView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(webView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
			});

			webView.LoadHtmlString("<html></html>", null);
			SetupWebView();
		}

		public override bool OnBeforeOKClick()
		{
			this.DialogHost?.Close(DialogResult.Cancel);

			return false;
		}

		public override void ViewWillAppear()
		{
			base.ViewWillAppear();
			var userContentController = webView?.Configuration?.UserContentController;
			userContentController?.RemoveScriptMessageHandler("scriptListener");
			userContentController?.AddScriptMessageHandler(new ScriptMessageHandler(this), "scriptListener");
		}

		public override void ViewDidDisappear()
		{
			base.ViewDidDisappear();
			webView?.Configuration?.UserContentController?.RemoveScriptMessageHandler("scriptListener");
		}

		void SetupWebView()
		{
			var secretServerAccountInfo = (EngineCurrencyManager.DataSourceEngine.DataSource as Business.DataSources.RDMSConnectionDataSource);

			if (!this.url.ToString().StartsWith("http", StringComparison.Ordinal))
			{
				url = new Uri(secretServerAccountInfo?.Server + this.url?.ToString());
			}

			webView.Navigate(url.ToString());
		}

		private class ScriptMessageHandler : NSObject, IWKScriptMessageHandler
		{
			readonly SecretServerSSOLoginViewController controller;


			public ScriptMessageHandler(SecretServerSSOLoginViewController controller) => this.controller = controller;

			public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
			{
				var messageBody = message.Body.ToString();

				if (messageBody == "reload")
				{
					controller.webView.Navigate(controller.url.ToString());
				}
				else
				{
					LogManager.LogDebug("Delinea SSO: read cloud token.", DebugLevel.Debug);
					controller.AccessTokenInfo = SecretServer.SecretServerTokenInfo.FromDelimitedString(messageBody);
					if (controller.AccessTokenInfo == null)
					{
						LogManager.LogDebug("Delinea SSO: Failed to parse token", DebugLevel.Debug);
						controller.DialogHost?.Close(DialogResult.OK);
						return;
					}
					LogManager.LogDebug($"Delinea SSO: Parsed token, Expires: {controller.AccessTokenInfo.ValidForSeconds}", DebugLevel.Debug);

                    controller.DialogHost?.Close(DialogResult.OK);
				}
			}
		}

		public class NavigationDelegate : Client.Controls.BaseWKNavigationDelegate
		{
			readonly SecretServerSSOLoginViewController controller;

			public NavigationDelegate(SecretServerSSOLoginViewController controller)
			{
				this.controller = controller;
			}

			public override void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
			{
				if (webView.Url == null)
				{
					return;
				}

				var uri = new Uri(webView.Url.ToString());
				if (uri.AbsolutePath.Contains("AlreadyLoggedIn"))
				{
					webView.EvaluateJavaScript("document.getElementById('TokenBlobField').value;", JavaScriptEvaluationCompleted);
				}
				else
				{
					this.FinishNavigation(webView);
				}
			}

			private async void FinishNavigation(WKWebView webView)
			{
				LogManager.LogDebug($"Delinea SSO navigating to {webView.Url}", DebugLevel.Debug);
				if (webView.Url?.Host != null && !controller.url.ToString().Contains(webView.Url.Host, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				if (webView.Url?.AbsoluteUrl?.ToString().Contains("auth/continue", StringComparison.OrdinalIgnoreCase) == true)
				{
					string script =
@"const observer = new MutationObserver((mutations, obs) => {
    const next = document.getElementById('next');
    const root_home = document.getElementById('root-home');
    if (next) {
        next.click();
    }
    
    if (root_home) {
        obs.disconnect();
        var webkitManager = window.webkit && window.webkit.messageHandlers; // WKWebView for mac & iOS
        if (webkitManager) {
            webkitManager.scriptListener.postMessage('reload');
        }
    }
});
observer.observe(document.body, {
    childList: true,
    subtree: true,
});

const next = document.getElementById('next');
if (next) {
    next.click();
}";

					webView.EvaluateJavaScriptAsync(script);
				}
				else
				{
					var cookies = await webView.Configuration.WebsiteDataStore.HttpCookieStore.GetAllCookiesAsync();

					if (cookies.IsNullOrEmpty())
						return;

					if (cookies.Any(x => x.Name.Contains("ihawu")))
					{
						LogManager.LogDebug("Delinea SSO: ihawu cookie found.", DebugLevel.Debug);
						controller.webView.Navigate($"{controller.url}/AlreadyLoggedIn.aspx");
					}

					if (cookies.Any(x => x.Name.Contains("sessdata")))
					{
						LogManager.LogDebug("Delinea SSO: sessdata cookie found.", DebugLevel.Debug);

						var jsCode =
$@"function postRequest() {{
    return new Promise((resolve, reject) => {{
       const requestDetails = {{ method: 'POST', redirect: 'follow' }};
       console.log('Posting url: {controller.url}/identity/security/browseridentity');
       fetch('{controller.url}/identity/security/browseridentity', requestDetails).then((response) => {{
          if (!response.ok) return resolve('');
          const json = response.json();
          resolve(json);
       }}).catch((error) => {{
          console.log(error);
          resolve('');
      }})
    }});
}}

postRequest().then((value) => {{
  console.log('Post result: ' + value.Result.access_token);
  var webkitManager = window.webkit && window.webkit.messageHandlers; // WKWebView for mac & iOS
  if (webkitManager) {{
    console.log('Invoking postMessage');
    webkitManager.scriptListener.postMessage(value.Result.access_token + ':' + value.Result.refresh_token + ':' + value.Result.expires_in);
  }}
}});";

						webView.EvaluateJavaScriptAsync(jsCode);
					}
				}
			}

			private void JavaScriptEvaluationCompleted(NSObject result, NSError error)
			{
				if (result == null)
				{
					return;
				}

				var token = result as NSMutableString;

				if (string.IsNullOrEmpty(token?.ToString()) || token?.ToString() == "\"\"")
				{
					LogManager.LogDebug("Delinea SSO: no token generated yet.", DebugLevel.Debug);
					controller.webView.EvaluateJavaScript("document.getElementById('GetTokenButton').click();", null);
				}
				else
				{
					LogManager.LogDebug("Delinea SSO: token found.", DebugLevel.Debug);
					var tokenInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(token);
					controller.AccessTokenInfo = new SecretServer.SecretServerTokenInfo(tokenInfo.First().Value, "", -1);
					controller.DialogHost?.Close(DialogResult.OK);
				}
			}
		}
	}
}
