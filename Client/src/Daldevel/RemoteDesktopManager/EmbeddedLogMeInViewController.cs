/*
 * Shows a LogMeIn connection in an embedded web browser and fills in its login forms. Setup stores
 * the connection and picks the start URL, and Connect opens or re-navigates the browser. The
 * frame-load delegate toggles the container's busy flag and, after each main-frame load, calls
 * ProcessAction to rearm a timer. When the timer fires, it may redirect once to the dashboard host
 * page, then fills the portal login and afterwards the host password, with flags recording the
 * steps already done.
 */
using AppKit;
using Client.Controls;
using Client.Native;
using Client.Native.MacOS;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System;
using System.Timers;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	public class EmbeddedLogMeInViewController : EmbeddedWebBrowserPagerViewController
	{
		/// <summary>
		/// Works as a one-shot timer: its handler stops it, and ProcessAction rearms it after each
		/// finished load.
		/// </summary>
		readonly System.Timers.Timer _timer = new System.Timers.Timer();

		/// <summary>
		/// These flags persist between timer runs; Reconnect clears all three so autofill starts
		/// over.
		/// </summary>
		private bool _forceDashboard;
		private Connection _connection;
		private bool _loginFilled;
		private bool _HostFilled;

		public EmbeddedLogMeInViewController(EmbeddedConnectionResult embeddedConnectionResult)
			: base(embeddedConnectionResult, embeddedConnectionResult.Connection)
		{ }

		protected override Connection Connection
		{
			get { return _connection; }
		}

		protected override IWebConnection WebConnection
		{
			get
			{
				return _connection == null ? null : _connection.LogMeIn;
			}
		}

		private LogMeInConnection LogMeIn
		{
			get
			{
				return _connection == null ? null : _connection.LogMeIn;
			}
		}
		
		public override bool Connect()
		{
			// With no browser yet, a new tab is opened at Url and given the delegate that drives
			// autofill; otherwise the existing browser just reloads Url.
			if (WebBrowser == null)
			{
				var vcInnerPage = this.OpenNewTab(this.Url);
				WebBrowser.FrameLoadDelegate = new InnerFrameLoadDelegate(this, this.IgnoreCertificateErrors);
			}
			else
			{
				WebBrowser.Navigate(this.Url);
			}
            
			return true;
		}

		public override void ProcessAction()
		{
			base.ProcessAction();
			_timer.Enabled = false;
			_timer.Interval = Kernel.OptionService.LogMeInProcessTime;
			// Removing the handler before adding it keeps exactly one subscription, however often
			// ProcessAction runs.
			_timer.Elapsed -= _timer_Elapsed;
			_timer.Elapsed += _timer_Elapsed;
			_timer.Enabled = true;
		}

		public override void Reconnect()
		{
			_loginFilled = false;
			_HostFilled = false;
			_forceDashboard = false;
			var unused = this.Connect();
		}

		public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
		{
			// Stored first because the Connection property used below reads this field.
			this._connection = connection;

			// Console mode starts at the dashboard page; other modes start at the connection's own
			// URL.
			if(Connection.LogMeIn.Mode == LogMeInMode.Console)
				return SetupUrl(LogMeInConnection.RDMDashboard, null);
			
			return SetupUrl(Connection.LogMeIn.Url, null);
		}

		#region Inner class FrameLoadDelegate

		private class InnerFrameLoadDelegate : BaseWebFrameLoadDelegate
		{
			private readonly EmbeddedLogMeInViewController _controller;


			public InnerFrameLoadDelegate(EmbeddedLogMeInViewController embeddedController, bool ignoreCertificateErrors)
				: base(ignoreCertificateErrors, true)
			{
				_controller = embeddedController;
			}

			public override void FailedProvisionalLoad(WebView webView, NSError error, WebFrame frame)
			{
				base.FailedProvisionalLoad(webView, error, frame);

				if(_controller.EmbeddedContainer != null)
					_controller.EmbeddedContainer.IsProcessing = false;

			}

			public override void FinishedLoad(WebView sender, WebFrame forFrame)
			{
				// Only frames that IsSameWebFrameOrChild accepts against the main frame count
				// here; other frames leave the busy flag and timer alone.
				if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
				{
					if (_controller.EmbeddedContainer != null)
					{
						_controller.ProcessAction();
						Kernel.UIService.Sleep(500);
						_controller.EmbeddedContainer.IsProcessing = false;
					}
				}
			}

			public override void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
			{
				if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
				{
					if (_controller.EmbeddedContainer != null)
					{
						_controller.EmbeddedContainer.IsProcessing = true;
					}
				}
				
			}
		}

		#endregion

		private void _timer_Elapsed(object sender, EventArgs e)
		{
			// In case the timeout expired and for some reason nothing happened

			_timer.Stop();
			// An empty URL means nothing has loaded, so the start page is requested again and no
			// filling is tried.
			if (string.IsNullOrEmpty(GetMainFrameUrl()))
			{
				Kernel.UIService.Invoke(() => WebBrowser.Navigate(this.Url));
				return;
			}

			if (ContainUrl(LogMeInConnection.RDMDashboard))
			{
				// In non-default modes, the dashboard is left once for the dashboard host page
				// before any login; _forceDashboard stops this from repeating on later ticks.
				if (!_loginFilled && !_forceDashboard)
				{
					if (LogMeIn.Mode != LogMeInMode.Default)
					{
						Kernel.UIService.Invoke(() => WebBrowser.Navigate(this.LogMeIn.DashboardHostUrl));
						_forceDashboard = true;
						return;
					}
				}
			}

			var usernameFilled = false;

			Kernel.UIService.Invoke(() =>
			{
				// On the 1Password login page the username step is skipped; after a username fill
				// the block returns, leaving the host password to a later tick.
				if(!ContainUrl(OnePasswordConnection.LoginOnePasswordURL))
				{
					if (WebBrowserManager.HtmlInputExists(LogMeInConnection.UsernameControlID, WebBrowser.MainFrame) && !_loginFilled)
					{
						Kernel.UIService.Sleep(250);
						WebBrowserManager.FillAutoLogin(WebBrowser, LogMeIn, _loginFilled, out usernameFilled);
						// In case the login contains two steps
						_loginFilled = usernameFilled;
						return;
					}
				}

				if (WebBrowserManager.HtmlInputExists(LogMeInConnection.HostPasswordControlID, WebBrowser.MainFrame) && !_HostFilled)
				{
					if (LogMeIn.Mode != LogMeInMode.Default)
					{
						// The host password is filled from a dashboard connection derived from
						// this connection.
						var dashboardHost = _connection.LogMeIn.ToDashboard(this.Connection);
						Kernel.UIService.Sleep(250);
						WebBrowserManager.FillAutoLogin(WebBrowser, dashboardHost, _HostFilled, out usernameFilled);
						_HostFilled = usernameFilled;
					}
				}
			});
		}

		private bool ContainUrl(string value)
		{
			return GetMainFrameUrl().ToLower().Contains(value.ToLower());
		}

		private string GetMainFrameUrl()
		{
			string url = null;
			// InvokeOnMainThread waits for the block to finish, so the URL is set before it is
			// returned, even when called from the timer thread.
			NSApplication.SharedApplication.InvokeOnMainThread(() => url = WebBrowser.MainFrameUrl);
			return url;
		}
	}
}
