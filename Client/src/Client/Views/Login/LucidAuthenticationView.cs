/*
 * GTK dialog that implements IDaldevelAuthenticationBrowser around an embedded web view so an
 * identity flow can drive it. The caller opens a URL and calls ShowDialog. Each finished or failed
 * load raises OnNavigating with the web view's current URI. That lets the caller inspect redirects
 * and call Close, which responds Accept. ShowDialog maps Accept to DialogResult.OK and any other
 * response to Cancel.
 */
using System;
using Client.Controls;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Login
{
	public class LucidAuthenticationView : Dialog, IDaldevelAuthenticationBrowser
	{
		[Builder.Object] readonly Box vbox;

		readonly WebView webView;

		public LucidAuthenticationView() : this(Helpers.BuilderHelper.CreateBuilder())
		{
		}

		LucidAuthenticationView(Builder builder) : base(builder.GetRawOwnedObject("LucidAuthenticationView"))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);

			webView = new WebView(false);
			webView.OnLoadChanged += ChangedHandler;
			webView.OnLoadFailed += FailedHandler;
			webView.AcceptCookies();

			this.vbox.PackStart(webView, true, true, 0);

			// Runs at construction, before the dialog is shown.
			SplashScreenManager.HideSplashScreen();
		}

		public event DaldevelAuthenticationBrowserClosingEventHandler OnClosing;
		public event DaldevelAuthenticationBrowserNavigatingEventHandler OnNavigating;

		public string UserName { get; set; }

		public string Source { get; set; }

		public void Open(string url)
		{
			webView.Open(url);
		}

		public void AddDiagnostic(string log)
		{
		}

		public void Close()
		{
			this.Respond(ResponseType.Accept);
		}

		public void SetObjectForScripting(object forScripting)
		{
		}

		public System.Windows.Forms.DialogResult ShowDialog()
		{
			// Parents the dialog to the current modal window and registers it as modal, undoing
			// the registration once Run returns.
			this.TransientFor = UIManager.GetCurrentModalWindow();
			UIManager.RegisterModalWindow(this);
			this.ShowAll();
			var result = this.Run();
			UIManager.UnregisterModalWindow();
			
			// Disposed after one run, so an instance cannot be shown a second time.
			this.Dispose();
		   
			return result == (int)ResponseType.Accept ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
		}

		bool ChangedHandler(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr userData)
		{
			if (loadEvent == WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
			{
				OnNavigating?.Invoke(this, new Uri(this.webView.GetUri()));
			}

			return true;
		}

		bool FailedHandler(string failedUri, string message)
		{
			// Reports the web view's current URI rather than failedUri, the same way a finished
			// load does.
			OnNavigating?.Invoke(this, new Uri(this.webView.GetUri()));
			return true;
		}
	}
}
