/*
 * Hosts an embedded web login for GoToAssist and captures the authorization code that the sign-in
 * flow returns. AwakeFromNib sets the header, turns the dialog's OK button into the only (Cancel)
 * button, hides the current cookies when auto-login is on, attaches both delegates and opens the
 * authentication URL. When the credentials page finishes loading, the frame delegate calls
 * GetCredentials, which fills the email and password fields and presses submit. The resource
 * delegate checks every outgoing request for a code; on the first hit it stores it, closes the
 * dialog and blanks the navigation. Hidden cookies are put back exactly once, either then or when
 * the user presses the OK/Cancel button.
 */
using AppKit;
using System;
using System.Linq;
using Foundation;
using WebKit;
using System.Web;
using System.Threading;
using Daldevel.RemoteDesktopManager.Services;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("GoToAssistLoginViewController")]
	public class GoToAssistLoginViewController : BaseViewController
	{
		private readonly string _password;
		private readonly string _username;
		private readonly bool _autologin;
		private readonly string _redirectUrl;
		private readonly string _authenticationUrl;
		/// <summary>
		/// Stays null until the resource delegate finds a code, so callers reading Code after the
		/// dialog closes get null when the user cancelled.
		/// </summary>
		private string _code = null;
		/// <summary>
		/// Cookies taken out of the shared store during auto-login; they are set to null after
		/// being restored, so a second restore path does nothing.
		/// </summary>
		NSHttpCookie[] _backupCookies;
		#region constants
		const string passwordKey = "password";
		const string submitKey = "submit";
		const string usernameKey = "emailAddress";
		#endregion

		public string Code => _code;

		public GoToAssistLoginView View
		{
			get
			{
				return (GoToAssistLoginView)base.View;
			}
		}

		public GoToAssistLoginViewController(IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public GoToAssistLoginViewController (NSCoder coder) : base (coder)
		{
		}

		public GoToAssistLoginViewController () : base("GoToAssistLoginViewController", NSBundle.MainBundle)
		{
		}

		public GoToAssistLoginViewController(string username, string password, bool autologin, string redirectUrl, string authenticationUrl) : base("GoToAssistLoginViewController", NSBundle.MainBundle)
		{
			_username = username;
			_password = password;
			_autologin = autologin;
			_redirectUrl = redirectUrl;
			_authenticationUrl = authenticationUrl;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = Managers.ImageResources.RibbonCredentialsLarge;
			hvHeaderView.Title = Properties.UIResources.gbGoToAssistLogin;

			if (DialogHost != null)
			{
				// OK is relabelled as Cancel and the real Cancel is hidden, so the user's only
				// exit goes through OnBeforeOKClick.
				DialogHost.CancelButton.Hidden = true;
				DialogHost.OKButton.Title = Properties.UIResources.butCancel;
			}

			if (_autologin)
			{
				// Runs before the first navigation so the login page cannot reuse an existing
				// session.
				_backupCookies = CookiesManager.SuppressCookies();
			}
			wvWebView.FrameLoadDelegate = new FrameLoadDelegate(this);
			wvWebView.ResourceLoadDelegate = new ResourceLoadDelegate(this);
			wvWebView.CustomUserAgent = "RDM";
			wvWebView.Navigate(_authenticationUrl);
		}

		public override bool OnBeforeOKClick()
		{
			// If the base check rejects the click, the dialog stays open and the cookies stay
			// hidden.
			if (!base.OnBeforeOKClick()) return false;

			if (_autologin && _backupCookies != null)
			{
				CookiesManager.RestoreCookies(_backupCookies);
				_backupCookies = null;
			}

			return true;
		}

		class FrameLoadDelegate : WebFrameLoadDelegate
		{
			private readonly GoToAssistLoginViewController _owner;

			public FrameLoadDelegate(GoToAssistLoginViewController owner)
			{
				_owner = owner;
			}

			public override void FinishedLoad(WebView sender, WebFrame forFrame)
			{
				// Matches the page URL by prefix, so GetCredentials runs on every finished load of
				// this page, whether or not auto-login was requested.
				if (sender.MainFrameUrl.StartsWith("https://secure.gotoassist.com/my-profile#!credentials"))
				{
					_owner.GetCredentials();
				}
			}
		}

		class ResourceLoadDelegate : WebResourceLoadDelegate
		{
			private readonly GoToAssistLoginViewController _owner;

			public ResourceLoadDelegate(GoToAssistLoginViewController owner)
			{
				_owner = owner;
			}

			public override NSUrlRequest OnSendRequest(WebView sender, NSObject identifier, NSUrlRequest request, NSUrlResponse redirectResponse, WebDataSource dataSource)
			{
				// ParseQueryString treats the whole page URL as a query string, so the first key
				// includes the address. For redirect URL R and page URL R?code=abc&state=1, the
				// key R?code maps to abc.
				var code = HttpUtility.ParseQueryString(sender.MainFrameUrl).Get(_owner._redirectUrl + "?code");

				if (!string.IsNullOrWhiteSpace(code))
				{
					_owner._code = code;

					if (_owner.DialogHost != null)
					{
						// Closes the dialog without OnBeforeOKClick, which is why the cookies are
						// restored here as well.
						_owner.DialogHost.Close();
						if (_owner._autologin && _owner._backupCookies != null)
						{
							CookiesManager.RestoreCookies(_owner._backupCookies);
							_owner._backupCookies = null;
						}
					}

					// Replacing the request with a blank page stops the web view from actually
					// loading the redirect target.
					return new NSUrlRequest(new NSUrl("about:blank"));
				}

				return request;
			}
		}

		void GetCredentials()
		{
			// Blocks the calling thread for 100 ms before the page's elements are read.
			Thread.Sleep(100);

			var elements = wvWebView.MainFrame.GetAllElements<WebKit.DomHtmlElement>().ToArray();

			// Each field is the first element whose type attribute matches; a missing field is
			// skipped through the null-conditional call, and submit is clicked only after both
			// values are set.
			elements.FirstOrDefault(x => x.GetAttribute("type") == "email")?.SetAttribute("value", _username);
			elements.FirstOrDefault(x => x.GetAttribute("type") == "password")?.SetAttribute("value", _password);
			elements.FirstOrDefault(x => x.GetAttribute("type") == "submit")?.Click(wvWebView);
		}

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		[Outlet]
		WebView wvWebView { get; set; }

		void ReleaseDesignerOutlets()
		{
			// Each outlet is disposed and cleared, and the null checks let this run more than
			// once.
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

			if (wvWebView != null)
			{
				wvWebView.Dispose();
				wvWebView = null;
			}
		}
	}
}
